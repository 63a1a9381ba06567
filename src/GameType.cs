/*
 * Two game types; Normal, Battle and Bomberman are all other names for Classic.
 */
namespace CymeVan
{
    public enum GameType
    {
        Classic = 0,
        Minefield = 1,
        Normal = Classic,
        Battle = Classic,
        Bomberman = Classic,

        NumTypes = 2,
    };
}
