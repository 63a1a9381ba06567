/*
 * Names the four states a screen can be in, numbered from zero.
 */
namespace CymeVan
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
