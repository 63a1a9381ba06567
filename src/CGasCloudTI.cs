/*
 * Holds the gas cloud sprite sheet layout, one animation of four 16 by 16 frames. The static
 * constructor copies it into TI when the class is first used.
 */
namespace CymeVan
{
    public static class CGasCloudTI
    {
        public static int GasCloudNumFrames;
        public static int GasCloudNumAnims;
        public static int[] GasCloudAnimFrames;
        public static int[] GasCloudAnimFrameOffset;
        public static int[] GasCloudTilesOrigWidth;
        public static int[] GasCloudTilesOrigHeight;
        public static int GasCloudTilesMinWidth;
        public static int GasCloudTilesMinHeight;

        public static TilesInfo TI;
        
        /// <summary>
        /// The fields and TI share the same arrays, so an element changed through either is seen by
        /// both.
        /// </summary>
        static CGasCloudTI()
        {
            GasCloudNumFrames = 4;
            GasCloudNumAnims = 1;
            // With one animation, its four frames start at offset 0.
            GasCloudAnimFrames = new int[] { 4 };
            GasCloudAnimFrameOffset = new int[] { 0 };
            GasCloudTilesOrigWidth = new int[] {16,16,16,16};
            GasCloudTilesOrigHeight = new int[] {16,16,16,16};
            // MinWidth is 14, while each frame's original width is 16.
            GasCloudTilesMinWidth = 14;
            GasCloudTilesMinHeight = 16;

            TI.TIType               = TITypes.CGasCloudTI;
            TI.numFrames            = GasCloudNumFrames;
            TI.numAnims             = GasCloudNumAnims;
            TI.numAnimFrames        = GasCloudAnimFrames;
            TI.AnimFrameOffset      = GasCloudAnimFrameOffset;
            TI.OrigWidth            = GasCloudTilesOrigWidth;
            TI.OrigHeight           = GasCloudTilesOrigHeight;
            TI.MinWidth             = GasCloudTilesMinWidth;
            TI.MinHeight            = GasCloudTilesMinHeight;
        }
    }
}
