/*  CAUTION!!!
 *  THIS FILE IS AUTO-GENERATED
 *  FROM crunch.exe
 *  IT IS NOT INTENDED TO BE MODIFIED
 *  BY HUMANS!
 */

/*! \file Class_CBreakableBlockTI.cs
 * \brief Auto-generated Code. TilesInfo data for CBreakableBlockTI
 */


namespace CymeVan
{
    /// <summary>
    /// Holds fixed tile data for one 16 by 18 frame in one animation and copies it into TI.
    /// </summary>
    public static class CBreakableBlockTI
    {
        /// <summary>
        /// Static field initializers run before this body, so the values copied into TI are already
        /// set; the runtime runs it once, before the class is first used.
        /// </summary>
        static CBreakableBlockTI()
        {
            TI.TIType = TITypes.CBreakableBlockTI;
            TI.numFrames = BreakableBlockNumFrames;
            TI.numAnims = BreakableBlockNumAnims;
            TI.numAnimFrames = BreakableBlockAnimFrames;
            TI.AnimFrameOffset = BreakableBlockAnimFrameOffset;
            TI.OrigWidth = BreakableBlockTilesOrigWidth;
            TI.OrigHeight = BreakableBlockTilesOrigHeight;
            TI.MinWidth = BreakableBlockTilesMinWidth;
            TI.MinHeight = BreakableBlockTilesMinHeight;
        }

        public static int BreakableBlockNumFrames = 1;
        public static int BreakableBlockNumAnims = 1;
        /// <summary>
        /// Each array has one entry, matching the single animation and single frame counts above.
        /// </summary>
        public static int[] BreakableBlockAnimFrames = new int[] {1};
        public static int[] BreakableBlockAnimFrameOffset = new int[] {0};
        public static int[] BreakableBlockTilesOrigWidth = new int[] {16};
        public static int[] BreakableBlockTilesOrigHeight = new int[] {18};
        /// <summary>
        /// The minimum size equals the only frame's size.
        /// </summary>
        public static int BreakableBlockTilesMinWidth = 16;
        public static int BreakableBlockTilesMinHeight = 18;
        public static TilesInfo TI;
    }
}
