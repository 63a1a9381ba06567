/*  CAUTION!!!
 *  THIS FILE IS AUTO-GENERATED
 *  FROM crunch.exe
 *  IT IS NOT INTENDED TO BE MODIFIED
 *  BY HUMANS!
 */

/*! \file Class_CPowerUpBeansTI.cs
 * \brief Auto-generated Code. TilesInfo data for CPowerUpBeansTI
 */


namespace CymeVan
{
    /// <summary>
    /// Holds fixed tile data for one 16 by 16 frame in one animation and copies it into TI.
    /// </summary>
    public static class CPowerUpBeansTI
    {
        /// <summary>
        /// Static field initializers run before this body, so the values copied into TI are already
        /// set; the runtime runs it once, before the class is first used.
        /// </summary>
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

        public static int PowerUpBeansNumFrames = 1;
        public static int PowerUpBeansNumAnims = 1;
        /// <summary>
        /// One entry per array, matching the single animation and frame counts.
        /// </summary>
        public static int[] PowerUpBeansAnimFrames = new int[] {1};
        public static int[] PowerUpBeansAnimFrameOffset = new int[] {0};
        public static int[] PowerUpBeansTilesOrigWidth = new int[] {16};
        public static int[] PowerUpBeansTilesOrigHeight = new int[] {16};
        /// <summary>
        /// Minimum width 14 is below the frame's 16-pixel width, while minimum height equals the
        /// frame height.
        /// </summary>
        public static int PowerUpBeansTilesMinWidth = 14;
        public static int PowerUpBeansTilesMinHeight = 16;
        public static TilesInfo TI;
    }
}
