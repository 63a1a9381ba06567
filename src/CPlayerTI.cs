using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    /// <summary>
    /// Player sheet (Data/Art/PlayerRearranged1 to 8): one row per animation, frames of 32x32 at
    /// double resolution. Rows 0-5 are the PlayerAnim values facing down; Idle, Walk and
    /// RunOnFire repeat facing sideways (rows 6-8) and up (rows 9-11), since UpdateSprite adds 3
    /// and 6 to the row. Every row holds ten frames, enough for the victory bounce at frame 9.
    /// </summary>
    public static class CPlayerTI
    {
        static public int PlayerNumFrames = 120;
        static public int PlayerNumAnims = 12;
        static public int[] PlayerAnimFrames = Enumerable.Repeat(10, 12).ToArray();
        static public int[] PlayerAnimFrameOffset = Enumerable.Range(0, 12).Select(i => i * 10).ToArray();
        static public int[] PlayerTilesOrigWidth = Enumerable.Repeat(32, 120).ToArray();
        static public int[] PlayerTilesOrigHeight = Enumerable.Repeat(32, 120).ToArray();
        static public int PlayerTilesMinWidth = 32;
        static public int PlayerTilesMinHeight = 32;
        static public TilesInfo TI;

        static CPlayerTI()
        {
            TI.TIType = TITypes.CPlayerTI;
            TI.numFrames = PlayerNumFrames;
            TI.numAnims = PlayerNumAnims;
            TI.numAnimFrames = PlayerAnimFrames;
            TI.AnimFrameOffset = PlayerAnimFrameOffset;
            TI.OrigWidth = PlayerTilesOrigWidth;
            TI.OrigHeight = PlayerTilesOrigHeight;
            TI.MinWidth = PlayerTilesMinWidth;
            TI.MinHeight = PlayerTilesMinHeight;
        }
    }
}
