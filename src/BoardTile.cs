/*
 * Value type holding a map number and a tile position; SetTile overwrites all three fields in one
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public struct BoardTile
    {
        public int map;
        public int tx;
        public int ty;

        public void SetTile(int newmap, int newtx, int newty)
        {
            map = newmap;
            tx = newtx;
            ty = newty;
        }
    }
}
