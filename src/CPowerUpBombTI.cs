/*
 * Describes a one-frame power-up tile, 16 by 16 originally, with a 16 by 15 minimum size. The
 * static constructor copies these values into the shared TI record before any static member is
 * first used. The loading screen sets its texture afterwards.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public static class CPowerUpBombTI
    {
        public static int PowerUpBombNumFrames = 1;
        public static int PowerUpBombNumAnims = 1;
        public static int[] PowerUpBombAnimFrames = { 1 }; //list
        public static int[] PowerUpBombAnimFrameOffset = { 0 };
        public static int[] PowerUpBombTilesOrigWidth = { 16 };
        public static int[] PowerUpBombTilesOrigHeight = { 16 };
        public static int PowerUpBombTilesMinWidth = 16;
        public static int PowerUpBombTilesMinHeight = 15;
        
        public static TilesInfo TI;

        /// <summary>
        /// Int values are copied into TI here, while the frame and size arrays are shared by
        /// reference.
        /// </summary>
        static CPowerUpBombTI()
        {
            TI.TIType = TITypes.CPowerUpBombTI;
            TI.numFrames = PowerUpBombNumFrames;
            TI.numAnims = PowerUpBombNumAnims;
            TI.numAnimFrames = PowerUpBombAnimFrames;
            TI.AnimFrameOffset = PowerUpBombAnimFrameOffset;
            TI.OrigWidth = PowerUpBombTilesOrigWidth;
            TI.OrigHeight = PowerUpBombTilesOrigHeight;
            TI.MinWidth = PowerUpBombTilesMinWidth;
            TI.MinHeight = PowerUpBombTilesMinHeight;
        }
    }
}
