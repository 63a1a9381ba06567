/*
 * Describes the PowerUpGas tile set: a single 16 by 16 frame in one animation, with a minimum size
 * of 15 by 16. The static constructor loads these values into the shared TI record.
 */
namespace CymeVan
{
    public static class CPowerUpGasTI
    {
        public static int PowerUpGasNumFrames = 1;
        public static int PowerUpGasNumAnims = 1;
        public static int[] PowerUpGasAnimFrames = new int[1]{1};
        public static int[] PowerUpGasAnimFrameOffset = new int[1]{0};
        public static int[] PowerUpGasTilesOrigWidth = new int[1]{16};
        public static int[] PowerUpGasTilesOrigHeight = new int[1]{16};
        public static int PowerUpGasTilesMinWidth = 15;
        public static int PowerUpGasTilesMinHeight = 16;
        public static TilesInfo TI;
        static CPowerUpGasTI()
        {
            TI.TIType = TITypes.CPowerUpGasTI;
            // The frame and animation counts come from literals, not from PowerUpGasNumFrames and
            // PowerUpGasNumAnims, so changing those fields alone leaves TI unchanged.
            TI.numFrames = 1;
            TI.numAnims = 1;
            TI.numAnimFrames = PowerUpGasAnimFrames;
            TI.AnimFrameOffset = PowerUpGasAnimFrameOffset;
            TI.OrigWidth = PowerUpGasTilesOrigWidth;
            TI.OrigHeight = PowerUpGasTilesOrigHeight;
            TI.MinWidth = PowerUpGasTilesMinWidth;
            TI.MinHeight = PowerUpGasTilesMinHeight;
        }
    }
}
