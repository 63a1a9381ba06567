/*
 * Describes one tile set's frame layout: four 16x32 frames grouped into two animations of two
 * frames each. The static constructor copies these values into TI the first time the class is
 * used. TI receives references to the same arrays, so any later change to an array here also shows
 * through TI.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    public static class CElevatorHidersTopTI
    {
        public static int ElevatorHidersTopNumFrames = 4;
        public static int ElevatorHidersTopNumAnims = 2;

        public static int[] ElevatorHidersTopAnimFrames = { 2, 2 };
        /// <summary>
        /// Each entry is the index of the animation's first frame, a running sum of the counts
        /// above: animation 0 starts at 0, and animation 1 starts at 0 + 2 = 2.
        /// </summary>
        public static int[] ElevatorHidersTopAnimFrameOffset = { 0, 2 };
        public static int[] ElevatorHidersTopTilesOrigWidth = { 16, 16, 16, 16 };
        public static int[] ElevatorHidersTopTilesOrigHeight = { 32, 32, 32, 32 };
        public static int ElevatorHidersTopTilesMinWidth = 16;
        public static int ElevatorHidersTopTilesMinHeight = 32;


        public static TilesInfo TI;

        /// <summary>
        /// Runs once, before the first access to any static member, so readers of TI always see it
        /// filled in.
        /// </summary>
        static CElevatorHidersTopTI()
        {
            TI.TIType = TITypes.CElevatorHidersTopTI;
            TI.numFrames = ElevatorHidersTopNumFrames;
            TI.numAnims = ElevatorHidersTopNumAnims;
            TI.numAnimFrames = ElevatorHidersTopAnimFrames;
            TI.AnimFrameOffset = ElevatorHidersTopAnimFrameOffset;
            TI.OrigWidth = ElevatorHidersTopTilesOrigWidth;
            TI.OrigHeight = ElevatorHidersTopTilesOrigHeight;
            TI.MinWidth = ElevatorHidersTopTilesMinWidth;
            TI.MinHeight = ElevatorHidersTopTilesMinHeight;
        }
    }
}
