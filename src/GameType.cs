namespace CymeVan
{
    public enum GameType
    {
        Classic = 0,
        Minefield = 1,

        /// <summary>
        /// Count of game types; it also sizes arrays indexed by game type, such as m_MapNumber.
        /// </summary>
        NumTypes = 2,
    };
}
