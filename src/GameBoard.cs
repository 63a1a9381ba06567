/*
 * Holds the tile grid for every map level of the board, indexed [map, x, y], and keeps it in step
 * with the objects that the global object manager creates for blocks, elevators, flames, gas and
 * power-ups. A round starts with Clear, then elevators, then Setup or SetupMines. Setup places
 * fixed pillars on odd-odd tiles and then seeded random breakable blocks that avoid corners, hider
 * pockets and elevator tiles. SetupMines scatters mines instead. A host packs the finished board
 * with SendBoardLayout, and a client rebuilds it with SetupFromPacket, which reads the same nibble
 * and bit layout. During play, Tick runs the mine and fluid timers, SetTileHasBeenWalkedOn floods
 * minefield reveals, and Draw and DrawSortedWithObjects paint the overlays. Every dimension comes
 * from the shared m_ActiveGameInfo.
 */
using WelmeLiaGame = CymeVan.global;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    /// <summary>
    /// One instance is reachable as m_ActiveGameInfo.m_GameBoard. Several methods reach tiles and
    /// elevators through that global reference rather than through this, so they act on whichever
    /// board is currently active.
    /// </summary>
    public class GameBoard
    {
        /// <summary>
        /// The delay before unlit fluid catches fire from a burning neighbour. Every newly set
        /// fluid tile starts with this value, which is what lets Tick tell heating fluid apart from
        /// a broken state.
        /// </summary>
        const float FLUID_HEATUP_TIME = 0.1f; // in seconds
        /// <summary>
        /// How long lit fluid burns. The value is given both to the flame object and to the tile's
        /// own timer, and the fluid is removed when the tile timer runs out in Tick.
        /// </summary>
        const float FLUID_BURN_TIME = 3.0f; // in seconds

        /// <summary>
        /// Tile records indexed [map, x, y]. Each one holds the recorded object type and
        /// object-manager index, a gas-cloud index (-1 for none), the seven flags that are sent as
        /// bits, the fluid and mine timers, and a debug number.
        /// </summary>
        protected TileInfo[, ,] m_Tiles;

        /// <summary>
        /// The number of leading entries of m_ElevatorPairs in use. Every loop over elevators stops
        /// here, and AddElevatorPair writes at this index before incrementing it.
        /// </summary>
        public int m_NumElevatorPairs;
        /// <summary>
        /// Capacity is MAX_ELEVATORS / 2 with integer division, so a value of 7 gives 3 entries.
        /// SetupFromPacket stops adding pairs once this length is reached.
        /// </summary>
        public ElevatorPair[] m_ElevatorPairs = new ElevatorPair[WelmeLiaGame.MAX_ELEVATORS / 2];

        /// <summary>
        /// One slot per player. SetupFromPacket fills as many slots as the packet carries, while
        /// SendBoardLayout sends all MAX_PLAYERS of them with every field cast to byte.
        /// </summary>
        public BoardTile[] m_SpawnPoints = new BoardTile[WelmeLiaGame.MAX_PLAYERS];

        /// <summary>
        /// The array takes its sizes from the arguments, but Clear loops over NUM_MAPS, MAP_WIDTH
        /// and MAP_HEIGHT from m_ActiveGameInfo. Those values must already be set and must not
        /// exceed maps, width and height, and the object manager must exist before a board is
        /// built.
        /// </summary>
        public GameBoard(
            int maps,
            int width,
            int height)
        {
            m_NumElevatorPairs = 0;
            m_Tiles = new TileInfo[maps, width, height];
            this.Clear(false);
        }

        /// <summary>
        /// Adds two fixed pairs at x 4 and x 10, each linking tile (x, 2) on map 1 with tile (x, 6)
        /// on map 0. Calling this before Setup or SetupMines keeps those tiles free of blocks and
        /// mines.
        /// </summary>
        public void CreateElevators(bool showhiders)
        {
            showhiders = false;
            AddElevatorPair(1, 4, 2, 0, 4, 6);
            AddElevatorPair(1, 10, 2, 0, 10, 6);
        }

        /// <summary>
        /// A tx2 of -1 makes a single-elevator entry: only elevators[0] is created, and map2 is
        /// used only to fill mapnumbers. Each elevator is placed at tx * TILE_WIDTH, ty *
        /// TILE_HEIGHT + 5, with height map * LEVEL2_Z, so tile (4, 2) on map 1 sits at x = 4 *
        /// TILE_WIDTH and z = LEVEL2_Z.
        /// </summary>
        public void AddElevatorPair(int map1, int tx1, int ty1, int map2, int tx2, int ty2)
        {
            if (tx2 == -1)
            {
                // ElevatorPair is a struct, so each field is written through the array index.
                // Copying the entry into a local first would change only the copy.
                m_ElevatorPairs[m_NumElevatorPairs].isapair = false;
                m_ElevatorPairs[m_NumElevatorPairs].elevators = new ElevatorObject[1];
            }
            else
            {
                m_ElevatorPairs[m_NumElevatorPairs].isapair = true;
                m_ElevatorPairs[m_NumElevatorPairs].elevators = new ElevatorObject[2];
            }

            // mapnumbers is sorted with the higher map first, whatever order the maps arrive in:
            // map1 = 0 and map2 = 1 give {1, 0}. IsElevatorOnTile compares against mapnumbers[0]
            // to find the top of the shaft.
            m_ElevatorPairs[m_NumElevatorPairs].mapnumbers = new int[2];

            if (map1 > map2)
            {
                m_ElevatorPairs[m_NumElevatorPairs].mapnumbers[0] = map1;
                m_ElevatorPairs[m_NumElevatorPairs].mapnumbers[1] = map2;
            }
            else
            {
                m_ElevatorPairs[m_NumElevatorPairs].mapnumbers[0] = map2;
                m_ElevatorPairs[m_NumElevatorPairs].mapnumbers[1] = map1;
            }

            // top one
            m_ElevatorPairs[m_NumElevatorPairs].elevators[0] = (ElevatorObject)WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddElevator(tx1 * WelmeLiaGame.TILE_WIDTH, ty1 * WelmeLiaGame.TILE_HEIGHT + 5, map1 * WelmeLiaGame.LEVEL2_Z, false);
            // elevators[0] always stands on map1 and elevators[1] on map2, even when the sort
            // above swapped mapnumbers. The two arrays therefore do not have to line up by index.
            m_ElevatorPairs[m_NumElevatorPairs].elevators[0].SetElevatorNumber(0);

            if (m_ElevatorPairs[m_NumElevatorPairs].isapair)
            {
                // bottom one
                m_ElevatorPairs[m_NumElevatorPairs].elevators[1] = (ElevatorObject)WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddElevator(tx2 * WelmeLiaGame.TILE_WIDTH, ty2 * WelmeLiaGame.TILE_HEIGHT + 5, map2 * WelmeLiaGame.LEVEL2_Z, false);
                m_ElevatorPairs[m_NumElevatorPairs].elevators[1].SetElevatorNumber(0);
            }

            // The count rises only after every elevator of the entry exists, so loops bounded by
            // m_NumElevatorPairs never meet a half-built entry.
            m_NumElevatorPairs++;
        }

        /// <summary>
        /// Moves each elevator back to its starting height. elevators[1] is touched only for real
        /// pairs, because single entries have a one-element array.
        /// </summary>
        public void ResetElevators()
        {
            for (int i = 0; i < m_NumElevatorPairs; i++)
            {
                m_ElevatorPairs[i].elevators[0].ResetToInitialZ();
                if (m_ElevatorPairs[i].isapair)
                {
                    m_ElevatorPairs[i].elevators[1].ResetToInitialZ();
                }
            }
        }

        /// <summary>
        /// Each tile is reset with all eight clear flags set. That leaves it walkable, with no gas,
        /// hole, fluid, mine, mark, walked-on or destroyed-block state, and with a debug number of
        /// -1.
        /// </summary>
        public void Clear(bool deleteobjects)
        {
            deleteobjects = false;
            int map, x, y;
            for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        ClearTile(deleteobjects, map, x, y, true, true, true, true, true, true, true, true);
                        m_Tiles[map, x, y].debugnumber = -1;
                    }
                }
            }
            // The tile loop resets only the records. Objects of these five types are removed here
            // in bulk, while elevator objects stay in place and are only moved back by
            // ResetElevators.
            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.Block);
            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.BreakableBlock);
            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.Bomb);
            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.Flame);
            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.PowerUp);
            this.ResetElevators();
        }

        /// <summary>
        /// Creates the pillar object and clears the tile's walkable, fluid, mine, mark, hole,
        /// walked-on and fluid-timer state. As a result nothing else on a pillar tile is drawn or
        /// ticked by this class.
        /// </summary>
        public BaseObject AddSolidBlockToMap(int map, int x, int y)
        {
            BaseObject obj = WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddBlock(
                x * WelmeLiaGame.TILE_WIDTH,
                y * WelmeLiaGame.TILE_HEIGHT,
                map * WelmeLiaGame.LEVEL2_Z);

            m_Tiles[map, x, y].walkable = false;
            m_Tiles[map, x, y].hasfluid = false;
            m_Tiles[map, x, y].hasmine = false;
            m_Tiles[map, x, y].markedasmine = false;
            m_Tiles[map, x, y].hashole = false;
            m_Tiles[map, x, y].hasdestroyedblock = false;
            m_Tiles[map, x, y].hasbeenwalkedon = false;
            m_Tiles[map, x, y].TimeBeforeFluidIgnites = 0.0f;
            m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = 0.0f;
            return obj;
        }

        /// <summary>
        /// Elevators must already exist, because their tiles are skipped when random blocks are
        /// placed. With the same seed, board size and elevators, the random layout and its
        /// power-ups come out the same.
        /// </summary>
        public void Setup(
            bool clear,
            bool addblocks,
            bool addbreakableblocks,
            int seed)
        {
            if (clear)
            {
                this.Clear(true);
            }

            if (seed != -1)
            {
                // A seed of -1 keeps the current generator. Any other seed replaces the shared
                // generator for the whole game, so later draws elsewhere also follow from this
                // seed.
                WelmeLiaGame.m_ActiveGameInfo.m_Rand = new Random(seed);
            }

            int hid;
            int map, x, y;

            // Insert Fixed Blocks
            for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // Pillars go where both x and y are odd. On a 5 x 5 map that means (1,1),
                        // (1,3), (3,1) and (3,3), leaving a grid of one-tile corridors between
                        // them.
                        if ((x % 2 == 1) && (y % 2 == 1))
                        {
                            if (addblocks) { AddSolidBlockToMap(map, x, y); }
                        }
                    }
                }
            }

            // only bother adding a maximum of 4 hiders to the first map
            int[] hiders = new int[4];
            // Each of the four pockets gets an orientation from 0 to 3. These four draws are taken
            // even on multi-map boards, which never use the pockets, so the random stream stays
            // aligned either way.
            for (hid = 0; hid < 4; hid++)
            {
                hiders[hid] = WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(4);
            }

            // Insert Random Blocks
            for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // Tiles that already have a recorded object type, or that are holes, get
                        // nothing. Everything below only decides whether a free tile receives a
                        // breakable block.
                        ObjectType ot = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, x, y);
                        bool h = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.IsTileAHole(map, x, y);
                        if ((ot == ObjectType.None) && (!h))
                        {
                            // Together with the next three checks, this keeps an L of three tiles
                            // free in each corner: the two end tiles of rows 0 and MAP_HEIGHT-1,
                            // and the end tile of rows 1 and MAP_HEIGHT-2. With MAP_WIDTH 15, row
                            // 0 keeps x 0, 1, 13 and 14 empty, and row 1 keeps x 0 and 14 empty.
                            if ((y != 0) || ((x != 0) && (x != 1) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 2)))
                            {
                                if ((y != 1) || ((x != 0) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1)))
                                {
                                    if ((y != WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT - 1) || ((x != 0) && (x != 1) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 2)))
                                    {
                                        if ((y != WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT - 2) || ((x != 0) && (x != WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1)))
                                        {
                                            bool emptyroomforhider = false;

                                            // Pockets exist only on single-map boards, around the
                                            // fixed centres (4,4), (18,12), (4,12) and (18,4). On
                                            // a board too small to contain a centre, that centre
                                            // simply never matches any tile.
                                            if (WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS == 1)
                                            {
                                                for (hid = 0; hid < 4; hid++)
                                                {
                                                    int hidercentrex, hidercentrey;

                                                    if (hid == 0)
                                                    {
                                                        hidercentrex = 4;
                                                        hidercentrey = 4;
                                                    }
                                                    else if (hid == 1)
                                                    {
                                                        hidercentrex = 18;
                                                        hidercentrey = 12;
                                                    }
                                                    else if (hid == 2)
                                                    {
                                                        hidercentrex = 4;
                                                        hidercentrey = 12;
                                                    }
                                                    else
                                                    {
                                                        hidercentrex = 18;
                                                        hidercentrey = 4;
                                                    }

                                                    // The centre is always left empty, and the
                                                    // orientation frees two of its neighbours: 0 gives
                                                    // (x, y-1) and (x+1, y), 1 gives (x, y+1) and (x+1,
                                                    // y), 2 gives (x, y-1) and (x-1, y), and 3 gives (x,
                                                    // y+1) and (x-1, y). For example, pocket 1 with
                                                    // orientation 3 keeps (18,12), (18,13) and (17,12)
                                                    // free.
                                                    if ((x == hidercentrex) && (y == hidercentrey))
                                                    {
                                                        emptyroomforhider = true;
                                                        break;
                                                    }
                                                    else if ((hiders[hid] == 0) &&
                                                            (((x == hidercentrex) && (y == hidercentrey - 1)) ||
                                                            ((x == hidercentrex + 1) && (y == hidercentrey))))
                                                    {
                                                        emptyroomforhider = true;
                                                        break;
                                                    }
                                                    else if ((hiders[hid] == 1) &&
                                                            (((x == hidercentrex) && (y == hidercentrey + 1)) ||
                                                            ((x == hidercentrex + 1) && (y == hidercentrey))))
                                                    {
                                                        emptyroomforhider = true;
                                                        break;
                                                    }
                                                    else if ((hiders[hid] == 2) &&
                                                            (((x == hidercentrex) && (y == hidercentrey - 1)) ||
                                                            ((x == hidercentrex - 1) && (y == hidercentrey))))
                                                    {
                                                        emptyroomforhider = true;
                                                        break;
                                                    }
                                                    else if ((hiders[hid] == 3) &&
                                                            (((x == hidercentrex) && (y == hidercentrey + 1)) ||
                                                            ((x == hidercentrex - 1) && (y == hidercentrey))))
                                                    {
                                                        emptyroomforhider = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (!emptyroomforhider)
                                            {
                                                // This flag becomes true when any elevator stands on
                                                // the tile, and true means no block is placed there.
                                                bool addblock = false;

                                                for (int i = 0; i < WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; i++)
                                                {
                                                    for (int j = 0; j < 2; j++)
                                                    {
                                                        // Single entries have only elevators[0], so j = 1 is
                                                        // read only for real pairs. QueryOnSameTile takes
                                                        // just x and y, so an elevator on any map keeps this
                                                        // tile free on every map.
                                                        if ((m_ElevatorPairs[i].isapair) ||
                                                            (j == 0))
                                                        {
                                                            ElevatorObject eo = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[j];
                                                            if (eo.QueryOnSameTile(x, y))
                                                            {
                                                                addblock = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (addblock == false)
                                                {
                                                    // A block is placed when Next(r) returns 0, which is
                                                    // a 1-in-r chance, with r = 5 - density + 1 clamped
                                                    // to at least 1. Density 3 gives r = 3, so one
                                                    // eligible tile in three gets a block. Density 5 or
                                                    // more gives r = 1, so every eligible tile gets one.
                                                    int r = 5 - WelmeLiaGame.m_ActiveGameInfo.m_BlockDensity + 1;
                                                    if (r < 1) { r = 1; }
                                                    if (WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(r) <= 0)
                                                    {
                                                        int BlockHasPowerup = 0;
                                                        // The power-up value comes from two draws. Value 1
                                                        // and value 2 each come up in 5 of 18 blocks, value
                                                        // 3 in 2 of 18, and 0 in the remaining 6 of 18
                                                        // (whenever rand is 2).
                                                        int rand = WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(3);
                                                        if (rand == 0)
                                                        {
                                                            BlockHasPowerup = WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(3) + 1;
                                                        }
                                                        else if (rand == 1)
                                                        {
                                                            BlockHasPowerup = WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(2) + 1;
                                                        }
                                                        // With addbreakableblocks false the board keeps only
                                                        // its pillars. The chance and power-up draws above
                                                        // still consume random numbers, so the stream
                                                        // matches a run that does add blocks.
                                                        if (addbreakableblocks)
                                                        {
                                                            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddBreakableBlock(
                                                                x * WelmeLiaGame.TILE_WIDTH,
                                                                y * WelmeLiaGame.TILE_HEIGHT,
                                                                map * WelmeLiaGame.LEVEL2_Z,
                                                                (PowerType)BlockHasPowerup);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from a cleared board and scatters mines over columns 1 to MAP_WIDTH-2 only, so
        /// the first and last columns never hold one.
        /// </summary>
        public void SetupMines(int nummineswanted)
        {
            this.Clear(true);

            int map, x, y;

            // The upper limit is usable columns times rows times maps, minus two tiles per
            // elevator pair. With MAP_WIDTH 15, MAP_HEIGHT 13, one map and two pairs, that is 13 *
            // 13 - 4 = 165, so a request for 200 mines is cut to 165.
            int SpaceForMines =
                (WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 2) * WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT * WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS -
                WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs * 2;
            if (nummineswanted > SpaceForMines)
            {
                nummineswanted = SpaceForMines;
            }

            int n;
            // There is no increment here. Passes over the board repeat until n reaches the target,
            // and a target of 0 or less places nothing.
            for (n = 0; n < nummineswanted; )
            {
                for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
                {
                    for (x = 1; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1; x++)
                    {
                        for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                        {
                            int i;
                            // Set when an elevator stands at this x and y on any map; such tiles
                            // never receive a mine.
                            bool addmine = false;
                            for (i = 0; i < WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    if ((m_ElevatorPairs[i].isapair) ||
                                        (j == 0))
                                    {
                                        ElevatorObject eo = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[j];
                                        if (eo.QueryOnSameTile(x, y))
                                        {
                                            addmine = true;
                                        }
                                    }
                                }
                            }
                            if (addmine == false)
                            {
                                // Each eligible tile has a 1-in-1000 chance per pass. With 165
                                // eligible tiles, a pass adds about 0.165 mines on average, so
                                // many passes may run before the target is met.
                                if (WelmeLiaGame.m_ActiveGameInfo.m_Rand.Next(1000) == 0)
                                {
                                    // Tiles that have a recorded object are passed over.
                                    if (WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, x, y) == ObjectType.None)
                                    {
                                        // A mined tile stays walkable. Its fluid, mark, walked-on
                                        // flag and all three timers are reset, so an old vanish
                                        // countdown in Tick cannot remove the new mine.
                                        m_Tiles[map, x, y].walkable = true;
                                        m_Tiles[map, x, y].hasfluid = false;
                                        m_Tiles[map, x, y].hasmine = true;
                                        m_Tiles[map, x, y].markedasmine = false;
                                        m_Tiles[map, x, y].hasbeenwalkedon = false;
                                        m_Tiles[map, x, y].TimeBeforeFluidIgnites = 0.0f;
                                        m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = 0.0f;
                                        m_Tiles[map, x, y].TimeLeftBeforeMineVanishes = 0.0f;
                                        n++;
                                    }
                                }
                                // The count is checked after every non-elevator tile, so setup
                                // returns as soon as the target is reached, even partway through a
                                // pass.
                                if (n == nummineswanted)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must read exactly the layout that SendBoardLayout writes. The tile loops use NUM_MAPS,
        /// MAP_WIDTH and MAP_HEIGHT from m_ActiveGameInfo, not values from the message, so those
        /// must match the sizes of mess.blocks and mess.bits.
        /// </summary>
        public void SetupFromPacket(MessageGameInfo mess)
        {
            this.Clear(true);

            // The six layout globals are overwritten before any object is added, so every object
            // below is positioned with the sender's LEVEL2_Z and offsets.
            WelmeLiaGame.LEVEL2_Z = mess.level2z;
            WelmeLiaGame.PLAYAREA_X = mess.playareax;
            WelmeLiaGame.PLAYAREA_Y = mess.playareay;
            WelmeLiaGame.BOARD_OFFSET_X = mess.boardoffsetx;
            WelmeLiaGame.BOARD_OFFSET_Y = mess.boardoffsety;
            WelmeLiaGame.MAP0_OFFSET_Y = mess.map0offsety;

            for (int map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (int x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // The low four bits give the object type and the high four bits an extra
                        // value. A byte of 0x23 gives type 3 and value 2. The extra value is read
                        // as a PowerType for breakable blocks and power-ups, and passed as damage
                        // bits for fixed blocks.
                        int type = mess.blocks[map, x, y] & 0xF;
                        PowerType po = (PowerType)(mess.blocks[map, x, y] >> 4);
                        if (type == (int)ObjectType.Block)
                        {
                            BlockObject obj = (BlockObject)WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddBlock(
                                x * WelmeLiaGame.TILE_WIDTH,
                                y * WelmeLiaGame.TILE_HEIGHT,
                                map * WelmeLiaGame.LEVEL2_Z);
                            obj.SetDamageBits(mess.blocks[map, x, y] >> 4);
                            m_Tiles[map, x, y].TimeBeforeFluidIgnites = 0.0f;
                            m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = 0.0f;
                        }
                        else if (type == (int)ObjectType.BreakableBlock)
                        {
                            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddBreakableBlock(
                                x * WelmeLiaGame.TILE_WIDTH,
                                y * WelmeLiaGame.TILE_HEIGHT,
                                map * WelmeLiaGame.LEVEL2_Z,
                                po);
                        }
                        else if (type == (int)ObjectType.PowerUp)
                        {
                            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddPowerUp(
                                x * WelmeLiaGame.TILE_WIDTH,
                                y * WelmeLiaGame.TILE_HEIGHT,
                                map * WelmeLiaGame.LEVEL2_Z,
                                po);
                        }
                        else if (type == (int)ObjectType.GasCloud)
                        {
                            // Gas clouds are created with 0 as their last argument. Type values
                            // other than the four handled here, including None, create no object.
                            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(
                                x * WelmeLiaGame.TILE_WIDTH,
                                y * WelmeLiaGame.TILE_HEIGHT,
                                map * WelmeLiaGame.LEVEL2_Z,
                                0);
                        }
                        // The bit layout, lowest bit first, is: 0 walkable, 1 fluid, 2 mine, 3
                        // marked as mine, 4 walked on, 5 hole, 6 destroyed block. For example,
                        // 0x21 gives a walkable hole with no other flags.
                        m_Tiles[map, x, y].walkable = (mess.bits[map, x, y] & (1 << 0)) > 0 ? true : false;
                        m_Tiles[map, x, y].hasfluid = (mess.bits[map, x, y] & (1 << 1)) > 0 ? true : false;
                        m_Tiles[map, x, y].hasmine = (mess.bits[map, x, y] & (1 << 2)) > 0 ? true : false;
                        m_Tiles[map, x, y].markedasmine = (mess.bits[map, x, y] & (1 << 3)) > 0 ? true : false;
                        m_Tiles[map, x, y].hasbeenwalkedon = (mess.bits[map, x, y] & (1 << 4)) > 0 ? true : false;
                        m_Tiles[map, x, y].hashole = (mess.bits[map, x, y] & (1 << 5)) > 0 ? true : false;
                        m_Tiles[map, x, y].hasdestroyedblock = (mess.bits[map, x, y] & (1 << 6)) > 0 ? true : false;

                        // Fluid always restarts unlit with the heat-up delay, so fluid that was
                        // burning on the sender arrives unlit. This keeps Tick's rule that every
                        // fluid tile has one positive timer.
                        if (m_Tiles[map, x, y].hasfluid)
                        {
                            m_Tiles[map, x, y].TimeBeforeFluidIgnites = FLUID_HEATUP_TIME;
                            m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = 0;
                        }

                        // A destroyed block is recreated as a block object and then given -1001
                        // health.
                        if (m_Tiles[map, x, y].hasdestroyedblock)
                        {
                            BaseObject o = 
                            WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddBlock(
                                x * WelmeLiaGame.TILE_WIDTH,
                                y * WelmeLiaGame.TILE_HEIGHT,
                                map * WelmeLiaGame.LEVEL2_Z);
                            o.AddHealth(-1001.0f);
                        }
                    }
                }
            }

            // The usable entry count is the smallest of numelevators and the lengths of the four
            // arrays, or 0 if any array is null. numelevators 6 with a 4-entry elevatortx gives 4,
            // so no index below reads past an array.
            int numelevators = BoundedLength(mess.elevatormap, mess.numelevators);
            numelevators = BoundedLength(mess.elevatortx, numelevators);
            numelevators = BoundedLength(mess.elevatorty, numelevators);
            numelevators = BoundedLength(mess.elevatorindex, numelevators);

            for (int i = 0; i < numelevators; i++)
            {
                GameBoard board = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard;
                // AddElevatorPair writes at m_NumElevatorPairs, so this check keeps that index
                // inside the fixed-size array.
                if (board.m_NumElevatorPairs >= board.m_ElevatorPairs.Length)
                {
                    break;
                }
                // Entries whose map or tile lies off the board are skipped. If the first half of a
                // pair is skipped, its second half is read on the next pass as an entry of its
                // own.
                if (!IsValidTile(mess.elevatormap[i], mess.elevatortx[i], mess.elevatorty[i]))
                {
                    continue;
                }

                bool ispair = false;

                // Two consecutive entries with the same elevatorindex form a pair, matching how
                // SendBoardLayout writes them. Indexes [0, 0, 1] become one pair from the first
                // two entries and a single elevator from the third.
                if (i < numelevators-1)
                {
                    if (mess.elevatorindex[i+1] == mess.elevatorindex[i] &&
                        IsValidTile(mess.elevatormap[i + 1], mess.elevatortx[i + 1], mess.elevatorty[i + 1]))
                    {
                        ispair = true;
                    }
                }

                if (ispair)
                {
                    WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.AddElevatorPair(
                        mess.elevatormap[i],
                        mess.elevatortx[i],
                        mess.elevatorty[i],
                        mess.elevatormap[i+1],
                        mess.elevatortx[i + 1],
                        mess.elevatorty[i + 1]);
                    i++;  // be safe and avoid incrementing i if we only found half of a pair (but we should always have pairs)
                }
                else
                {
                    // A single elevator gets a partner map of 0 if its own map is 1, and 1
                    // otherwise; this only fills mapnumbers. A tx2 of -1 tells AddElevatorPair to
                    // create no second elevator.
                    WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.AddElevatorPair(
                        mess.elevatormap[i],
                        mess.elevatortx[i],
                        mess.elevatorty[i],
                        mess.elevatormap[i] == 1 ? 0 : 1,
                        -1,
                        -1);
                }
            }

            // The spawn count is limited by MAX_PLAYERS, the spawn array and the three message
            // arrays. Slots beyond that count keep their previous values.
            int numspawns = Math.Min(WelmeLiaGame.MAX_PLAYERS, WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints.Length);
            numspawns = BoundedLength(mess.spawnmap, numspawns);
            numspawns = BoundedLength(mess.spawntx, numspawns);
            numspawns = BoundedLength(mess.spawnty, numspawns);
            for (int s = 0; s < numspawns; s++)
            {
                WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[s].map = mess.spawnmap[s];
                WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[s].tx = mess.spawntx[s];
                WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[s].ty = mess.spawnty[s];
            }
        }

        /// <summary>
        /// Returns count capped at the array length, or 0 for a null array. Length 4 with count 6
        /// gives 4, and length 8 with count 6 gives 6. Calls are chained so the result fits every
        /// array passed.
        /// </summary>
        private static int BoundedLength(byte[] values, int count)
        {
            if (values == null)
            {
                return 0;
            }
            return Math.Min(values.Length, count);
        }

        /// <summary>
        /// Looks up the object by the tile's recorded type and ObjectManagerIndex. On an empty tile
        /// those are None and -1, and the result is whatever GetObject returns for them.
        /// </summary>
        public BaseObject GetTileObject(
            int map,
            int tx,
            int ty)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(tx >= 0 && tx < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(ty >= 0 && ty < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);
            return WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.GetObject(m_Tiles[map, tx, ty].type, m_Tiles[map, tx, ty].ObjectManagerIndex);
        }

        /// <summary>
        /// The setters write one field without the bounds asserts the getters use. An out-of-range
        /// coordinate makes the array access throw IndexOutOfRangeException.
        /// </summary>
        public void SetTileWalkable(int map, int tx, int ty, bool walkable)
        {
            m_Tiles[map, tx, ty].walkable = walkable;
        }
        /// <summary>
        /// A gas value of -1 means no gas. IsTileGasFilled, ClearTile and SendBoardLayout all test
        /// against -1.
        /// </summary>
        public void SetTileGas(int map, int tx, int ty, int gas)
        {
            m_Tiles[map, tx, ty].GasCloudObjectIndex = gas;
        }
        /// <summary>
        /// The heat-up timer is set even when fluid is false. For true, this gives the unlit state
        /// that Tick expects: heat-up positive and burn timer 0.
        /// </summary>
        public void SetTileFluid(int map, int tx, int ty, bool fluid)
        {
            m_Tiles[map, tx, ty].hasfluid = fluid;
            m_Tiles[map, tx, ty].TimeBeforeFluidIgnites = FLUID_HEATUP_TIME;
            m_Tiles[map, tx, ty].TimeLeftForFluidFireToBurn = 0;
        }
        public void SetTileMine(int map, int tx, int ty, bool mine)
        {
            m_Tiles[map, tx, ty].hasmine = mine;
        }
        public void SetTileMarkedAsMine(int map, int tx, int ty, bool mark)
        {
            m_Tiles[map, tx, ty].markedasmine = mark;
        }
        /// <summary>
        /// Tick counts this value down and clears the mine and its mark when it reaches 0. A value
        /// of 0 or less means no countdown is running.
        /// </summary>
        public void SetTileTimeBeforeMineVanishes(int map, int tx, int ty, float seconds)
        {
            m_Tiles[map, tx, ty].TimeLeftBeforeMineVanishes = seconds;
        }
        public float GetTimeBeforeMineVanishes(int map, int tx, int ty)
        {
            return m_Tiles[map, tx, ty].TimeLeftBeforeMineVanishes;
        }
        public void SetTileHole(int map, int tx, int ty, bool hole)
        {
            m_Tiles[map, tx, ty].hashole = hole;
        }
        public void SetTileHasDestroyedBlock(int map, int tx, int ty, bool destroyedblock)
        {
            m_Tiles[map, tx, ty].hasdestroyedblock = destroyedblock;
        }
        /// <summary>
        /// Minesweeper-style reveal. In Minefield games, a newly walked tile with no mine among its
        /// eight neighbours also marks those neighbours as walked, recursively. A neighbour with a
        /// count of 2 is marked but not expanded from. Recursion depth grows with the size of a
        /// connected zero area.
        /// </summary>
        public void SetTileHasBeenWalkedOn(int map, int tx, int ty, bool walkedon)
        {
            if (map == -1)
            {
                // ignore hider location
                return;
            }
            
            if (m_Tiles[map, tx, ty].hasbeenwalkedon)
            {
                // if walked onto twice, or if already set, ignore
                return;
            }
            // The flag is set before any neighbour is visited. The check above then stops two zero
            // tiles from recursing into each other endlessly, so each tile expands at most once.
            m_Tiles[map, tx, ty].hasbeenwalkedon = walkedon;

            if (WelmeLiaGame.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // Mines in all eight neighbours are counted. The bounds tests on the calls below
                // keep neighbour coordinates on the board.
                int su = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.CountAdjacentToMine(map, tx, ty, true);
                if (su == 0)
                {
                    if (tx > 0)
                    {
                        SetTileHasBeenWalkedOn(map, tx - 1, ty, true);
                    }
                    if (tx < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1)
                    {
                        SetTileHasBeenWalkedOn(map, tx + 1, ty, true);
                    }
                    if (ty > 0)
                    {
                        SetTileHasBeenWalkedOn(map, tx, ty - 1, true);
                    }
                    if (ty < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT - 1)
                    {
                        SetTileHasBeenWalkedOn(map, tx, ty + 1, true);
                    }
                    if (tx > 0 && ty > 0)
                    {
                        SetTileHasBeenWalkedOn(map, tx - 1, ty - 1, true);
                    }
                    if (tx > 0 && ty < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT - 1)
                    {
                        SetTileHasBeenWalkedOn(map, tx - 1, ty + 1, true);
                    }
                    if (tx < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1 && ty > 0)
                    {
                        SetTileHasBeenWalkedOn(map, tx + 1, ty - 1, true);
                    }
                    if (tx < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH - 1 && ty < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT - 1)
                    {
                        SetTileHasBeenWalkedOn(map, tx + 1, ty + 1, true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Debug numbers are -1 after Clear. Draw shows them only when the game type is the enum's
        /// default value.
        /// </summary>
        public void SetDebugNumber(int map, int x, int y, int number)
        {
            m_Tiles[map, x, y].debugnumber = number;
        }
        public int GetDebugNumber(int map, int x, int y)
        {
            return m_Tiles[map, x, y].debugnumber;
        }

        /// <summary>
        /// Returns the type recorded by SetTile, or None after ClearTile.
        /// </summary>
        public ObjectType GetTileObjectType(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].type;
        }

        /// <summary>
        /// Tiles are matched by x and y only. With onlytrueiftopofelevatorshaft false, an elevator
        /// at that x and y on any map counts. With true, map must also equal mapnumbers[0], the
        /// entry's higher map. For the default pairs, asking about map 0 with true returns false.
        /// </summary>
        public bool IsElevatorOnTile(int map, int tx, int ty, bool onlytrueiftopofelevatorshaft)
        {
            for (int i = 0; i < m_NumElevatorPairs; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if ((m_ElevatorPairs[i].isapair) ||
                        (j == 0))
                    {
                        ElevatorObject eo = m_ElevatorPairs[i].elevators[j];
                        if (eo.QueryOnSameTile(tx, ty))
                        {
                            if ((m_ElevatorPairs[i].mapnumbers[0] == map) ||
                                (onlytrueiftopofelevatorshaft == false))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public int GetMapLevelOfTopOfElevatorShaft(int map, int x, int y)
        {
            return 1; // current hardcoded value
        }

        /// <summary>
        /// The map argument is not read. Returns the first elevator in pair order, checking
        /// elevators[0] before elevators[1], whose tile matches x and y, or null if none does.
        /// </summary>
        public ElevatorObject GetElevatorObject(int map, int x, int y)
        {
            for (int i = 0; i < m_NumElevatorPairs; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if ((m_ElevatorPairs[i].isapair) ||
                        (j == 0))
                    {
                        ElevatorObject eo = m_ElevatorPairs[i].elevators[j];
                        if (eo.QueryOnSameTile(x, y))
                        {
                            return eo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// These getters assert bounds before reading. IsValidTile is the non-asserting test for
        /// coordinates that may lie off the board.
        /// </summary>
        public bool IsTileWalkable(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].walkable;
        }
        public bool IsTileAHole(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);
            return m_Tiles[map, x, y].hashole;
        }
        public bool IsTileGasFilled(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            // Any value other than -1, including 0, counts as gas.
            if (m_Tiles[map, x, y].GasCloudObjectIndex != -1)
            {
                return true;
            }
            return false;
        }
        public bool IsTileFluidFilled(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].hasfluid;
        }
        public bool IsTileMined(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].hasmine;
        }
        public bool IsTileMarkedAsMine(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].markedasmine;
        }
        public bool IsTileWalkedOn(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].hasbeenwalkedon;
        }
       
        /// <summary>
        /// Returns the object-manager index of the tile's object, or -1 once the tile has been
        /// cleared.
        /// </summary>
        public int GetTileIndex(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);
            return m_Tiles[map, x, y].ObjectManagerIndex;
        }

        public int GetGasIndex(int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            return m_Tiles[map, x, y].GasCloudObjectIndex;
        }

        /// <summary>
        /// The assert allows recording only onto an empty tile or one holding a FakeBomb, so a fake
        /// bomb can be replaced directly. Any other occupied tile must go through ClearTile before
        /// a new object is recorded.
        /// </summary>
        public void SetTile(ObjectType type, int index, int map, int x, int y)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);
            MyAssert.assert(m_Tiles[map, x, y].type == ObjectType.None || m_Tiles[map, x, y].type == ObjectType.FakeBomb);

            m_Tiles[map, x, y].type = type;
            m_Tiles[map, x, y].ObjectManagerIndex = index;
        }

        /// <summary>
        /// Resets only the object type and index. Walkable, gas, hole, fluid, mine, mark, walked-on
        /// and destroyed-block state all stay as they were.
        /// </summary>
        public void ClearTile(bool deleteobjects, int map, int x, int y)
        {
            ClearTile(deleteobjects, map, x, y, false, false, false, false, false, false, false, false);
        }

        /// <summary>
        /// The type becomes None and the index -1 whatever the flags say. Each flag resets one more
        /// field to its cleared value, and clearing walkable sets it to true.
        /// </summary>
        public void ClearTile(
            bool deleteobjects,
            int map,
            int x,
            int y,
            bool clearwalkable,
            bool cleargas,
            bool clearhole,
            bool clearfluid,
            bool clearmine,
            bool clearmarkasmine,
            bool clearhasbeenwalkedon,
            bool clearhasdestroyedblock)
        {
            MyAssert.assert(map >= 0 && map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS);
            MyAssert.assert(x >= 0 && x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH);
            MyAssert.assert(y >= 0 && y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT);

            // Objects are removed before the type and index are reset below, because RemoveObject
            // needs both; in the other order it would receive None and -1. The gas cloud is
            // removed only when cleargas is also set.
            if (deleteobjects)
            {
                WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.RemoveObject(m_Tiles[map, x, y].type, m_Tiles[map, x, y].ObjectManagerIndex);
                if (cleargas)
                {
                    if (m_Tiles[map, x, y].GasCloudObjectIndex != -1)
                    {
                        WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.RemoveObject(ObjectType.GasCloud, m_Tiles[map, x, y].GasCloudObjectIndex);
                    }
                }
            }
            m_Tiles[map, x, y].type = ObjectType.None;

            if (clearwalkable)
            {
                m_Tiles[map, x, y].walkable = true;
            }
            m_Tiles[map, x, y].ObjectManagerIndex = -1;

            if (cleargas)
            {
                m_Tiles[map, x, y].GasCloudObjectIndex = -1;
            }
            if (clearhole)
            {
                m_Tiles[map, x, y].hashole = false;
            }
            if (clearfluid)
            {
                m_Tiles[map, x, y].hasfluid = false;
            }
            if (clearmine)
            {
                m_Tiles[map, x, y].hasmine = false;
            }
            if (clearmarkasmine)
            {
                m_Tiles[map, x, y].markedasmine = false;
            }
            if (clearhasbeenwalkedon)
            {
                m_Tiles[map, x, y].hasbeenwalkedon = false;
            }
            if (clearhasdestroyedblock)
            {
                m_Tiles[map, x, y].hasdestroyedblock = false;
            }
        }

        /// <summary>
        /// Checks map, x and y against the active dimensions without asserting. SetupFromPacket
        /// uses it on elevator coordinates from the message. With MAP_WIDTH 15, tx 14 passes and tx
        /// 15 fails.
        /// </summary>
        public bool IsValidTile(int map, int tx, int ty)
        {
            if (map < 0 || map >= WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS)
            {
                return false;
            }
            if (tx < 0 || tx >= WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH)
            {
                return false;
            }
            if (ty < 0 || ty >= WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Packs the whole board into a single MessageGameInfo for one client. Dimensions,
        /// coordinates and counts are cast to byte, so any value above 255 wraps.
        /// </summary>
        public void SendBoardLayout(int client)
        {
            int map, x, y;

            MessageGameInfo mess = new MessageGameInfo();
            // SetupFromPacket restores the six layout globals below from the matching fields of
            // this message.
            mess.gametype = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameType;
            mess.nummaps = (byte)WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS;
            mess.mapwidth = (byte)WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH;
            mess.mapheight = (byte)WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT;
            mess.level2z = WelmeLiaGame.LEVEL2_Z;
            mess.playareax = WelmeLiaGame.PLAYAREA_X;
            mess.playareay = WelmeLiaGame.PLAYAREA_Y;
            mess.boardoffsetx = WelmeLiaGame.BOARD_OFFSET_X;
            mess.boardoffsety = WelmeLiaGame.BOARD_OFFSET_Y;
            mess.map0offsety = WelmeLiaGame.MAP0_OFFSET_Y;
            mess.blocks = new byte[WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS, WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH, WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT];
            mess.bits = new byte[WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS, WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH, WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT];
            for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // The low four bits hold the type. A gas cloud replaces that type even
                        // when a block or power-up shares the tile, but the block or power-up
                        // value is still added to the high bits below.
                        mess.blocks[map, x, y] = (byte)m_Tiles[map, x, y].type;

                        if (m_Tiles[map, x, y].GasCloudObjectIndex != -1)
                        {
                            mess.blocks[map, x, y] = (byte)ObjectType.GasCloud;
                        }

                        if (m_Tiles[map, x, y].type == ObjectType.BreakableBlock)
                        {
                            BreakableBlockObject bb = (BreakableBlockObject)GetTileObject(map, x, y);
                            // The extra value v is stored as v << 4, so only 0 to 15 survive the
                            // byte cast. A tile of type value 2 with power-up value 3 is sent as
                            // 0x32.
                            mess.blocks[map, x, y] |= (byte)((int)bb.QueryPowerUp() << 4);
                        }
                        else if (m_Tiles[map, x, y].type == ObjectType.PowerUp)
                        {
                            PowerUpObject po = (PowerUpObject)GetTileObject(map, x, y);
                            mess.blocks[map, x, y] |= (byte)((int)po.QueryPowerType() << 4);
                        }
                        else if (m_Tiles[map, x, y].type == ObjectType.Block)
                        {
                            BlockObject bo = (BlockObject)GetTileObject(map, x, y);
                            mess.blocks[map, x, y] |= (byte)(bo.QueryDamageBits() << 4);
                        }

                        // The seven flag bits mirror the decoding in SetupFromPacket, and bit 7 is
                        // always 0. A walkable tile with fluid and a mine gives 1 | 2 | 4 = 7.
                        mess.bits[map, x, y] = (byte)(
                                (m_Tiles[map, x, y].walkable ? 1 : 0) |
                                ((m_Tiles[map, x, y].hasfluid ? 1 : 0) << 1) |
                                ((m_Tiles[map, x, y].hasmine ? 1 : 0) << 2) |
                                ((m_Tiles[map, x, y].markedasmine ? 1 : 0) << 3) |
                                ((m_Tiles[map, x, y].hasbeenwalkedon ? 1 : 0) << 4) |
                                ((m_Tiles[map, x, y].hashole ? 1 : 0) << 5) |
                                ((m_Tiles[map, x, y].hasdestroyedblock ? 1 : 0) << 6) |
                                0);
                    }
                }
            }
            // Round state and mode switches travel in the same message as the layout.
            mess.currenttime = WelmeLiaGame.m_ActiveGameInfo.m_TimeSinceRoundStarted;
            mess.roundstarted = WelmeLiaGame.m_ActiveGameInfo.m_RoundStarted;
            mess.teamgame = WelmeLiaGame.m_ActiveGameInfo.m_TeamGame;
            mess.timelimit = WelmeLiaGame.m_ActiveGameInfo.m_TimeLimit;
            mess.ghostmode = WelmeLiaGame.m_ActiveGameInfo.m_GhostModeOn;
            mess.fluidmode = WelmeLiaGame.m_ActiveGameInfo.m_FluidModeOn;
            mess.droppowerupsmode = WelmeLiaGame.m_ActiveGameInfo.m_DropPowerupsOn;

            // The arrays are sized for two entries per pair. A single elevator writes only one, so
            // trailing entries stay 0 and k tells the receiver how many are real. A pair followed
            // by a single gives indexes [0, 0, 1], with nume 4 and k 3.
            int nume = (byte)(WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs * 2);
            mess.elevatormap = new byte[nume];
            mess.elevatortx = new byte[nume];
            mess.elevatorty = new byte[nume];
            mess.elevatorindex = new byte[nume];
            byte k = 0;
            for (int i = 0; i < WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; i++)
            {
                mess.elevatormap[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[0].QueryMap();
                mess.elevatortx[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[0].QueryTileX();
                mess.elevatorty[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[0].QueryTileY();
                mess.elevatorindex[k] = (byte)i;
                k++;
                if (WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].isapair)
                {
                    mess.elevatormap[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[1].QueryMap();
                    mess.elevatortx[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[1].QueryTileX();
                    mess.elevatorty[k] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[1].QueryTileY();
                    mess.elevatorindex[k] = (byte)i;
                    k++;
                }
            }
            mess.numelevators = k;

            // All MAX_PLAYERS spawn slots are sent, whether or not they were ever set.
            mess.spawnmap = new byte[WelmeLiaGame.MAX_PLAYERS];
            mess.spawntx = new byte[WelmeLiaGame.MAX_PLAYERS];
            mess.spawnty = new byte[WelmeLiaGame.MAX_PLAYERS];
            for (int i = 0; i < WelmeLiaGame.MAX_PLAYERS; i++)
            {
                mess.spawnmap[i] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[i].map;
                mess.spawntx[i] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[i].tx;
                mess.spawnty[i] = (byte)WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.m_SpawnPoints[i].ty;
            }

            mess.Send(client);
            mess.SAFE_REDUCEREFANDDELETE(mess);
        }

        /// <summary>
        /// True when the tile's recorded type equals type and, if squaremustcontainfluid is set,
        /// the tile also holds fluid. There is no bounds check, so every caller tests neighbour
        /// coordinates first.
        /// </summary>
        public bool ContainsType(
            int map,
            int x,
            int y,
            ObjectType type,
            bool squaremustcontainfluid)
        {
            if (m_Tiles[map, x, y].type == type)
            {
                if (squaremustcontainfluid == false ||
                    m_Tiles[map, x, y].hasfluid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the four edge neighbours and then, if asked, the four diagonals, returning at the
        /// first match. Off-board neighbours are skipped, so a corner tile checks two tiles without
        /// diagonals and three with them.
        /// </summary>
        public bool IsAdjacentToType(
            int map,
            int x,
            int y,
            ObjectType type,
            bool includediagonals,
            bool squaremustcontainfluid)
        {
            if (x - 1 >= 0)
            {
                if (ContainsType(map, x - 1, y, type, squaremustcontainfluid))
                {
                    return true;
                }
            }

            if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH)
            {
                if (ContainsType(map, x + 1, y, type, squaremustcontainfluid))
                {
                    return true;
                }
            }

            if (y - 1 >= 0)
            {
                if (ContainsType(map, x, y - 1, type, squaremustcontainfluid))
                {
                    return true;
                }
            }

            if (y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
            {
                if (ContainsType(map, x, y + 1, type, squaremustcontainfluid))
                {
                    return true;
                }
            }

            if (includediagonals)
            {
                if (x - 1 >= 0 && y - 1 >= 0)
                {
                    if (ContainsType(map, x - 1, y - 1, type, squaremustcontainfluid))
                    {
                        return true;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y - 1 >= 0)
                {
                    if (ContainsType(map, x + 1, y - 1, type, squaremustcontainfluid))
                    {
                        return true;
                    }
                }

                if (x - 1 >= 0 && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (ContainsType(map, x - 1, y + 1, type, squaremustcontainfluid))
                    {
                        return true;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (ContainsType(map, x + 1, y + 1, type, squaremustcontainfluid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same neighbourhood as IsAdjacentToType but counts every match, giving 0 to 4,
        /// or 0 to 8 with diagonals.
        /// </summary>
        public int CountAdjacentToType(
            int map,
            int x,
            int y,
            ObjectType type,
            bool includediagonals,
            bool squaremustcontainfluid)
        {
            int count = 0;

            if (x - 1 >= 0)
            {
                if (ContainsType(map, x - 1, y, type, squaremustcontainfluid))
                {
                    count++;
                }
            }

            if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH)
            {
                if (ContainsType(map, x + 1, y, type, squaremustcontainfluid))
                {
                    count++;
                }
            }

            if (y - 1 >= 0)
            {
                if (ContainsType(map, x, y - 1, type, squaremustcontainfluid))
                {
                    count++;
                }
            }

            if (y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
            {
                if (ContainsType(map, x, y + 1, type, squaremustcontainfluid))
                {
                    count++;
                }
            }

            if (includediagonals)
            {
                if (x - 1 >= 0 && y - 1 >= 0)
                {
                    if (ContainsType(map, x - 1, y - 1, type, squaremustcontainfluid))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y - 1 >= 0)
                {
                    if (ContainsType(map, x + 1, y - 1, type, squaremustcontainfluid))
                    {
                        count++;
                    }
                }

                if (x - 1 >= 0 && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (ContainsType(map, x - 1, y + 1, type, squaremustcontainfluid))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (ContainsType(map, x + 1, y + 1, type, squaremustcontainfluid))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The tile itself is not counted, so a mined tile can still return 0.
        /// DrawSortedWithObjects checks the tile first and shows 9 for a mined one.
        /// </summary>
        public int CountAdjacentToMine(
            int map,
            int x,
            int y,
            bool includediagonals)
        {
            int count = 0;

            if (x - 1 >= 0)
            {
                if (IsTileMined(map, x - 1, y))
                {
                    count++;
                }
            }

            if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH)
            {
                if (IsTileMined(map, x + 1, y))
                {
                    count++;
                }
            }

            if (y - 1 >= 0)
            {
                if (IsTileMined(map, x, y - 1))
                {
                    count++;
                }
            }

            if (y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
            {
                if (IsTileMined(map, x, y + 1))
                {
                    count++;
                }
            }

            if (includediagonals)
            {
                if (x - 1 >= 0 && y - 1 >= 0)
                {
                    if (IsTileMined(map, x - 1, y - 1))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y - 1 >= 0)
                {
                    if (IsTileMined(map, x + 1, y - 1))
                    {
                        count++;
                    }
                }

                if (x - 1 >= 0 && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (IsTileMined(map, x - 1, y + 1))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (IsTileMined(map, x + 1, y + 1))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts neighbours the player has marked, whether or not they hold mines.
        /// DrawSortedWithObjects compares this with the real count to choose an icon column.
        /// </summary>
        public int CountAdjacentToMarkedAsMine(
            int map,
            int x,
            int y,
            bool includediagonals)
        {
            int count = 0;

            if (x - 1 >= 0)
            {
                if (IsTileMarkedAsMine(map, x - 1, y))
                {
                    count++;
                }
            }

            if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH)
            {
                if (IsTileMarkedAsMine(map, x + 1, y))
                {
                    count++;
                }
            }

            if (y - 1 >= 0)
            {
                if (IsTileMarkedAsMine(map, x, y - 1))
                {
                    count++;
                }
            }

            if (y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
            {
                if (IsTileMarkedAsMine(map, x, y + 1))
                {
                    count++;
                }
            }

            if (includediagonals)
            {
                if (x - 1 >= 0 && y - 1 >= 0)
                {
                    if (IsTileMarkedAsMine(map, x - 1, y - 1))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y - 1 >= 0)
                {
                    if (IsTileMarkedAsMine(map, x + 1, y - 1))
                    {
                        count++;
                    }
                }

                if (x - 1 >= 0 && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (IsTileMarkedAsMine(map, x - 1, y + 1))
                    {
                        count++;
                    }
                }

                if (x + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH && y + 1 < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT)
                {
                    if (IsTileMarkedAsMine(map, x + 1, y + 1))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Advances every tile's timers by TimePassed seconds in one sweep over all maps.
        /// </summary>
        public void Tick(float TimePassed)
        {
            for (int map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (int x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // With 0.5 s left and ticks of 0.3 s, the timer goes to 0.2 and then to
                        // -0.1. That value is clamped to 0, and both the mine and its mark are
                        // removed.
                        if (m_Tiles[map, x, y].TimeLeftBeforeMineVanishes > 0)
                        {
                            m_Tiles[map, x, y].TimeLeftBeforeMineVanishes -= TimePassed;
                            if (m_Tiles[map, x, y].TimeLeftBeforeMineVanishes <= 0.0f)
                            {
                                m_Tiles[map, x, y].TimeLeftBeforeMineVanishes = 0;
                                m_Tiles[map, x, y].hasmine = false;
                                m_Tiles[map, x, y].markedasmine = false;
                            }
                        }

                        // Fluid is either heating (heat-up timer above 0, burn timer at 0) or
                        // burning (burn timer above 0). The branches below test burning first,
                        // then heating, after the bomb check.
                        if (m_Tiles[map, x, y].hasfluid)
                        {
                            // A bomb or fake bomb on the tile removes the fluid at once, before
                            // either timer is looked at.
                            if (m_Tiles[map, x, y].type == ObjectType.Bomb ||
                                m_Tiles[map, x, y].type == ObjectType.FakeBomb)
                            {
                                m_Tiles[map, x, y].hasfluid = false;
                            }
                            else if (m_Tiles[map, x, y].TimeLeftForFluidFireToBurn > 0.0f)
                            {
                                m_Tiles[map, x, y].TimeLeftForFluidFireToBurn -= TimePassed;
                                if (m_Tiles[map, x, y].TimeLeftForFluidFireToBurn <= 0.0f)
                                {
                                    m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = 0;
                                    m_Tiles[map, x, y].hasfluid = false;
                                }
                            }
                            else if (m_Tiles[map, x, y].TimeBeforeFluidIgnites > 0.0f)
                            {
                                // If a flame already stands on this tile, the fluid lights at
                                // once. The flame gets the fluid burn time and animation 3, and
                                // the tile switches from heating to burning.
                                if (m_Tiles[map, x, y].type == ObjectType.Flame)
                                {
                                    FlameObject fo = (FlameObject)WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.Flame, m_Tiles[map, x, y].ObjectManagerIndex);
                                    fo.SetBurnTime(FLUID_BURN_TIME);
                                    fo.SetCurrentAnim(3);
                                    m_Tiles[map, x, y].TimeBeforeFluidIgnites = 0.0f;
                                    m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = FLUID_BURN_TIME;
                                }
                                else if (IsAdjacentToType(map, x, y, ObjectType.Flame, false, true))
                                {
                                    // Only the four edge neighbours count, and each must be a
                                    // flame tile that also holds fluid, so only burning fluid
                                    // spreads fire. The heat-up timer runs down only while such a
                                    // neighbour exists. With ticks of 0.05 s, a 0.1 s timer lights
                                    // on the second tick.
                                    m_Tiles[map, x, y].TimeBeforeFluidIgnites -= TimePassed;
                                    if (m_Tiles[map, x, y].TimeBeforeFluidIgnites <= 0.0f)
                                    {
                                        FlameObject fo = (FlameObject)WelmeLiaGame.m_ActiveGameInfo.m_ObjectManager.AddFlame(
                                            x * WelmeLiaGame.TILE_WIDTH,
                                            y * WelmeLiaGame.TILE_HEIGHT,
                                            map * WelmeLiaGame.LEVEL2_Z);
                                        // When no flame can be created, the fluid is dropped
                                        // outright rather than retried on a later tick.
                                        if (fo == null)
                                        {
                                            // couldn't create a flame here for some reason
                                            m_Tiles[map, x, y].hasfluid = false;
                                        }
                                        else
                                        {
                                            // The new flame gets life 0 and the fluid burn time.
                                            // The tile's own burn timer then decides when the
                                            // fluid is removed.
                                            fo.SetLife(0);
                                            fo.SetBurnTime(FLUID_BURN_TIME);
                                            fo.SetCurrentAnim(3);
                                            m_Tiles[map, x, y].TimeBeforeFluidIgnites = 0.0f;
                                            m_Tiles[map, x, y].TimeLeftForFluidFireToBurn = FLUID_BURN_TIME;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached only when a fluid tile has neither timer positive.
                                // SetTileFluid and SetupFromPacket always start fluid with the
                                // heat-up delay so that this state does not arise.
                                MyAssert.assert(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each overlay's screen position is the tile's pixel position minus map * LEVEL2_Z,
        /// shifted by the board offsets, scaled by SCALE * DSSCALE, then shifted by the play-area
        /// offset. The sprite itself is drawn at scale SCALE or 1.
        /// </summary>
        public void Draw()
        {
            int map, x, y;
            for (map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
            {
                for (x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        // Fluid is drawn only while unlit; once its burn timer is running, this
                        // method no longer draws it.
                        if (m_Tiles[map, x, y].hasfluid &&
                            m_Tiles[map, x, y].TimeLeftForFluidFireToBurn == 0)
                        {
                            int screenx = x * WelmeLiaGame.TILE_WIDTH;
                            int screeny = y * WelmeLiaGame.TILE_HEIGHT;
                            screenx -= 8;
                            screeny -= 16;
                            // Each map level is drawn LEVEL2_Z pixels higher than the one below,
                            // measured before scaling.
                            screeny -= map * WelmeLiaGame.LEVEL2_Z;
                            float s = WelmeLiaGame.SCALE;
                            float scale = WelmeLiaGame.SCALE * WelmeLiaGame.DSSCALE;
                            Vector2 one = new Vector2(screenx, screeny);
                            one.X += WelmeLiaGame.BOARD_OFFSET_X;
                            one.Y += WelmeLiaGame.BOARD_OFFSET_Y + WelmeLiaGame.MAP0_OFFSET_Y;
                            one *= scale;
                            one.X += WelmeLiaGame.PLAYAREA_X;
                            one.Y += WelmeLiaGame.PLAYAREA_Y;

                            Rectangle r;
                            // Uses the top-left 32 x 32 cell of the fluid texture, drawn at depth
                            // 1.0 with a zero origin.
                            r = new Rectangle(0, 0, 32, 32);

                            Texture2D tex;
                            tex = Program.game.m_FluidTexture;

                            Vector2 orig;
                            orig = new Vector2(0, 0);
                            float dep;
                            dep = 1.0f;

                            SpriteEffects flip;
                            flip = SpriteEffects.None;

                            Program.game.screenManager.SpriteBatch.Draw(
                                tex,
                                one.ToInt(),
                                r,
                                Color.White,
                                0.0f,
                                orig,
                                s,
                                flip,
                                dep);
                        }
                        // Marked tiles get an icon whatever their mine state, on every game type.
                        if (m_Tiles[map, x, y].markedasmine)
                        {
                            int screenx = x * WelmeLiaGame.TILE_WIDTH;
                            int screeny = y * WelmeLiaGame.TILE_HEIGHT;
                            screenx += 7;
                            screeny += 1;
                            screeny -= map * WelmeLiaGame.LEVEL2_Z;
                            float scale = WelmeLiaGame.SCALE * WelmeLiaGame.DSSCALE;
                            Vector2 one = new Vector2(screenx, screeny);
                            one.X += WelmeLiaGame.BOARD_OFFSET_X;
                            one.Y += WelmeLiaGame.BOARD_OFFSET_Y + WelmeLiaGame.MAP0_OFFSET_Y;
                            one *= scale;
                            one.X += WelmeLiaGame.PLAYAREA_X;
                            one.Y += WelmeLiaGame.PLAYAREA_Y;

                            Rectangle r;
                            // The source starts at y 320, the eleventh 32-pixel row of the icon
                            // sheet. The origin (31, 32) anchors the icon by its bottom-right
                            // corner.
                            r = new Rectangle(0, 320, 32, 32);

                            Texture2D tex;
                            tex = Program.game.m_MinefieldIconsTexture;

                            Vector2 orig;
                            orig = new Vector2(31, 32);
                            float dep;
                            // Depth falls as the row moves down the board. When y * TILE_HEIGHT is
                            // 100, depth is 1 - 102 / 350, about 0.709.
                            dep = 1.0f - ((y * WelmeLiaGame.TILE_HEIGHT + 2) / 350.0f);
                            SpriteEffects flip;
                            flip = SpriteEffects.None;
                            float s;
                            s = 1.0f;

                            Program.game.screenManager.SpriteBatch.Draw(
                                tex,
                                one.ToInt(),
                                r,
                                Color.White,
                                0.0f,
                                orig,
                                s,
                                flip,
                                dep);
                        }
                        // Debug numbers are drawn only when the game type equals the enum's
                        // default value, the member with value 0.
                        if (WelmeLiaGame.m_ActiveGameInfo.m_GameType == default(GameType))
                        {
                            int screenx = x * WelmeLiaGame.TILE_WIDTH;
                            int screeny = y * WelmeLiaGame.TILE_HEIGHT;
                            screenx += 0;
                            screeny += 1;
                            screeny -= map * WelmeLiaGame.LEVEL2_Z;
                            float scale = WelmeLiaGame.SCALE * WelmeLiaGame.DSSCALE;
                            Vector2 one = new Vector2(screenx, screeny);
                            one.X += WelmeLiaGame.BOARD_OFFSET_X;
                            one.Y += WelmeLiaGame.BOARD_OFFSET_Y + WelmeLiaGame.MAP0_OFFSET_Y;
                            one *= scale;
                            one.X += WelmeLiaGame.PLAYAREA_X;
                            one.Y += WelmeLiaGame.PLAYAREA_Y;
                            one.X += 16; // don't show hider locations

                            int debugnumber = m_Tiles[map, x, y].debugnumber;
                            // Both -1, the value after Clear, and 99999 mean nothing is drawn. Any
                            // other value selects row debugnumber of the icon sheet, 32 pixels per
                            // row, so 3 uses y 96.
                            if (debugnumber >= 0 && debugnumber != 99999)
                            {
                                Rectangle r;
                                r = new Rectangle(0, debugnumber * 32, 32, 32);

                                Texture2D tex;
                                tex = Program.game.m_MinefieldIconsTexture;

                                Vector2 orig;
                                orig = new Vector2(31, 32);
                                float dep;
                                dep = 1.0f - ((y * WelmeLiaGame.TILE_HEIGHT + 2) / 350.0f);
                                SpriteEffects flip;
                                flip = SpriteEffects.None;
                                float s;
                                s = 1.0f;

                                Program.game.screenManager.SpriteBatch.Draw(
                                    tex,
                                    one.ToInt(),
                                    r,
                                    Color.White,
                                    0.0f,
                                    orig,
                                    s,
                                    flip,
                                    dep);
                            }
                        }

                        // Called with false, so every map draws a hole at each x and y where an
                        // elevator stands on any map.
                        bool drawhole = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(map, x, y, false);
                        if (m_Tiles[map, x, y].hashole ||
                            drawhole)
                        {
                            int screenx = x * WelmeLiaGame.TILE_WIDTH;
                            int screeny = y * WelmeLiaGame.TILE_HEIGHT;
                            screenx -= 8;
                            screeny -= 16;
                            // Elevator holes are raised by exactly one LEVEL2_Z on every map, the
                            // position map 1 would get. Other holes use their own map's height.
                            if (drawhole)
                            {
                                screeny -= WelmeLiaGame.LEVEL2_Z;
                            }
                            else
                            {
                                screeny -= map * WelmeLiaGame.LEVEL2_Z;
                            }
                            float s = WelmeLiaGame.SCALE;
                            float scale = WelmeLiaGame.SCALE * WelmeLiaGame.DSSCALE;
                            Vector2 one = new Vector2(screenx, screeny);
                            one.X += WelmeLiaGame.BOARD_OFFSET_X;
                            one.Y += WelmeLiaGame.BOARD_OFFSET_Y + WelmeLiaGame.MAP0_OFFSET_Y;
                            one *= scale;
                            one.X += WelmeLiaGame.PLAYAREA_X;
                            one.Y += WelmeLiaGame.PLAYAREA_Y;

                            Rectangle r;
                            r = new Rectangle(0, 0, 32, 32);

                            Texture2D tex;
                            tex = Program.game.m_Texture_Hole;

                            Vector2 orig;
                            orig = new Vector2(0, 0);
                            float dep;
                            dep = 1.0f;
                            SpriteEffects flip;
                            flip = SpriteEffects.None;

                            Program.game.screenManager.SpriteBatch.Draw(
                                tex, 
                                one.ToInt(), 
                                r,
                                Color.White, 
                                0.0f, 
                                orig, 
                                s, 
                                flip, 
                                dep);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Minefield only. For each walked-on tile, draws a number icon at depth 1.0, chosen by the
        /// count of adjacent mines, or 9 if the tile itself is mined.
        /// </summary>
        public void DrawSortedWithObjects()
        {
            if (WelmeLiaGame.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                for (int map = 0; map < WelmeLiaGame.m_ActiveGameInfo.NUM_MAPS; map++)
                {
                    for (int x = 0; x < WelmeLiaGame.m_ActiveGameInfo.MAP_WIDTH; x++)
                    {
                        for (int y = 0; y < WelmeLiaGame.m_ActiveGameInfo.MAP_HEIGHT; y++)
                        {
                            if (IsTileWalkedOn(map, x, y))
                            {
                                int screenx = x * WelmeLiaGame.TILE_WIDTH;
                                int screeny = y * WelmeLiaGame.TILE_HEIGHT;
                                screenx += 7;
                                screeny += 1;
                                screeny -= map * WelmeLiaGame.LEVEL2_Z;
                                float scale = WelmeLiaGame.SCALE * WelmeLiaGame.DSSCALE;
                                Vector2 one = new Vector2(screenx, screeny);
                                one.X += WelmeLiaGame.BOARD_OFFSET_X;
                                one.Y += WelmeLiaGame.BOARD_OFFSET_Y + WelmeLiaGame.MAP0_OFFSET_Y;
                                one *= scale;
                                one.X += WelmeLiaGame.PLAYAREA_X;
                                one.Y += WelmeLiaGame.PLAYAREA_Y;

                                int number = -1;
                                if (WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.IsTileMined(map, x, y))
                                {
                                    number = 9;
                                }
                                else
                                {
                                    // number is always between 0 and 9 here, so the test below
                                    // always passes.
                                    number = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.CountAdjacentToMine(map, x, y, true);
                                }
                                if (number >= 0)
                                {
                                    Rectangle r;
                                    // The row is number * 32. A tile with two adjacent mines uses
                                    // y 64, and once both are marked the column below shifts to x
                                    // 32, giving the cell at (32, 64).
                                    r = new Rectangle(0, number * 32, 32, 32);

                                    Texture2D tex;
                                    tex = Program.game.m_MinefieldIconsTexture;

                                    Vector2 orig;
                                    orig = new Vector2(31, 32);
                                    SpriteEffects flip;
                                    flip = SpriteEffects.None;
                                    float s;
                                    s = 1.0f;
                                    float dep;
                                    dep = 1.0f;
                                    Color c = Color.White;

                                    // show the adjacent-to-mine number after the spot has been walked on
                                    int cm = WelmeLiaGame.m_ActiveGameInfo.m_GameBoard.CountAdjacentToMarkedAsMine(map, x, y, true);
                                    // A mined tile (9) never switches columns, because at most
                                    // eight neighbours can be marked. A zero tile stays in column
                                    // 0 because of the number != 0 test.
                                    if (cm == number && number != 0)
                                    {
                                        // all adjacent mines are marked: use the alternate icon column
                                        r.X = 32;
                                    }

                                    Program.game.screenManager.SpriteBatch.Draw(
                                        tex,
                                        one.ToInt(),
                                        r,
                                        c,
                                        0.0f,
                                        orig,
                                        s,
                                        flip,
                                        dep);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One entry of m_ElevatorPairs: either two linked elevators or a single elevator, together
        /// with the two map numbers the entry spans.
        /// </summary>
        public struct ElevatorPair
        {
            /// <summary>
            /// One element for a single, two for a pair. elevators[0] is on the first map passed to
            /// AddElevatorPair.
            /// </summary>
            public ElevatorObject[] elevators;
            /// <summary>
            /// When false only elevators[0] exists, and every loop checks this flag before touching
            /// elevators[1].
            /// </summary>
            public bool isapair;
            /// <summary>
            /// Always two entries with the higher map first. For a single elevator, the second
            /// entry is the partner map chosen by the caller.
            /// </summary>
            public int[] mapnumbers;
        }
    }
}
