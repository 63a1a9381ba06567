namespace CymeVan
{
    /// <summary>
    /// Per-tile path search record; heappos keeps the tile's place in the open heap, and parent
    /// points to the previous tile on the path.
    /// </summary>
    public struct PathInfo
    {
        public int parent;
        public int heappos;
        public bool closed;
        public bool open;
        public float f; //f = g + h
        public float g; // real distance to end node
        public float h; // heuristic distance to end node
        public int map;
        public int tx;
        public int ty;
        public int score; //Used by AI to guage which is the best path
        public float timeuntilflames; //the amount of time until we could hit an element of the flame
        public float timelefttospread; //the amount of time left to spread before it gives up
        public bool playerinflames; //true if our player would be in the flames
        public double TimeTestedForBombDrop;
    };
}
