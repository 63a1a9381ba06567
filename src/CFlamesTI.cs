/*
 * Describes the flame sprite layout as static tables and copies them into TI in the static
 * constructor, in the same shape CBombExplodeTI uses.
 */
namespace CymeVan
{
    public static class CFlamesTI
    {
        public static int FlamesNumFrames = 24;
        public static int FlamesNumAnims = 4;
        public static int[] FlamesAnimFrames = { 6, 6, 6, 6 };
        /// <summary>
        /// Four animations of 6 frames each make up the 24 frames, and each offset is the sum of
        /// the earlier counts, so animation 2 starts at frame 12 and covers frames 12 to 17.
        /// </summary>
        public static int[] FlamesAnimFrameOffset = { 0, 6, 12, 18 };
        /// <summary>
        /// One width here and one height below for every frame, 24 entries each, all 16.
        /// </summary>
        public static int[] FlamesTilesOrigWidth = {
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
		};

        public static int[] FlamesTilesOrigHeight = {
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
			16,
		};

        public static int FlamesTilesMinWidth = 16;
        public static int FlamesTilesMinHeight = 10;

        public static TilesInfo TI;

        static CFlamesTI()
        {
            TI.TIType = TITypes.CFlamesTI;
            TI.numFrames = FlamesNumFrames;
            TI.numAnims = FlamesNumAnims;
            TI.numAnimFrames = FlamesAnimFrames;
            TI.AnimFrameOffset = FlamesAnimFrameOffset;
            TI.OrigWidth = FlamesTilesOrigWidth;
            TI.OrigHeight = FlamesTilesOrigHeight;
            TI.MinWidth = FlamesTilesMinWidth;
            TI.MinHeight = FlamesTilesMinHeight;
        }
    }
}
