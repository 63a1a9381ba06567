namespace CymeVan
{
    /// <summary>
    /// Tile data for the second breakable block sprite: one animation of a single frame, 16 by 19
    /// pixels.
    /// </summary>
    public static class CBreakableBlock2TI
    {
        public static int BreakableBlock2NumFrames = 1;
        public static int BreakableBlock2NumAnims = 1;
        public static int[] BreakableBlock2AnimFrames = { 1 };
        public static int[] BreakableBlock2AnimFrameOffset = {
              0};
        public static int[] BreakableBlock2TilesOrigWidth =
        {
        16};
        public static int[] BreakableBlock2TilesOrigHeight =
        {
         19};
        public static int BreakableBlock2TilesMinWidth = 16;
        public static int BreakableBlock2TilesMinHeight = 19;
        public static TilesInfo TI;

        /// <summary>
        /// TilesInfo is filled here from the static arrays, so TI shares those arrays rather than
        /// copying them.
        /// </summary>
        static CBreakableBlock2TI()
        {
            TI.TIType = (TITypes)TITypes.CBreakableBlock2TI;
            TI.numFrames = 1;
            TI.numAnims = 1;
            TI.numAnimFrames = BreakableBlock2AnimFrames;
            TI.AnimFrameOffset = BreakableBlock2AnimFrameOffset;
            TI.OrigWidth = BreakableBlock2TilesOrigWidth;
            TI.OrigHeight = BreakableBlock2TilesOrigHeight;
            TI.MinWidth = BreakableBlock2TilesMinWidth;
            TI.MinHeight = BreakableBlock2TilesMinHeight;

        }
    }
}
