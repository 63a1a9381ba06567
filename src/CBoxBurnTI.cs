/*
 * Describes the BoxBurn tile set: one animation of seven frames starting at frame 0, each frame 16
 * by 32, with a minimum size of 16 by 20. The static constructor copies these values into the
 * shared TI record, but arrays are references, so later edits to the public arrays show through
 * TI.
 */
namespace CymeVan
{
    public static class CBoxBurnTI
    {
        public static int BoxBurnNumFrames = 7;
        public static int BoxBurnNumAnims = 1;
        public static int[] BoxBurnAnimFrames = new int[1]{7};
        public static int[] BoxBurnAnimFrameOffset = new int[1]{0};
        public static int[] BoxBurnTilesOrigWidth = new int[7]{16,16,16,16,16,16,16};
        public static int[] BoxBurnTilesOrigHeight = new int[7]{32,32,32,32,32,32,32};
        public static int BoxBurnTilesMinWidth = 16;
        public static int BoxBurnTilesMinHeight = 20;
        public static TilesInfo TI;
        static CBoxBurnTI()
        {
            TI.TIType = TITypes.CBoxBurnTI;
            TI.numFrames = 7;
            TI.numAnims = 1;
            TI.numAnimFrames = BoxBurnAnimFrames;
            TI.AnimFrameOffset = BoxBurnAnimFrameOffset;
            TI.OrigWidth = BoxBurnTilesOrigWidth;
            TI.OrigHeight = BoxBurnTilesOrigHeight;
            TI.MinWidth = BoxBurnTilesMinWidth;
            TI.MinHeight = BoxBurnTilesMinHeight;
        }
    }
}
