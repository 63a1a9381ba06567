/*
 * Holds the frame layout of the Block3 sprite sheet, one animation of 17 frames, each 16 by 21.
 * The static constructor copies it into TI when the class is first used.
 */
namespace CymeVan
{
    public static class CBlock3TI
    {
        public static int Block3NumFrames;
        public static int Block3NumAnims;
        public static int[] Block3AnimFrames;
        public static int[] Block3AnimFrameOffset;

        public static int[] Block3TilesOrigWidth;
        public static int[] Block3TilesOrigHeight;
        public static int Block3TilesMinWidth;
        public static int Block3TilesMinHeight;
        
        public static TilesInfo TI;
        /// <summary>
        /// Runs once before any member is first read; TI holds references to these same arrays, so
        /// a change made through either is seen by both.
        /// </summary>
        static CBlock3TI()
        {
            Block3NumFrames = 17;
            Block3NumAnims = 1;
            Block3AnimFrames = new int[] { 17 };
            Block3AnimFrameOffset = new int[] { 0 };
            // One size entry per frame, 17 each to match Block3NumFrames; the minimums equal every
            // frame's size.
            Block3TilesOrigWidth = new int[] {16,16,16,16,16,16,16,16,16,16,16,16,16,16,16,16,16};
            Block3TilesOrigHeight = new int[] {21,21,21,21,21,21,21,21,21,21,21,21,21,21,21,21,21};
            Block3TilesMinWidth = 16;
            Block3TilesMinHeight = 21;

            TI.TIType               = TITypes.CBlock3TI;
            TI.numFrames            = Block3NumFrames;
            TI.numAnims             = Block3NumAnims;
            TI.numAnimFrames        = Block3AnimFrames;
            TI.AnimFrameOffset      = Block3AnimFrameOffset;
            TI.OrigWidth            = Block3TilesOrigWidth;
            TI.OrigHeight           = Block3TilesOrigHeight;
            TI.MinWidth             = Block3TilesMinWidth;
            TI.MinHeight            = Block3TilesMinHeight;
        }
    }
}
