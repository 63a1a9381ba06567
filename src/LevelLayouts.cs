/*
 * Builds the game board for a round. Two blank layouts set up a two-floor 15 by 9 board or a flat
 * 23 by 17 board, together with matching screen offsets. SetupUserLevel does the same for an
 * editor-built level chosen by its background. It then places the level's tiles and objects, thins
 * the crates to the block density setting, pairs elevators by their extra number and sends the
 * layout. MovePlayerToStartingPosition later reads the spawn points this leaves on the board.
 */
namespace CymeVan
{
    public static class LevelLayouts
    {
        /// <summary>
        /// Two floors of 15 by 9 tiles; the upper floor sits at height 180.
        /// </summary>
        public static void Setup_2Floors_Blank()
        {
            global.m_ActiveGameInfo.InitGameBoard(GameType.Classic, 2, 15, 9);
            global.LEVEL2_Z = 180;
            global.PLAYAREA_X = 400;
            global.BOARD_OFFSET_Y = 39;
            global.MAP0_OFFSET_Y = 180;

            global.m_ActiveGameInfo.m_GameBoard.Setup(true, false, false, -1);
        }

        /// <summary>
        /// A single floor of 23 by 17 tiles.
        /// </summary>
        public static void Setup_Flat_Blank()
        {
            global.m_ActiveGameInfo.InitGameBoard(GameType.Classic, 1, 23, 17);
            global.LEVEL2_Z = 128;
            global.PLAYAREA_X = 272;
            global.BOARD_OFFSET_Y = 59;
            global.MAP0_OFFSET_Y = 0;

            global.m_ActiveGameInfo.m_GameBoard.Setup(true, false, false, -1);
        }

        public static void SetupUserLevel(UserBuiltLevel level, GameType gametype)
        {
            // The background picks the board shape; any value other than 0 or 1 leaves the current
            // board in place and builds on it.
            if (level.m_BG == 0)
            {
                global.m_ActiveGameInfo.m_GameBoard.Clear(true);
                global.m_ActiveGameInfo.InitGameBoard(gametype, 2, 15, 9);
                global.LEVEL2_Z = 180;
                global.PLAYAREA_X = 400;
                global.BOARD_OFFSET_Y = 39;
                global.MAP0_OFFSET_Y = 180;

                // Minefield uses fixed spawn points, four per floor down the left edge, and seeds
                // mines before the level's tiles are read; spawn point tiles in the level are only
                // read for Classic.
                if (gametype == GameType.Minefield)
                {
                    // Upper level, left edge
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[0].SetTile(1, 0, 0);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[1].SetTile(1, 0, 3);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[2].SetTile(1, 0, 5);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[3].SetTile(1, 0, 8);

                    // Ground level, left edge
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[4].SetTile(0, 0, 0);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[5].SetTile(0, 0, 3);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[6].SetTile(0, 0, 5);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[7].SetTile(0, 0, 8);

                    global.m_ActiveGameInfo.m_GameBoard.SetupMines(global.m_ActiveGameInfo.m_NumMines);
                }
            }
            else if (level.m_BG == 1)
            {
                global.m_ActiveGameInfo.m_GameBoard.Clear(true);
                global.m_ActiveGameInfo.InitGameBoard(gametype, 1, 23, 17);
                global.LEVEL2_Z = 128;
                global.PLAYAREA_X = 272;
                global.BOARD_OFFSET_Y = 59;
                global.MAP0_OFFSET_Y = 0;

                if (gametype == GameType.Minefield)
                {
                    // Spread out along the left edge
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[0].SetTile(0, 0, 0);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[1].SetTile(0, 0, 3);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[2].SetTile(0, 0, 5);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[3].SetTile(0, 0, 7);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[4].SetTile(0, 0, 9);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[5].SetTile(0, 0, 11);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[6].SetTile(0, 0, 13);
                    global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[7].SetTile(0, 0, 16);

                    global.m_ActiveGameInfo.m_GameBoard.SetupMines(global.m_ActiveGameInfo.m_NumMines);
                }
            }

            // Collects elevator tiles for pairing; a layout with more than MAX_ELEVATORS of them
            // would index past this array.
            BoardTile[] e = new BoardTile[global.MAX_ELEVATORS];
            int count = 0;
            int blocks = 0;
            int freetiles = 0;

            // count the crates and the tiles they could take
            for (int i = 0; i < global.m_ActiveGameInfo.NUM_MAPS; i++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        if (level.m_Tiles[i, x, y] == EditorObject.Crate)
                        {
                            blocks++;
                        }

                        if (level.m_Tiles[i, x, y] == EditorObject.Crate || level.m_Tiles[i, x, y] == EditorObject.Empty)
                        {
                            freetiles++;
                        }
                    }
                }
            }

            // mismatch is how many crates the density allows: with 100 free tiles and a density
            // ratio of 0.5 it is 50.
            float f = (float)global.m_ActiveGameInfo.m_BlockDensity / ((float)global.NUM_BLOCK_DENSITY_SETTINGS);
            int mismatch = (int)(freetiles * f);

            bool[] destroyed = new bool[blocks];
            // In destroyed, true marks a crate that will be created. With more crates than
            // allowed, exactly mismatch of them are picked at random, so 80 crates and a limit of
            // 50 keeps 50; otherwise every crate is kept.
            if (blocks > mismatch)
            {
                for (int i = 0; i < blocks; ++i)
                {
                    destroyed[i] = false;
                }
                while (mismatch > 0)
                {
                    int dest = global.m_ActiveGameInfo.m_Rand.Next(blocks);
                    // A crate already picked passes the choice to the next index, wrapping to 0;
                    // since mismatch is below blocks, an unpicked one always remains.
                    while (destroyed[dest])
                    {
                        ++dest;
                        if (dest >= blocks)
                        {
                            dest = 0;
                        }
                    }
                    destroyed[dest] = true;

                    mismatch--;
                }
            }

            else
            {
                for (int i = 0; i < blocks; ++i)
                {
                    destroyed[i] = true;
                }
            }

            // block walks the crates in the same map, x, y order as the count above, so it lines
            // up with destroyed.
            int block = 0;
            for (int i = 0; i < global.m_ActiveGameInfo.NUM_MAPS; i++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // Solid blocks, crates, fluid, gas, power-ups and spawn points are placed
                        // only in Classic; holes and elevators are placed in every game type.
                        if (gametype == GameType.Classic)
                        {
                            if (level.m_Tiles[i, x, y] == EditorObject.SolidBlock)
                            {
                                global.m_ActiveGameInfo.m_GameBoard.AddSolidBlockToMap(i, x, y);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.DestroyedBlock)
                            {
                                global.m_ActiveGameInfo.m_GameBoard.SetTileWalkable(i, x, y, false);
                                global.m_ActiveGameInfo.m_GameBoard.SetTileHasDestroyedBlock(i, x, y, true);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Crate)
                            {
                                if (destroyed[block])
                                {
                                    int d = 0;
                                    // Power type for the crate: a of 0 gives 1 to 3, a of 1 gives
                                    // 1 or 2, and a of 2 leaves 0.
                                    int a = global.m_ActiveGameInfo.m_Rand.Next(3);
                                    if (a == 0)
                                    {
                                        d = global.m_ActiveGameInfo.m_Rand.Next(3) + 1;
                                    }
                                    else if (a == 1)
                                    {
                                        d = global.m_ActiveGameInfo.m_Rand.Next(2) + 1;
                                    }

                                    // Objects are placed in pixels, tile index times tile size, at
                                    // a height of floor index times LEVEL2_Z.
                                    global.m_ActiveGameInfo.m_ObjectManager.AddBreakableBlock(x * global.TILE_WIDTH, y * global.TILE_HEIGHT, i * global.LEVEL2_Z, (PowerType)(d));
                                }

                                block++;
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Fluid)
                            {
                                global.m_ActiveGameInfo.m_GameBoard.SetTileFluid(i, x, y, true);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Gas)
                            {
                                global.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(x * global.TILE_WIDTH, y * global.TILE_HEIGHT, i * global.LEVEL2_Z, 0);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Powerup_Beans)
                            {
                                global.m_ActiveGameInfo.m_ObjectManager.AddPowerUp(x * global.TILE_WIDTH, y * global.TILE_HEIGHT, i * global.LEVEL2_Z, PowerType.Beans);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Powerup_Bomb)
                            {
                                global.m_ActiveGameInfo.m_ObjectManager.AddPowerUp(x * global.TILE_WIDTH, y * global.TILE_HEIGHT, i * global.LEVEL2_Z, PowerType.Bomb);
                            }

                            if (level.m_Tiles[i, x, y] == EditorObject.Powerup_Gas)
                            {
                                global.m_ActiveGameInfo.m_ObjectManager.AddPowerUp(x * global.TILE_WIDTH, y * global.TILE_HEIGHT, i * global.LEVEL2_Z, PowerType.Gas);
                            }

                            // spawnpoint?
                            if (level.m_Tiles[i, x, y] == EditorObject.SpawnPoint)
                            {
                                // The extra number is the player index and must lie in 0 to
                                // MAX_PLAYERS - 1.
                                MyAssert.assert(level.m_ExtraNumber[i, x, y] >= 0);
                                MyAssert.assert(level.m_ExtraNumber[i, x, y] < global.MAX_PLAYERS);
                                global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[level.m_ExtraNumber[i, x, y]].map  = i;
                                global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[level.m_ExtraNumber[i, x, y]].tx   = x;
                                global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[level.m_ExtraNumber[i, x, y]].ty   = y;
                            }
                        }

                        // hole?
                        if (level.m_Tiles[i, x, y] == EditorObject.Hole)
                        {
                            global.m_ActiveGameInfo.m_GameBoard.SetTileHole(i, x, y, true);
                        }

                        // elevator?
                        if (level.m_Tiles[i, x, y] == EditorObject.Elevator)
                        {
                            e[count].map = i;
                            e[count].tx = x;
                            e[count].ty = y;
                            count++;
                        }
                    }
                }
            }

            // Pair up the elevators
            while (count > 0)
            {
                // Grab the next one

                BoardTile tile = e[0];
                // Takes the first elevator and removes it by moving the last entry into its slot,
                // then looks for another with the same extra number; a matched pair leaves the
                // list together.
                int extra = level.m_ExtraNumber[tile.map, tile.tx, tile.ty];

                // move back one spot and copy over the last spot
                e[0] = e[count - 1];
                count--;

                bool paired = false;

                // see if there is a match
                for (int i = 0; i < count; i++)
                {
                    if (extra == level.m_ExtraNumber[e[i].map, e[i].tx, e[i].ty])
                    {
                        paired = true;
                        global.m_ActiveGameInfo.m_GameBoard.AddElevatorPair(tile.map, tile.tx, tile.ty, e[i].map, e[i].tx, e[i].ty);

                        // move back one spot and copy over the last spot
                        e[i] = e[count - 1];
                        count--;
                        break;
                    }
                }

                // An elevator without a partner is still added, paired with the other floor at
                // tile -1, -1.
                if (!paired)
                {
                    global.m_ActiveGameInfo.m_GameBoard.AddElevatorPair(tile.map, tile.tx, tile.ty, (tile.map == 0) ? 1 : 0, -1, -1);
                }
            }

            global.m_ActiveGameInfo.m_GameBoard.SendBoardLayout(-1);
        }

        /// <summary>
        /// Floor 1 puts the player at height LEVEL2_Z and any other floor on the ground, then the
        /// player moves onto its spawn tile.
        /// </summary>
        public static void MovePlayerToStartingPosition(PlayerObject player)
        {
            int n = player.QueryPlayerNum();
            BoardTile t = global.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[n];
            if (t.map == 1)
            {
                player.SetPosZ(global.LEVEL2_Z);
            }
            else
            {
                player.SetPosZ(0.0f);
            }

            player.MoveAbsToTile(t.tx, t.ty);
        }
    }
}
