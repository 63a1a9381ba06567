/*
 * Two sprite blend choices; ControlsMenuScreen passes AlphaBlend when it opens its batch.
 */
namespace CymeVan
{
    public enum SpriteBlendMode
    {
        AlphaBlend = 0,
        Additive = 1
    }
}
