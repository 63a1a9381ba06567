/*
 * Holds one built level: its name, background number, map count, size, and the editor object and
 * extra number for each tile.
 */
namespace CymeVan
{
    public struct UserBuiltLevel
    {
        public string m_Name;
        public int m_BG;
        public int m_Maps;
        public int m_Width;
        public int m_Height;
        public EditorObject[,,] m_Tiles; // width,maps,height
        public int[,,] m_ExtraNumber; // width,maps,height
    }
}
