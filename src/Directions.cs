/*
 * Names four object directions, numbered from zero: up, down, left, right.
 */
namespace CymeVan
{
    public enum Directions
    {
        OBJECTDIR_Up = 0,
        OBJECTDIR_Down,
        OBJECTDIR_Left,
        OBJECTDIR_Right
    };
}
