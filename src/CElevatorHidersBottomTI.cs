/*
 * Describes the ElevatorHidersBottom tile set: four 16 by 16 frames split into two animations of
 * two frames each. The static constructor fills the shared TI record, which shares these arrays by
 * reference rather than copying them.
 */
namespace CymeVan
{
    public static class CElevatorHidersBottomTI
    {
        public static int ElevatorHidersBottomNumFrames = 4;
        public static int ElevatorHidersBottomNumAnims = 2;
        public static int[] ElevatorHidersBottomAnimFrames = new int[2]{2,2};
        /// <summary>
        /// Each offset is the sum of the frame counts before it, so animation 0 uses frames 0 and
        /// 1, and animation 1 starts at 0 + 2 and uses frames 2 and 3.
        /// </summary>
        public static int[] ElevatorHidersBottomAnimFrameOffset = new int[2]{0,2};
        public static int[] ElevatorHidersBottomTilesOrigWidth = new int[4]{16,16,16,16};
        public static int[] ElevatorHidersBottomTilesOrigHeight = new int[4]{16,16,16,16};
        public static int ElevatorHidersBottomTilesMinWidth = 16;
        public static int ElevatorHidersBottomTilesMinHeight = 16;
        public static TilesInfo TI;
        static CElevatorHidersBottomTI()
        {
            TI.TIType = TITypes.CElevatorHidersBottomTI;
            TI.numFrames = 4;
            TI.numAnims = 2;
            TI.numAnimFrames = ElevatorHidersBottomAnimFrames;
            TI.AnimFrameOffset = ElevatorHidersBottomAnimFrameOffset;
            TI.OrigWidth = ElevatorHidersBottomTilesOrigWidth;
            TI.OrigHeight = ElevatorHidersBottomTilesOrigHeight;
            TI.MinWidth = ElevatorHidersBottomTilesMinWidth;
            TI.MinHeight = ElevatorHidersBottomTilesMinHeight;
        }
    }
}
