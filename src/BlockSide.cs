/*
 * Names the four sides of a block, numbered zero to three.
 */
namespace CymeVan
{
    public enum BlockSide
    {
        Bottom = 0,
        Right = 1,
        Left = 2,
        Top = 3
    };
}
