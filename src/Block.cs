namespace CymeVan
{
    /// <summary>
    /// Size in pixels of the tile a power-up or gas cloud fills: one board tile.
    /// </summary>
    public static class Block
    {
        public static int POWERUP_SIZE_X = global.TILE_WIDTH;
        public static int POWERUP_SIZE_Y = global.TILE_HEIGHT;
    }
}
