using Microsoft.Xna.Framework;

/// <summary>
/// Raw extensions for Vector2 structure.
/// </summary>
public static class Vector2Extensions
{
    /// <summary>
    /// Extension method to convert a vector into an int vector by truncating the values.
    /// </summary>
    /// <param name="v">A float Vector2.</param>
    /// <returns>An int-based Vector2.</returns>
    public static Vector2 ToInt(this Vector2 v)
    {
        // Casting to int truncates toward zero: (1.7, -1.7) becomes (1, -1), not (1, -2).
        return new Vector2((int)v.X, (int)v.Y);
    }
}
