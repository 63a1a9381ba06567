/*
 * Describes a single-frame tile as one animation of one frame at offset 0, with a 16 by 21
 * original and minimum size. The static constructor copies these static values into the shared TI
 * record before any static member is first used. TI.Texture is filled later by the loading screen.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public static class CBreakableBlock2TI
    {
        public static int BreakableBlock2NumFrames = 1;
        public static int BreakableBlock2NumAnims = 1;
        public static int[] BreakableBlock2AnimFrames = { 1 }; //list
        public static int[] BreakableBlock2AnimFrameOffset = { 0 };
        public static int[] BreakableBlock2TilesOrigWidth = { 16 };
        public static int[] BreakableBlock2TilesOrigHeight = { 21 };
        public static int BreakableBlock2TilesMinWidth = 16;
        public static int BreakableBlock2TilesMinHeight = 21;
        public static TilesInfo TI;

        /// <summary>
        /// TI gets its own copies of the int fields but the same array instances, so later edits to
        /// the arrays show through TI.
        /// </summary>
        static CBreakableBlock2TI()
        {
            TI.TIType = TITypes.CBreakableBlock2TI;
            TI.numFrames = BreakableBlock2NumFrames;
            TI.numAnims = BreakableBlock2NumAnims;
            TI.numAnimFrames = BreakableBlock2AnimFrames;
            TI.AnimFrameOffset = BreakableBlock2AnimFrameOffset;
            TI.OrigWidth = BreakableBlock2TilesOrigWidth;
            TI.OrigHeight = BreakableBlock2TilesOrigHeight;
            TI.MinWidth = BreakableBlock2TilesMinWidth;
            TI.MinHeight = BreakableBlock2TilesMinHeight;
        }
    }
}
