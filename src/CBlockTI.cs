/*
 * Holds fixed tile metadata for a 17-frame sheet played as one animation and copies it into the
 * shared TI descriptor when the class is first used.
 */
namespace CymeVan
{
    static public class CBlockTI
    {

        
        public static int BlockNumFrames = 17;
        public static int BlockNumAnims = 1;
        public static int[] BlockAnimFrames = new int[1] { 17 }; 
        /// <summary>
        /// One animation that starts at frame 0 and runs all 17 frames, so the frame count and the
        /// offset match BlockNumFrames.
        /// </summary>
        public static int[] BlockAnimFrameOffset = new int[1] { 0 };
        public static int[] BlockTilesOrigWidth = new int[17] { 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16 };
        public static int[] BlockTilesOrigHeight = new int[17] { 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21 };
        public static int BlockTilesMinWidth = 16;
        public static int BlockTilesMinHeight = 21;

        public static TilesInfo TI;

        /// <summary>
        /// The static field initializers run before this body, so TI gets the filled values. The
        /// arrays are assigned by reference, not copied.
        /// </summary>
        static CBlockTI()
        {
            TI.TIType = TITypes.CBlockTI;


            TI.numFrames = BlockNumFrames;
            TI.numAnims = BlockNumAnims;
            TI.numAnimFrames = BlockAnimFrames;
            TI.AnimFrameOffset = BlockAnimFrameOffset;
            TI.OrigWidth = BlockTilesOrigWidth;
            TI.OrigHeight = BlockTilesOrigHeight;
            TI.MinWidth = BlockTilesMinWidth;
            TI.MinHeight = BlockTilesMinHeight;
        }

    }
}
