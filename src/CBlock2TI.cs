/*
 * Describes a 17-frame tile strip played as one animation. Static fields hold the frame counts,
 * each frame's original size and the minimum size. The static constructor copies them into the
 * shared TI record, which is filled before any static member of the class is first used. Loading
 * code later stores the texture in TI.Texture.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public static class CBlock2TI
    {
        public static int Block2NumFrames = 17;
        public static int Block2NumAnims = 1;
        public static int[] Block2AnimFrames = { 17 }; //list
        /// <summary>
        /// One animation starting at frame 0 with 17 frames covers frames 0 through 16.
        /// </summary>
        public static int[] Block2AnimFrameOffset = { 0 };
        /// <summary>
        /// One entry per frame, so both size arrays need Block2NumFrames entries.
        /// </summary>
        public static int[] Block2TilesOrigWidth = { 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16 };
        public static int[] Block2TilesOrigHeight = { 21,21,21,21,21,21,21, 21, 21, 21, 21, 21, 21, 21, 21, 21, 21};
        public static int Block2TilesMinWidth = 16;
        public static int Block2TilesMinHeight = 21;

        public static TilesInfo TI;

        /// <summary>
        /// Ints are copied here and arrays are shared by reference. A later change to
        /// Block2NumFrames does not reach TI, but changes to the array contents do.
        /// </summary>
        static CBlock2TI()
        {
            TI.TIType = TITypes.CBlock2TI;
            TI.numFrames = Block2NumFrames;
            TI.numAnims = Block2NumAnims;
            TI.numAnimFrames = Block2AnimFrames;
            TI.AnimFrameOffset = Block2AnimFrameOffset;
            TI.OrigWidth = Block2TilesOrigWidth;
            TI.OrigHeight = Block2TilesOrigHeight;
            TI.MinWidth = Block2TilesMinWidth;
            TI.MinHeight = Block2TilesMinHeight;
        }
    }
}
