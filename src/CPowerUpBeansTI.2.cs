using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    public static class CPowerUpBeansTI
    {
        /// <summary>
        /// A single static 16x16 frame; the 9x9 minimum is far smaller than the frame size.
        /// </summary>
        public static int PowerUpBeansNumFrames = 1;
        public static int PowerUpBeansNumAnims = 1;
        public static int[] PowerUpBeansAnimFrames = { 1 }; //list
        public static int[] PowerUpBeansAnimFrameOffset = { 0 };
        public static int[] PowerUpBeansTilesOrigWidth = { 16 };
        public static int[] PowerUpBeansTilesOrigHeight = { 16 };
        public static int PowerUpBeansTilesMinWidth = 9;
        public static int PowerUpBeansTilesMinHeight = 9;
        public static TilesInfo TI;

        static CPowerUpBeansTI()
        {
            TI.TIType = TITypes.CPowerUpBeansTI;
            TI.numFrames = PowerUpBeansNumFrames;
            TI.numAnims = PowerUpBeansNumAnims;
            TI.numAnimFrames = PowerUpBeansAnimFrames;
            TI.AnimFrameOffset = PowerUpBeansAnimFrameOffset;
            TI.OrigWidth = PowerUpBeansTilesOrigWidth;
            TI.OrigHeight = PowerUpBeansTilesOrigHeight;
            TI.MinWidth = PowerUpBeansTilesMinWidth;
            TI.MinHeight = PowerUpBeansTilesMinHeight;
        }
    }
}
