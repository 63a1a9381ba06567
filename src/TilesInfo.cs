/*
 * Describes one sprite sheet's animation layout and frame sizes. Per-animation arrays are indexed
 * by animation and size arrays by frame, as CBombTI fills them.
 */
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public struct TilesInfo
    {
        public TITypes TIType;
        public int numFrames;
        public int numAnims;
        public int[] numAnimFrames;
        public int[] AnimFrameOffset;
        public int[] OrigWidth;
        public int[] OrigHeight;
        public int MinWidth;
        public int MinHeight;
        public Texture2D Texture;
    };
}
