/*
 * Holds the frame and animation tables for bombs and copies them into one shared TilesInfo the
 * first time the class is used. BombAnimFrameOffset gives each animation's first frame: with frame
 * counts 1, 2, 2, 2 the offsets 0, 1, 3, 5 cover all seven frames.
 */
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public static class CBombTI
    {
        static public int BombNumFrames = 7;
        static public int BombNumAnims = 4;
        static public int[] BombAnimFrames = new int[] { 1, 2, 2, 2 };
        static public int[] BombAnimFrameOffset = new int[] { 0, 1, 3, 5 };

        static public int[] BombTilesOrigWidth = { 16, 16, 16, 16, 16, 16, 16 };
        static public int[] BombTilesOrigHeight = { 16, 16, 16, 16, 16, 16, 16 };
        static public int BombTilesMinWidth = 14;
        static public int BombTilesMinHeight = 15;






       static public TilesInfo TI;






         /// <summary>
         /// Runs once, before CBombTI is first used, so anyone reading TI sees these fields filled
         /// in; TI.Texture is not set here.
         /// </summary>
         static CBombTI()
        {
            TI.TIType = TITypes.CBombTI;
            TI.numFrames = BombNumFrames;
            TI.numAnims = BombNumAnims;
            TI.numAnimFrames = BombAnimFrames;
            TI.AnimFrameOffset = BombAnimFrameOffset;
            TI.OrigWidth = BombTilesOrigWidth;
            TI.OrigHeight = BombTilesOrigHeight;
            TI.MinWidth = BombTilesMinWidth;
            TI.MinHeight = BombTilesMinHeight;

        }
    }

}
