namespace CymeVan
{
    /// <summary>
    /// Menu title texts.
    /// </summary>
    public static class Protocol
    {
        public static string s_MainMenuText = "Main Menu";
    }
}
