/*  CAUTION!!!
 *  THIS FILE IS AUTO-GENERATED
 *  FROM crunch.exe
 *  IT IS NOT INTENDED TO BE MODIFIED
 *  BY HUMANS!
 */

/*! \file Class_CElevatorTI.cs
 * \brief Auto-generated Code. TilesInfo data for CElevatorTI
 */


namespace CymeVan
{
    /// <summary>
    /// Static constructor copies these tile metrics into TI on first access to the class; TI is
    /// declared after the fields, and all field initializers run before this body.
    /// </summary>
    public static class CElevatorTI
    {
        static CElevatorTI()
        {
            TI.TIType = TITypes.CElevatorTI;
            TI.numFrames = ElevatorNumFrames;
            TI.numAnims = ElevatorNumAnims;
            TI.numAnimFrames = ElevatorAnimFrames;
            TI.AnimFrameOffset = ElevatorAnimFrameOffset;
            TI.OrigWidth = ElevatorTilesOrigWidth;
            TI.OrigHeight = ElevatorTilesOrigHeight;
            TI.MinWidth = ElevatorTilesMinWidth;
            TI.MinHeight = ElevatorTilesMinHeight;
        }

        /// <summary>
        /// One frame, one animation: offset 0 and length 1 give frame 0 only. Minimum size matches
        /// the original 16x20.
        /// </summary>
        public static int ElevatorNumFrames = 1;
        public static int ElevatorNumAnims = 1;
        public static int[] ElevatorAnimFrames = new int[] {1};
        public static int[] ElevatorAnimFrameOffset = new int[] {0};
        public static int[] ElevatorTilesOrigWidth = new int[] {16};
        public static int[] ElevatorTilesOrigHeight = new int[] {20};
        public static int ElevatorTilesMinWidth = 16;
        public static int ElevatorTilesMinHeight = 20;
        public static TilesInfo TI;
    }
}
