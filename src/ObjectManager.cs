/*
 * Keeps fixed pools of game objects (players, blocks, breakable blocks, bombs, flames, power-ups,
 * gas clouds and elevators), hands out free slots when objects are added, and drives their
 * per-frame tick and sprite updates. Every Add method except AddPlayer and AddElevator also writes
 * the new slot's index into the shared game board in global.m_ActiveGameInfo: gas clouds go into
 * its gas layer, the rest into its tile layer. Removing an object only clears its in-use flag, or
 * nulls a player slot, and never touches the board. Objects marked for deletion are skipped by
 * TickAllObjects and UpdateObjectSprites until DeleteDeadObjects frees their slots. The final
 * queries read the global player list rather than this manager's own player array.
 */
namespace CymeVan
{
    // ==================================================================
    // ==================================================================
    public class ObjectManager
    {
        // ==================================================================
        // ==================================================================
        protected BaseObject[] m_Players;
        /// <summary>
        /// Each pool array is paired with the same-named _InUse flag array below, and the two are
        /// indexed together. The index of a slot is what the board stores for a tile, so an object
        /// keeps its index for as long as it is live. Players are the exception: a player slot is
        /// live when it is non-null and has no flag array.
        /// </summary>
        protected BaseObject[] m_Blocks;
        protected BaseObject[] m_BreakableBlocks;
        protected BaseObject[] m_Bombs;
        protected BaseObject[] m_Flames;
        protected BaseObject[] m_PowerUps;
        protected BaseObject[] m_GasClouds;
        protected BaseObject[] m_Elevators;

        /// <summary>
        /// A flag of true means the matching pool entry is live. Clearing it frees the slot for the
        /// next Add call, but the object instance itself stays allocated and is reused after a
        /// Reset.
        /// </summary>
        protected bool[] m_Blocks_InUse;
        protected bool[] m_BreakableBlocks_InUse;
        protected bool[] m_Bombs_InUse;
        protected bool[] m_Flames_InUse;
        protected bool[] m_PowerUps_InUse;
        protected bool[] m_GasClouds_InUse;
        protected bool[] m_Elevators_InUse;

        /// <summary>
        /// Because the argument is passed by ref, this clears the array element itself, not a local
        /// copy. The object becomes collectable once nothing else references it.
        /// </summary>
        protected static void SAFE_DELETE(ref BaseObject x)
        {
            x = null;
        }

        // ==================================================================
        // ==================================================================
        protected int MAX_OBJECTS_CREATABLE = 2000;
        /// <summary>
        /// Field initializers run before the constructor body, so both capacities are set by the
        /// time the constructor sizes its arrays. MAX_OBJECTS_CREATABLE is the size of every
        /// non-player, non-elevator pool.
        /// </summary>
        protected int MAX_ELEVATORS_CREATABLE = (int)global.MAX_ELEVATORS;

        // ==================================================================
        // ==================================================================
        public ObjectManager()
        {
            // Player slots start empty and are filled on demand by AddPlayer. Every other pool is
            // filled with fresh instances up front, so the Add methods below never allocate and
            // only Reset a reused instance.
            m_Players = new BaseObject[global.MAX_PLAYERS];
            m_Blocks = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_BreakableBlocks = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_Bombs = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_Flames = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_PowerUps = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_GasClouds = new BaseObject[MAX_OBJECTS_CREATABLE];
            m_Elevators = new BaseObject[MAX_ELEVATORS_CREATABLE];

            m_Blocks_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_BreakableBlocks_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_Bombs_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_Flames_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_PowerUps_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_GasClouds_InUse = new bool[MAX_OBJECTS_CREATABLE];
            m_Elevators_InUse = new bool[MAX_ELEVATORS_CREATABLE];

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                m_Players[i] = null;
            }

            // Each pool gets its own concrete subtype. The casts in AddBreakableBlock, AddBomb,
            // AddPowerUp, AddGasCloud and AddElevator depend on these types matching their pools.
            for (int i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                m_Blocks[i] = new BlockObject();
                m_BreakableBlocks[i] = new BreakableBlockObject();
                m_Bombs[i] = new BombObject();
                m_Flames[i] = new FlameObject();
                m_PowerUps[i] = new PowerUpObject();
                m_GasClouds[i] = new GasCloudObject();

                m_Blocks_InUse[i] = false;
                m_BreakableBlocks_InUse[i] = false;
                m_Bombs_InUse[i] = false;
                m_Flames_InUse[i] = false;
                m_PowerUps_InUse[i] = false;
                m_GasClouds_InUse[i] = false;
            }

            for (int i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                m_Elevators[i] = new ElevatorObject();
                m_Elevators_InUse[i] = false;
            }
        }

        // ==================================================================
        // ==================================================================
        public void TestIfWeHaveTooManySquaresInWorld(int maps, int width, int height)
        {
            // A sanity check that the world's tile count fits a pool. With 2 maps of 20 by 15
            // tiles, 2*20*15 = 600 < 2000 passes. The comparison is strict, so exactly 2000 tiles
            // fails even though 2000 slots exist.
            MyAssert.assert(maps * width * height < MAX_OBJECTS_CREATABLE);
        }

        // ==================================================================
        // ==================================================================
        public void WipeOutAllObjects(bool leaveplayers)
        {
            int i;

            // With leaveplayers true, player objects survive and keep their slots, and only the
            // pooled kinds are freed.
            if (leaveplayers == false)
            {
                for (i = 0; i < global.MAX_PLAYERS; i++)
                {
                    SAFE_DELETE(ref m_Players[i]);
                }
            }
            // Only the flags are cleared here. Board tiles that still hold old indices are left as
            // they are.
            for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                m_Blocks_InUse[i] = false;
                m_BreakableBlocks_InUse[i] = false;
                m_Bombs_InUse[i] = false;
                m_Flames_InUse[i] = false;
                m_PowerUps_InUse[i] = false;
                m_GasClouds_InUse[i] = false;
            }
            for (i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                m_Elevators_InUse[i] = false;
            }
        }

        // ==================================================================
        // ==================================================================
        public void Cleanup()
        {
            int i;

            // Unlike WipeOutAllObjects, this also clears the game-started and replay flags and
            // drops players unconditionally.
            global.m_ActiveGameInfo.m_GameStarted = false;
            global.m_ActiveGameInfo.m_InReplayMode = false;

            for (i = 0; i < global.MAX_PLAYERS; i++)
            {
                SAFE_DELETE(ref m_Players[i]);
            }

            for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                m_Blocks_InUse[i] = false;
                m_BreakableBlocks_InUse[i] = false;
                m_Bombs_InUse[i] = false;
                m_Flames_InUse[i] = false;
                m_PowerUps_InUse[i] = false;
                m_GasClouds_InUse[i] = false;
            }
            for (i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                m_Elevators_InUse[i] = false;
            }
        }

        // ==================================================================
        // ==================================================================
        public void TestTiles()
        {
            // A consistency check between board and pools. It walks every tile of every map and
            // asserts that each non-empty tile names a live slot of the matching kind. Running it
            // after adds and removes catches board entries that point at freed slots.
            for (int m = 0; m < global.m_ActiveGameInfo.NUM_MAPS; m++)
            {
                for (int xx = 0; xx < global.m_ActiveGameInfo.MAP_WIDTH; xx++)
                {
                    for (int yy = 0; yy < global.m_ActiveGameInfo.MAP_HEIGHT; yy++)
                    {
                        ObjectType myobjecttype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, xx, yy);
                        int myobjectindex = global.m_ActiveGameInfo.m_GameBoard.GetTileIndex(m, xx, yy);

                        if (myobjecttype != ObjectType.Nothing)
                        {
                            // Any typed tile must carry a real index. Without this check, a -1
                            // would be used as an array index in the branches below.
                            MyAssert.assert(myobjectindex != -1);
                        }

                        // A FakeBomb tile has no branch in this chain, so it only gets the index
                        // check above.
                        if (myobjecttype == ObjectType.Player)
                        {
                            MyAssert.assert(m_Players[myobjectindex] != null);
                        }
                        else if (myobjecttype == ObjectType.Block)
                        {
                            MyAssert.assert(m_Blocks_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.BreakableBlock)
                        {
                            MyAssert.assert(m_BreakableBlocks_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.Bomb)
                        {
                            MyAssert.assert(m_Bombs_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.Flame)
                        {
                            MyAssert.assert(m_Flames_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.PowerUp)
                        {
                            MyAssert.assert(m_PowerUps_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.GasCloud)
                        {
                            MyAssert.assert(m_GasClouds_InUse[myobjectindex]);
                        }
                        else if (myobjecttype == ObjectType.Elevator)
                        {
                            MyAssert.assert(m_Elevators_InUse[myobjectindex]);
                        }
                    }
                }
            }
        }

        // ==================================================================
        // ==================================================================
        public void TickAllObjects(float TimePassed)
        {
            int i;
            int count = 0;

            // Update order per frame is elevators, then players, then the pooled kinds slot by
            // slot. Objects already marked for deletion are skipped, but they keep their slot
            // until DeleteDeadObjects runs.
            for (i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                if ((m_Elevators_InUse[i] == true) && (m_Elevators[i].QueryToBeDeleted() == false))
                {
                    m_Elevators[i].Tick(TimePassed);
                    count++;
                }
            }

            for (i = 0; i < global.MAX_PLAYERS; i++)
            {
                if ((m_Players[i] != null) && (m_Players[i].QueryToBeDeleted() == false))
                {
                    m_Players[i].Tick(TimePassed);
                    count++;
                }
            }

            // For each index, the kinds are ticked bomb, block, breakable block, flame, power-up,
            // gas cloud. A bomb in slot 5 therefore ticks after the flame in slot 4 but before the
            // flame in slot 5.
            for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                if ((m_Bombs_InUse[i] == true) && (m_Bombs[i].QueryToBeDeleted() == false))
                {
                    m_Bombs[i].Tick(TimePassed);
                    count++;
                }

                if ((m_Blocks_InUse[i] == true) && (m_Blocks[i].QueryToBeDeleted() == false))
                {
                    m_Blocks[i].Tick(TimePassed);
                    count++;
                }

                if ((m_BreakableBlocks_InUse[i] == true) && (m_BreakableBlocks[i].QueryToBeDeleted() == false))
                {
                    m_BreakableBlocks[i].Tick(TimePassed);
                    count++;
                }

                if ((m_Flames_InUse[i] == true) && (m_Flames[i].QueryToBeDeleted() == false))
                {
                    m_Flames[i].Tick(TimePassed);
                    count++;
                }

                if ((m_PowerUps_InUse[i] == true) && (m_PowerUps[i].QueryToBeDeleted() == false))
                {
                    m_PowerUps[i].Tick(TimePassed);
                    count++;
                }

                if ((m_GasClouds_InUse[i] == true) && (m_GasClouds[i].QueryToBeDeleted() == false))
                {
                    m_GasClouds[i].Tick(TimePassed);
                    count++;
                }
            }
        }

        // ==================================================================
        // ==================================================================
        public void UpdateObjectSprites(float TimePassed)
        {
            int i;
            int playercount = 0;
            int blockcount = 0;
            int breakableblockcount = 0;
            int bombcount = 0;
            int flamecount = 0;
            int powerupcount = 0;
            int gascloudcount = 0;
            int elevatorcount = 0;

            // Same liveness test as TickAllObjects, but in a different order: players, then the
            // pooled kinds slot by slot, then elevators last.
            for (i = 0; i < global.MAX_PLAYERS; i++)
            {
                if ((m_Players[i] != null) && (m_Players[i].QueryToBeDeleted() == false))
                {
                    m_Players[i].UpdateSprite(TimePassed);
                    playercount++;
                }
            }

            for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                if ((m_Blocks_InUse[i] == true) && (m_Blocks[i].QueryToBeDeleted() == false))
                {
                    m_Blocks[i].UpdateSprite(TimePassed);
                    blockcount++;
                }

                if ((m_BreakableBlocks_InUse[i] == true) && (m_BreakableBlocks[i].QueryToBeDeleted() == false))
                {
                    m_BreakableBlocks[i].UpdateSprite(TimePassed);
                    breakableblockcount++;
                }

                if ((m_Bombs_InUse[i] == true) && (m_Bombs[i].QueryToBeDeleted() == false))
                {
                    m_Bombs[i].UpdateSprite(TimePassed);
                    bombcount++;
                }

                if ((m_Flames_InUse[i] == true) && (m_Flames[i].QueryToBeDeleted() == false))
                {
                    m_Flames[i].UpdateSprite(TimePassed);
                    flamecount++;
                }

                if ((m_PowerUps_InUse[i] == true) && (m_PowerUps[i].QueryToBeDeleted() == false))
                {
                    m_PowerUps[i].UpdateSprite(TimePassed);
                    powerupcount++;
                }

                if ((m_GasClouds_InUse[i] == true) && (m_GasClouds[i].QueryToBeDeleted() == false))
                {
                    m_GasClouds[i].UpdateSprite(TimePassed);
                    gascloudcount++;
                }
            }

            for (i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                if ((m_Elevators_InUse[i] == true) && (m_Elevators[i].QueryToBeDeleted() == false))
                {
                    m_Elevators[i].UpdateSprite(TimePassed);
                    elevatorcount++;
                }
            }
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddPlayer(int num)
        {
            int i = num;

            // The caller picks the slot. Num must lie in 0 to MAX_PLAYERS-1 because it is used
            // directly as the array index and as the player number.
            MyAssert.assert(((num >= 0) && (num < global.MAX_PLAYERS)));

            // An existing player object is reused as it is. A new one is always an AIPlayerObject,
            // and the cast to PlayerObject below relies on that type.
            if (m_Players[i] == null)
            {
                m_Players[i] = new AIPlayerObject();

                MyAssert.assert(m_Players[i] != null);
            }

            // Reset runs on every call, including a reused object, so re-adding player 2 restarts
            // its state while keeping the same instance.
            m_Players[i].Reset();
            m_Players[i].SetTileInfo(CPlayerTI.TI, 0);
            ((PlayerObject)(m_Players[i])).SetPlayerNum(i);

            return m_Players[i];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddBlock(int x, int y, int z)
        {
            // Takes the lowest free block slot, so freed low indices are reused first.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_Blocks_InUse[index] == false)
                {
                    break;
                }
            }
            // All 2000 slots are in use, so the caller gets null and nothing is placed.
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            // QueryMap turns the z layer into a board map index. A -1 means the layer has no map,
            // and the block is rejected before any flag or tile changes.
            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }
            else
            {
                // Unlike bombs, flames and power-ups, blocks do not check whether the tile is
                // free; the board cell is written over with this block's index. The cell is x>>4,
                // y>>4, so pixel (37, 50) maps to cell (2, 3).
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.Block, index, m, x >> 4, y >> 4);
            }

            // Set us up the bomb
            m_Blocks_InUse[index] = true;
            m_Blocks[index].Reset();
            // The block keeps the raw position passed in, without the 16-unit snap applied to
            // bombs, flames, power-ups and gas clouds.
            m_Blocks[index].MoveAbs(x, y);
            m_Blocks[index].SetPosZ(z);

            // Set the tile
            int edgewidth = 64;
            // The block's image depends on its horizontal band. Worked values: x<64 gives
            // CBlockTI; 64–88 gives CBlock2TI (x=70); 89–138 gives CBlock3TI (x=100); 139–163
            // gives a flipped CBlock2TI (x=150); 164 and up gives a flipped CBlockTI (x=200). The
            // outer bands mirror each other.
            int stepwidth = 25;

            if(x < edgewidth)
            {
                m_Blocks[index].SetTileInfo(CBlockTI.TI, 0, 0);
            }
            else if(x < edgewidth + stepwidth)
            {
                m_Blocks[index].SetTileInfo(CBlock2TI.TI, 0, 0);
            }
            else if(x < edgewidth + stepwidth * 3)
            {
                m_Blocks[index].SetTileInfo(CBlock3TI.TI, 0, 0);
            }
            else if(x < edgewidth + stepwidth * 4)
            {
                // Only the two right-hand bands set a flip here; the left-hand branches make no
                // SetFlipHorizontal call.
                m_Blocks[index].SetFlipHorizontal(true);
                m_Blocks[index].SetTileInfo(CBlock2TI.TI, 0, 0);
            }
            else // right side
             {
                   m_Blocks[index].SetFlipHorizontal(true);
                   m_Blocks[index].SetTileInfo(CBlockTI.TI, 0, 0);
             }

            return m_Blocks[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddBreakableBlock(int x, int y, int z, PowerType powerup)
        {
            // Follows the same sequence as AddBlock: find a free slot, resolve the map, write the
            // board tile without an occupancy check, then mark the slot live. It also records
            // which power type the block carries.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_BreakableBlocks_InUse[index] == false)
                {
                    break;
                }
            }
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }
            else
            {
                // The board tile is written before the slot is marked in use. Both steps happen
                // only after the slot and map checks have passed, so a rejected call leaves no
                // trace.
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.BreakableBlock, index, m, x >> 4, y >> 4);
            }

            // Set us up the bomb
            m_BreakableBlocks_InUse[index] = true;
            m_BreakableBlocks[index].Reset();
            m_BreakableBlocks[index].MoveAbs(x, y);
            m_BreakableBlocks[index].SetPosZ(z);

            // Set the object logic
            (m_BreakableBlocks[index] as BreakableBlockObject).SetPowerUp(powerup);

            // Set the tile
            if (z == 0)
            {
                // Layer 0 uses CBreakableBlockTI and every other layer uses CBreakableBlock2TI;
                // for example, z=1 and z=2 share the second image.
                m_BreakableBlocks[index].SetTileInfo(CBreakableBlockTI.TI, 0);
            }
            else
            {
                m_BreakableBlocks[index].SetTileInfo(CBreakableBlock2TI.TI, 0);
            }

            return m_BreakableBlocks[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddBomb(int x, int y, int z)
        {
            // A plain bomb is AddBomb with fake set to false.
            return AddBomb(x,y,z, false);
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddBomb(int x, int y, int z, bool fake)
        {
            // Returns null when the pool is full, the layer has no map, or the target tile is
            // occupied. In each of those cases no sound plays and no time is added.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_Bombs_InUse[index] == false)
                {
                    break;
                }
            }
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }

            // If there's already anything on the ground there, then don't make the bomb.
            ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, x >> 4, y >> 4);
            // Any non-Nothing tile blocks the drop, including an existing bomb, so two bombs never
            // share a cell through this method.
            if (tiletype != ObjectType.Nothing)
            {
                return null;
            }

            // Set the board info
            if (fake)
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.FakeBomb, index, m, x >> 4, y >> 4);
            else
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.Bomb, index, m, x >> 4, y >> 4);

            // Shifting right then left by 4 clears the low four bits, snapping to the 16-unit
            // grid. For example, 37 gives 37>>4 = 2, then 2<<4 = 32. The board cell used above
            // comes from the same x>>4, so position and tile agree.
            int SnapX = x;
            SnapX = SnapX >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapX = SnapX << 4;		// to the left by 4 to put back in block units
            int SnapY = y;
            SnapY = SnapY >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapY = SnapY << 4;		// to the left by 4 to put back in block units

            // Set us up the bomb
            m_Bombs_InUse[index] = true;
            m_Bombs[index].Reset();
            m_Bombs[index].MoveAbs(SnapX, SnapY);
            m_Bombs[index].SetPosZ(z);
            // The bomb learns its own pool index through SetObjectManagerIndex. A fake bomb shares
            // this pool and differs only in its board type and its waiting-for-activation flag.
            m_Bombs[index].SetTileInfo(CBombTI.TI, 0, 1);

            // Set the object manager index
            (m_Bombs[index] as BombObject).SetObjectManagerIndex(index);

            // Is this a regular bomb or a fake bomb
            if (fake)
            {
                (m_Bombs[index] as BombObject).SetWaitingForActivation(true);
            }

            // The drop sound plays for fake and real bombs alike.
            SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.BombDrop);

            // In Minefield games each successful drop adds 60 to m_TimeSinceRoundStarted, so five
            // drops add 300.
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // Add some time
                global.m_ActiveGameInfo.m_TimeSinceRoundStarted += 60.0f;
            }


            return m_Bombs[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddFlame(int x, int y, int z)
        {
            // Follows the same pattern as AddBomb, minus the fake variant and the sound. A flame
            // is refused on any occupied tile.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_Flames_InUse[index] == false)
                {
                    break;
                }
            }
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }

            // If there's already anything on the ground there, then don't make the Flame.
            ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, x >> 4, y >> 4);
            // Because any non-Nothing type rejects the flame, a caller spreading flames gets null
            // wherever something already sits, and must handle that null.
            if (tiletype != ObjectType.Nothing)
            {
                return null;
            }
            else
            {
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.Flame, index, m, x >> 4, y >> 4);
            }

            // Snaps to the grid cell written above. For example, (95, 18) becomes (80, 16), the
            // top-left of cell (5, 1).
            int SnapX = x;
            SnapX = SnapX >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapX = SnapX << 4;		// to the left by 4 to put back in block units
            int SnapY = y;
            SnapY = SnapY >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapY = SnapY << 4;		// to the left by 4 to put back in block units

            // Set up the flame
            m_Flames_InUse[index] = true;
            m_Flames[index].Reset();
            m_Flames[index].MoveAbs(SnapX, SnapY);
            m_Flames[index].SetPosZ(z);
            m_Flames[index].SetTileInfo(CFlamesTI.TI, 0, 1);

            return m_Flames[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddPowerUp(int x, int y, int z, PowerType powertype)
        {
            // Like AddFlame, a power-up is placed only on an empty tile, and its power type is
            // stored on the object before the image is chosen.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_PowerUps_InUse[index] == false)
                {
                    break;
                }
            }
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }

            // If there's already anything on the ground there, then don't make the power up.
            ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, x >> 4, y >> 4);
            // Returning here leaves the slot free and the board untouched.
            if (tiletype != ObjectType.Nothing)
            {
                return null;
            }
            else
            {
                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.PowerUp, index, m, x >> 4, y >> 4);
            }

            int SnapX = x;
            SnapX = SnapX >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapX = SnapX << 4;		// to the left by 4 to put back in block units
            int SnapY = y;
            SnapY = SnapY >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapY = SnapY << 4;		// to the left by 4 to put back in block units

            // Set us up the bomb
            m_PowerUps_InUse[index] = true;
            m_PowerUps[index].Reset();
            m_PowerUps[index].MoveAbs(SnapX, SnapY);
            m_PowerUps[index].SetPosZ(z);
            (m_PowerUps[index] as PowerUpObject).SetPowerType(powertype);
            // Only Bomb, Gas and Beans are mapped to an image. Any other power type gets no
            // SetTileInfo call in this method.
            if (powertype == PowerType.Bomb)
            {
                m_PowerUps[index].SetTileInfo(CPowerUpBombTI.TI, 0, 1);
            }
            else if (powertype == PowerType.Gas)
            {
                m_PowerUps[index].SetTileInfo(CPowerUpGasTI.TI, 0, 1);
            }
            else if (powertype == PowerType.Beans)
            {
                m_PowerUps[index].SetTileInfo(CPowerUpBeansTI.TI, 0, 1);
            }

            return m_PowerUps[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddGasCloud(int x, int y, int z, int id)
        {
            // Gas uses the board's separate gas layer, so a cloud can share a cell with a bomb,
            // flame, power-up or player, but not with either kind of block.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_OBJECTS_CREATABLE; index++)
            {
                if (m_GasClouds_InUse[index] == false)
                {
                    break;
                }
            }
            if (index >= MAX_OBJECTS_CREATABLE)
            {
                return null;
            }

            // Make sure that the we add to only valid maps
            int m = global.QueryMap(z);
            if (m == -1)
            {
                return null;
            }

            // Make sure we don't add any gas clouds on block objects
            ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, x >> 4, y >> 4);
            // Only solid and breakable blocks stop gas. Every other tile type lets the cloud
            // through to the gas-layer check below.
            if (tiletype == ObjectType.BreakableBlock || tiletype == ObjectType.Block)
            {
                return null;
            }

            // See if the board is already filled w/ gas
            if (global.m_ActiveGameInfo.m_GameBoard.IsTileGasFilled(m, x >> 4, y >> 4) == true)
            {
                // At most one cloud per cell: a cell already holding gas rejects a second one.
                return null;
            }
            else
            {
                // Records this cloud's pool index in the gas layer, leaving the object tile layer
                // unchanged.
                global.m_ActiveGameInfo.m_GameBoard.SetTileGas(m, x >> 4, y >> 4, index);
            }

            int SnapX = x;
            SnapX = SnapX >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapX = SnapX << 4;		// to the left by 4 to put back in block units
            int SnapY = y;
            SnapY = SnapY >> 4;		// to the right by 4 to get rid of remainder and take to grid
            SnapY = SnapY << 4;		// to the left by 4 to put back in block units

            // Assign the next cloud id
            if (id == -1)
            {
                // An id of -1 takes the next value of the shared counter and advances it, so two
                // fresh clouds get consecutive ids such as 7 and 8. Any other value is used as
                // given, which lets several clouds carry the same id.
                id = global.m_ActiveGameInfo.m_NextGasCloudID;
                global.m_ActiveGameInfo.m_NextGasCloudID++;
            }

            // Init the new gas cloud
            m_GasClouds_InUse[index] = true;
            m_GasClouds[index].Reset();
            m_GasClouds[index].MoveAbs(SnapX, SnapY);
            m_GasClouds[index].SetPosZ(z);
            m_GasClouds[index].SetTileInfo(CGasCloudTI.TI, 0, 1);

            (m_GasClouds[index] as GasCloudObject).SetCloudID(id);

            return m_GasClouds[index];
        }

        // ==================================================================
        // ==================================================================
        public BaseObject AddElevator(int x, int y, int z, bool showhiders)
        {
            // Elevators skip the map lookup and the board entirely; they live only in their own
            // pool, at the raw position given.
            int index = 0;

            // Look for an available object
            for (index = 0; index < MAX_ELEVATORS_CREATABLE; index++)
            {
                if (m_Elevators_InUse[index] == false)
                {
                    break;
                }
            }
            // Because MAX_ELEVATORS_CREATABLE is global.MAX_ELEVATORS cast to int, this bound
            // matches the loop's limit, and a full pool yields null.
            if (index >= global.MAX_ELEVATORS)
            {
                return null;
            }

            // Set us up the bomb
            m_Elevators_InUse[index] = true;
            // The starting layer is stored both as the current Z and, through SetInitialZ, as the
            // elevator's initial Z.
            m_Elevators[index].Reset();
            m_Elevators[index].MoveAbs(x, y);
            m_Elevators[index].SetPosZ(z);
            m_Elevators[index].SetTileInfo(CElevatorTI.TI, 0);
            (m_Elevators[index] as ElevatorObject).SetShowHiders(showhiders);
            (m_Elevators[index] as ElevatorObject).SetInitialZ(z);

            return m_Elevators[index];
        }

        // ==================================================================
        // ==================================================================
        public void RemoveObject(ObjectType type, int index)
        {
            // Frees one slot by type and index. It never touches the board, so the caller is
            // responsible for clearing any tile that refers to this index.
            if (type != ObjectType.Nothing)
            {
                MyAssert.assert(index != -1);
            }

            if (type == ObjectType.Player)
            {
                MyAssert.assert(m_Players[index] != null);
                SAFE_DELETE(ref m_Players[index]);
            }
            // The Block test is a separate if, and the BreakableBlock test starts the else-if
            // chain. A given type still matches at most one branch, because the types are
            // distinct.
            if (type == ObjectType.Block)
            {
                MyAssert.assert(m_Blocks_InUse[index]);
                m_Blocks_InUse[index] = false;
            }
            if (type == ObjectType.BreakableBlock)
            {
                MyAssert.assert(m_BreakableBlocks_InUse[index]);
                m_BreakableBlocks_InUse[index] = false;
            }
            else if (type == ObjectType.Bomb)
            {
                MyAssert.assert(m_Bombs_InUse[index]);
                m_Bombs_InUse[index] = false;
            }
            else if (type == ObjectType.Flame)
            {
                MyAssert.assert(m_Flames_InUse[index]);
                m_Flames_InUse[index] = false;
            }
            else if (type == ObjectType.PowerUp)
            {
                MyAssert.assert(m_PowerUps_InUse[index]);
                m_PowerUps_InUse[index] = false;
            }
            else if (type == ObjectType.GasCloud)
            {
                MyAssert.assert(m_GasClouds_InUse[index]);
                m_GasClouds_InUse[index] = false;
            }
            else if (type == ObjectType.Elevator)
            {
                MyAssert.assert(m_Elevators_InUse[index]);
                m_Elevators_InUse[index] = false;
            }
        }

        // ==================================================================
        // ==================================================================
        public BaseObject GetObject(ObjectType type, int index)
        {
            // Looks up a live pooled object by the type and index a board tile holds. Index must
            // be below the pool size, because only the lower bound is asserted.
            MyAssert.assert(index >= 0);

            switch (type)
            {
                case ObjectType.Block:
                    if (m_Blocks_InUse[index])
                    {
                        return m_Blocks[index];
                    }
                    break;
                case ObjectType.BreakableBlock:
                    if (m_BreakableBlocks_InUse[index])
                    {
                        return m_BreakableBlocks[index];
                    }
                    break;
                case ObjectType.Bomb:
                // FakeBomb tiles resolve to the bomb pool, since AddBomb stores fake and real
                // bombs there together.
                case ObjectType.FakeBomb:
                    if (m_Bombs_InUse[index])
                    {
                        return m_Bombs[index];
                    }
                    break;
                case ObjectType.Flame:
                    if (m_Flames_InUse[index])
                    {
                        return m_Flames[index];
                    }
                    break;
                case ObjectType.PowerUp:
                    if (m_PowerUps_InUse[index])
                    {
                        return m_PowerUps[index];
                    }
                    break;
                case ObjectType.GasCloud:
                    if (m_GasClouds_InUse[index])
                    {
                        return m_GasClouds[index];
                    }
                    break;
            }

            // Null comes back for a freed slot and for types without a case here, such as Player
            // and Elevator.
            return null;
        }

        // ==================================================================
        // ==================================================================
        public void DeleteAllOfType(ObjectType type)
        {
            int i;

            // Bulk version of RemoveObject for one pooled kind. Players and elevators have no
            // branch, and board tiles are left unchanged.
            if (type == ObjectType.Block)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_Blocks_InUse[i] = false;
                }
            }
            else if (type == ObjectType.BreakableBlock)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_BreakableBlocks_InUse[i] = false;
                }
            }
            else if (type == ObjectType.Bomb)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_Bombs_InUse[i] = false;
                }
            }
            else if (type == ObjectType.Flame)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_Flames_InUse[i] = false;
                }
            }
            else if (type == ObjectType.PowerUp)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_PowerUps_InUse[i] = false;
                }
            }
            else if (type == ObjectType.GasCloud)
            {
                for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
                {
                    m_GasClouds_InUse[i] = false;
                }
            }
        }

        // ==================================================================
        // ==================================================================
        public void DeleteDeadObjects()
        {
            // This is the second half of deletion: an object marked to be deleted stays in its
            // slot, skipped by tick and draw, until this pass frees the slot or nulls the player.
            int i;

            // Delete players
            for (i = 0; i < global.MAX_PLAYERS; i++)
            {
                // Players are dropped entirely, so a later AddPlayer for that number builds a new
                // AIPlayerObject instead of reusing this one.
                if ((m_Players[i] != null) && (m_Players[i].QueryToBeDeleted() == true))
                {
                    SAFE_DELETE(ref m_Players[i]);
                }
            }

            for (i = 0; i < MAX_OBJECTS_CREATABLE; i++)
            {
                // Delete blocks
                if ((m_Blocks_InUse[i] == true) && (m_Blocks[i].QueryToBeDeleted() == true))
                {
                    m_Blocks_InUse[i] = false;
                }

                // Delete breakable blocks
                if ((m_BreakableBlocks_InUse[i] == true) && (m_BreakableBlocks[i].QueryToBeDeleted() == true))
                {
                    m_BreakableBlocks_InUse[i] = false;
                }

                // Delete bombs
                if ((m_Bombs_InUse[i] == true) && (m_Bombs[i].QueryToBeDeleted() == true))
                {
                    m_Bombs_InUse[i] = false;
                }

                // Delete flames
                if ((m_Flames_InUse[i] == true) && (m_Flames[i].QueryToBeDeleted() == true))
                {
                    m_Flames_InUse[i] = false;
                }

                // Delete powerups
                if ((m_PowerUps_InUse[i] == true) && (m_PowerUps[i].QueryToBeDeleted() == true))
                {
                    m_PowerUps_InUse[i] = false;
                }

                // Delete gas clouds
                if ((m_GasClouds_InUse[i] == true) && (m_GasClouds[i].QueryToBeDeleted() == true))
                {
                    m_GasClouds_InUse[i] = false;
                }
            }

            // Delete elevators
            for (i = 0; i < MAX_ELEVATORS_CREATABLE; i++)
            {
                if ((m_Elevators_InUse[i] == true) && (m_Elevators[i].QueryToBeDeleted() == true))
                {
                    m_Elevators_InUse[i] = false;
                }
            }
        }

        // ==================================================================
        // ==================================================================
        public int CountBombsByPlayer(int player)
        {
            int i;
            int count = 0;
            // The scan runs up to global.MAX_BLOCKS rather than MAX_OBJECTS_CREATABLE.
            for (i = 0; i < global.MAX_BLOCKS; i++)
            {
                // A bomb counts only if it is live, owned by the given player, has health above
                // zero and is not marked for deletion, so a bomb whose health has reached zero no
                // longer counts toward its owner.
                if ((m_Bombs_InUse[i] == true) &&
                    ((m_Bombs[i] as BombObject).GetPlayer() == player) &&
                    (m_Bombs[i].QueryHealth() > 0.0f) && (m_Bombs[i].QueryToBeDeleted() == false))
                {
                    count++;
                }
            }

            return count;
        }

        // ==================================================================
        // 
        // == Are any of the players on fire
        // ==================================================================
        public bool AreAnyPlayersOnFire()
        {
            // Reads the global player list, not this manager's m_Players. "On fire" here means
            // health has reached zero while the player is neither flagged dead nor a ghost, which
            // is the stretch between being hit and being marked dead.
            int i;
            for (i = 0; i < global.MAX_PLAYERS; i++)
            {
                // All four conditions must hold. A player at health 0 who already has m_Dead set
                // is not counted.
                if ((global.m_ActiveGameInfo.m_Players[i] != null) &&
                    (global.m_ActiveGameInfo.m_Players[i].QueryHealth() <= 0.0f) &&
                    (global.m_ActiveGameInfo.m_Players[i].m_Dead == false) &&
                    (global.m_ActiveGameInfo.m_Players[i].m_IsAGhost == false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when at least one player is living, meaning non-null, health above
        /// zero, not dead and not a ghost, and every living player has AI switched on.
        /// </summary>
        public bool AreAllLivingPlayersAIs()
        {
            bool foundAPlayer= false;
            for (int pIndex = 0; pIndex < global.MAX_PLAYERS; ++pIndex)
            {
                if ( (global.m_ActiveGameInfo.m_Players[pIndex] != null) &&
                     (global.m_ActiveGameInfo.m_Players[pIndex].QueryHealth() > 0.0f) &&
                     (global.m_ActiveGameInfo.m_Players[pIndex].m_Dead == false) &&
                     (global.m_ActiveGameInfo.m_Players[pIndex].m_IsAGhost == false) )
                {
                    // The first living player without AI ends the scan with false; dead players
                    // and ghosts are ignored, whatever their AI setting.
                    if (global.m_ActiveGameInfo.m_Players[pIndex].m_AIOn == false)
                    {
                        return false;
                    }
                    foundAPlayer = true;
                }
            }

            // When no living player is found at all, the result is false. For example, with every
            // player dead the method returns false rather than true.
            if (foundAPlayer) return true;

            return false;
        }
    }
}
