namespace CymeVan
{
    /// <summary>
    /// One recorded message in a replay, stamped with its time.
    /// </summary>
    struct ReplayObject
    {
        public float time;
        public NETMESSAGES type;

        public int player; //The player which this message applies to
        
        public float posx;
        public float posy;
        public float posz;

        public uint keys;

    };
}
