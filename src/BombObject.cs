/*
 * Drives a placed bomb from fuse to explosion. Tick runs every frame and first checks whether a
 * descending elevator has crushed the bomb. It then counts the fuse down, registers the bomb in
 * its level's board tile and picks the spark animation from the remaining time. Once health is
 * negative, it plays the explosion and damages its own tile, its four neighbours and diagonal
 * blocks, and spawns flames. It then clears its tile and flags itself for deletion, while an
 * intact bomb rides elevators down and snaps to the tile grid. SetRange and SetObjectManagerIndex
 * must be called before Tick reads them.
 */
using System;

namespace CymeVan
{
    public class BombObject : BaseObject
    {
        /// <summary>
        /// Idle is the state after Reset; Tick moves through Spark1, Spark2 and Spark3 as the fuse
        /// passes each third of the full time.
        /// </summary>
        public enum BombAnim
        {
            Idle = 0,
            Spark1,
            Spark2,
            Spark3,
        };

        // Variables
        protected float       m_Timer;
        /// <summary>
        /// Time spent in the exploding state; the splash damage waits until this exceeds 0.05.
        /// </summary>
        protected float       m_TimeWithNoHealth;
        /// <summary>
        /// Set once the explosion sound and sprite set have been applied, so they start only once
        /// per bomb.
        /// </summary>
        protected bool        m_SwappedGraphics;
        /// <summary>
        /// Guards the damage step so it runs at most once; it is set even when the bomb explodes
        /// between levels and deals no damage.
        /// </summary>
        protected bool        m_DidDamage;
        protected int         m_Player;
        /// <summary>
        /// Passed to each spawned flame as its life.
        /// </summary>
        protected int         m_Range;
        /// <summary>
        /// While true, Tick returns at once: the fuse does not burn and nothing is registered on
        /// the board.
        /// </summary>
        protected bool        m_WaitingForActivation;
        /// <summary>
        /// Board level whose tile currently records this bomb, or -1 when it is not registered on
        /// any level.
        /// </summary>
        protected int         m_GameBoardLevel;
        /// <summary>
        /// Written into the board tile when the bomb registers itself, tying that tile to this
        /// object.
        /// </summary>
        protected int         m_ObjectManagerIndex;

        public void SetWaitingForActivation(bool waiting)
        {
            m_WaitingForActivation = waiting;
        }
        
        public void SetPlayer(int player)
        {
            m_Player = player;
        }

        public int GetPlayer()
        {
            return m_Player;
        }

        public void SetObjectManagerIndex(int index)
        {
            m_ObjectManagerIndex = index;
        }

        public bool GetDidDamage()
        {
            return m_DidDamage;
        }

        public BombObject()
        {
            // Type and sprite mode are set first; Reset then restores the fuse and explosion
            // state.
            m_Type = ObjectType.Bomb;
            m_DoubleResSprites = true;
            Reset();
        }

        public override void Reset()
        {
            // The fuse restarts at the full time and the level is -1, so the next Tick on a level
            // registers the bomb on the board again.
            m_Timer = global.TOTALTIMETOEXPLODE;
            m_TimeWithNoHealth = 0;
            m_SwappedGraphics = false;
            m_DidDamage = false;
            m_CurrentAnim = (int)BombAnim.Idle;
            m_GameBoardLevel = -1;
            base.Reset();
        }

        public float GetTimeToExplosion()
        {
            return m_Timer;
        }

        public int GetRange()
        {
            return m_Range;
        }

        public override void SetPosZ(float z)
        {
            base.SetPosZ(z);
            // The new height's level is recorded here, so Tick treats the bomb as already
            // registered on that level and does not call SetTile for it.
            m_GameBoardLevel = global.QueryMap((int)m_PosZ);
        }

        public void SetRange(int range)
        {
            m_Range = range;
        }

        /// <summary>
        /// Converts an absolute round time into time remaining, clamped between 1 and the full
        /// fuse. For example, asked to explode at 12 when 10 of the round have passed, the timer
        /// becomes 2; a time already past gives 1.
        /// </summary>
        public void SetTimeToExplode(float time)
        {
            global.m_DEBUG_NextTimeBombShouldExplode = time;
            this.m_Timer = time - global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
            if (this.m_Timer < 1.0f)
                this.m_Timer = 1.0f;
            if (this.m_Timer > global.TOTALTIMETOEXPLODE)
                this.m_Timer = global.TOTALTIMETOEXPLODE;
        }                

        /// <summary>
        /// The order of the stages below matters, because each one reads the health, timer and
        /// level left by the stage before it.
        /// </summary>
        public override void Tick(float TimePassed)
        {
            if (m_ToBeDeleted)
            {
                return;
            }

            if (m_WaitingForActivation)
            {
                return;
            }

            // Bombs inside solid blocks make me concerned
            // so let's see what's going on with this one
            // to make sure things are all cool.
            bool blowup = false;
            int tx = QueryTileX();
            int ty = QueryTileY();
            // map is -1 when the bomb's height lies between levels; the damage step then does
            // nothing.
            int map = global.QueryMap((int)m_PosZ);

            // Check for elevators
            ElevatorObject el = null;
            // Finds the first elevator sharing the bomb's tile; slot 0 of each pair is always
            // checked, and slot 1 only when the pair is a real pair.
            for (int i = 0; i < global.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    if (global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].isapair || j == 0)
                    {
                        ElevatorObject elev = global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i].elevators[j];
                        if (QueryOnSameTile(elev))
                        {
                            el = elev;
                            break;
                        }
                    }
                }

                // The inner break only leaves the slot loop, so this stops the pair loop as well.
                if (el != null)
                {
                    break;
                }
            }

            // If there's an elevator on the same tile and
            //   the bomb is on ground level (and the elevator
            //   is moving down), look for collision.
            if (el != null && m_GameBoardLevel == 0)
            {
                int z = el.QueryPosZ();
                // A ground-level bomb is crushed by an elevator moving down whose height is
                // strictly between 0 and 50. The tile is cleared and the level reset at once, so
                // the later steps do not clear it again.
                if (el.GetDirectionMoving() < 0 && z < 50 && z > 0)
                {
                    blowup = true;
                    global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, map, tx, ty);
                    m_GameBoardLevel = -1;
                }
            }

            if (!blowup)
            {
                if (m_Health > 0)
                {
                    if (map != -1)
                    {
                        // On a level the fuse always burns.
                        m_Timer -= TimePassed;

                        // First Tick on a level: an occupied tile makes the bomb explode instead
                        // of sharing it, and a free tile is claimed for this bomb.
                        if (m_GameBoardLevel == -1)
                        {
                            ObjectType t = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
                            if (t != ObjectType.Unknown)
                            {
                                blowup = true;
                            }
                            else
                            {
                                global.m_ActiveGameInfo.m_GameBoard.SetTile(ObjectType.Bomb, m_ObjectManagerIndex, map, tx, ty);
                                m_GameBoardLevel = map;
                            }
                        }
                    }
                    else
                    {
                        // Between levels the fuse burns only while the step is shorter than what
                        // remains, so it cannot run out in transit; the bomb is also removed from
                        // the board of the level it left.
                        if (TimePassed < m_Timer)
                        {
                            m_Timer -= TimePassed;
                        }
                        
                        if (m_GameBoardLevel != -1)
                        {
                            global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, m_GameBoardLevel, tx, ty);
                            m_GameBoardLevel = -1;
                        }
                    }
                }
            }

            // Exploding bombs have health -1, so their explosion animation is left alone. With a
            // full fuse of 3, a remaining 1.5 is below 2 but not below 1 and shows Spark2.
            if (m_Health >= 0)
            {
                if (m_Timer < (global.TOTALTIMETOEXPLODE / 3))    // Almost Boom
                {
                    m_CurrentAnim = (int)BombAnim.Spark3;
                }
                else if (m_Timer < ((global.TOTALTIMETOEXPLODE / 3) * 2))
                {
                    m_CurrentAnim = (int)BombAnim.Spark2;
                }
                else
                {
                    m_CurrentAnim = (int)BombAnim.Spark1;
                }
            }

            // An expired fuse becomes the same negative health that damage from another explosion
            // gives.
            if (m_Timer <= 0)
            {
                m_Health = -1;
            }

            if (m_Health < 0 || blowup)
            {
                // Forcing -1 keeps this and later frames on the exploding path, even when only
                // blowup was set.
                m_Health = -1;

                m_TimeWithNoHealth += TimePassed;

                if (!m_SwappedGraphics)
                {
                    SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Explosion);
                    m_SwappedGraphics = true;
                    SetTileInfo(CBombExplodeTI.TI, (int)CBombExplodeTI.BombExplodeAnims.Explode, 1);
                    m_CurrentAnim = (int)CBombExplodeTI.BombExplodeAnims.Explode;
                    m_Frame = 0;
                    m_Delay = 999; // Should this object update.. if so, we end up with extra splashes
                }
                // To be safe, hack, might not be a good idea
                else if (m_Frame == 8 && m_Delay >= (m_AnimSpeed - 0.016666668f))
                {
                    if (m_GameBoardLevel != -1)
                    {
                        global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, m_GameBoardLevel, tx, ty);
                    }

                    m_ToBeDeleted = true;
                    return;
                }
            }

            // Spawn the flames early in the explosion, not on the last frame,
            // so the direct damage is felt as soon as it is seen.
            if (!m_DidDamage && m_TimeWithNoHealth > 0.05f)
            {
                // The flag is set before the level check, so a bomb that explodes between levels
                // never deals damage.
                m_DidDamage = true;
                if (map == -1)
                {
                    return;
                }

                // Damage

                // Map
                ObjectType ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
                // Breakable blocks, other bombs and power-ups on the bomb's own tile get -1001
                // health; a bomb hit this way turns negative and explodes on its own Tick.
                if (ot == ObjectType.BreakableBlock || ot == ObjectType.Bomb || ot == ObjectType.PowerUp)
                {
                    BaseObject obj = global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx, ty);
                    if (obj != null)
                    {
                        obj.AddHealth(-1001);
                    }
                }

                // Right
                if (tx < global.m_ActiveGameInfo.MAP_WIDTH - 1)
                {
                    ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx + 1, ty);
                    if (ot == ObjectType.BreakableBlock || ot == ObjectType.Bomb || ot == ObjectType.PowerUp)
                    {
                        BaseObject obj = global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx + 1, ty);
                        if (obj != null)
                        {
                            obj.AddHealth(-1001);
                        }
                    }
                    else if (ot == ObjectType.Block)
                    {
                        BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx + 1, ty);
                        if (block != null)
                        {
                            // Both calls hit the same side and differ only in the second argument.
                            block.SetDamageToSide(BlockSide.Left, true, true, false);
                            block.SetDamageToSide(BlockSide.Left, false, true, false);
                        }
                    }
                    else if (ot != ObjectType.FakeBomb && ot != ObjectType.Block && ot != ObjectType.Flame) // flames make us concerned
                    {
                        FlameObject fobj = (FlameObject)global.m_ActiveGameInfo.m_ObjectManager.AddFlame((tx + 1) * 16, ty * 16, (int)m_PosZ);
                        if (fobj != null)
                        {
                            fobj.SetLife(m_Range);
                            fobj.SetCurrentAnim((int)FlameObject.FlameAnim.HorizontalStart);
                        }
                    }
                }

                // Left
                if (tx > 0)
                {
                    ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx - 1, ty);
                    if (ot == ObjectType.BreakableBlock || ot == ObjectType.Bomb || ot == ObjectType.PowerUp)
                    {
                        BaseObject obj = global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx - 1, ty);
                        if (obj != null)
                        {
                            obj.AddHealth(-1001);
                        }
                    }
                    else if (ot == ObjectType.Block)
                    {
                        BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx - 1, ty);
                        if (block != null)
                        {
                            block.SetDamageToSide(BlockSide.Right, true, true, false);
                            block.SetDamageToSide(BlockSide.Right, false, true, false);
                        }
                    }                    
                    else if (ot != ObjectType.FakeBomb && ot != ObjectType.Block && ot != ObjectType.Flame) // flames make us concerned
                    {
                        FlameObject fobj = (FlameObject)global.m_ActiveGameInfo.m_ObjectManager.AddFlame((tx - 1) * 16, ty * 16, (int)m_PosZ);
                        if (fobj != null)
                        {
                            fobj.SetLife(m_Range);
                            fobj.SetCurrentAnim((int)FlameObject.FlameAnim.HorizontalStart);
                            // The left flame reuses the horizontal start frames, mirrored.
                            fobj.SetFlipHorizontal(true);
                        }
                    }
                }

                // Down
                if (ty < global.m_ActiveGameInfo.MAP_HEIGHT - 1)
                {
                    ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty + 1);
                    if (ot == ObjectType.BreakableBlock || ot == ObjectType.Bomb || ot == ObjectType.PowerUp)
                    {
                        BaseObject obj = global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx, ty + 1);
                        if (obj != null)
                        {
                            obj.AddHealth(-1001);
                        }
                    }
                    else if (ot == ObjectType.Block)
                    {
                        BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx, ty + 1);
                        if (block != null)
                        {
                            block.SetDamageToSide(BlockSide.Top, true, true, false);
                            block.SetDamageToSide(BlockSide.Top, false, true, false);
                        }
                    }
                    else if (ot != ObjectType.FakeBomb && ot != ObjectType.Block && ot != ObjectType.Flame) // flames make us concerned
                    {
                        FlameObject fobj = (FlameObject)global.m_ActiveGameInfo.m_ObjectManager.AddFlame(tx * 16, (ty + 1) * 16, (int)m_PosZ);
                        if (fobj != null)
                        {
                            fobj.SetLife(m_Range);
                            fobj.SetCurrentAnim((int)FlameObject.FlameAnim.VerticalStart);
                        }
                    }
                }

                // Up
                if (ty > 0)
                {
                    ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty - 1);
                    if (ot == ObjectType.BreakableBlock || ot == ObjectType.Bomb || ot == ObjectType.PowerUp)
                    {
                        BaseObject obj = global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx, ty - 1);
                        if (obj != null)
                        {
                            obj.AddHealth(-1001);
                        }
                    }
                    else if (ot == ObjectType.Block)
                    {
                        BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx, ty - 1);
                        if (block != null)
                        {
                            block.SetDamageToSide(BlockSide.Bottom, true, true, false);
                            block.SetDamageToSide(BlockSide.Bottom, false, true, false);
                        }
                    }
                    else if (ot != ObjectType.FakeBomb && ot != ObjectType.Block && ot != ObjectType.Flame) // flames make us concerned
                    {
                        FlameObject fobj = (FlameObject)global.m_ActiveGameInfo.m_ObjectManager.AddFlame(tx * 16, (ty - 1) * 16, (int)m_PosZ);
                        if (fobj != null)
                        {
                            fobj.SetLife(m_Range);
                            // Up has its own start animation rather than a flipped one.
                            fobj.SetCurrentAnim((int)FlameObject.FlameAnim.VerticalStartUp);
                        }
                    }
                }

                // Corners
                if ((tx + 1) < global.m_ActiveGameInfo.MAP_WIDTH)
                {
                    if ((ty + 1) < (global.m_ActiveGameInfo.MAP_HEIGHT - 1))
                    {
                        ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx + 1, ty + 1);
                        if (ot == ObjectType.Block)
                        {
                            BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx + 1, ty + 1);
                            if (block != null)
                            {
                                block.SetDamageToSide(BlockSide.Left, true, true, false);
                                block.SetDamageToSide(BlockSide.Top, false, true, false);
                            }
                        }
                    }

                    if ((ty - 1) > 0)
                    {
                        ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx + 1, ty - 1);
                        if (ot == ObjectType.Block)
                        {
                            BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx + 1, ty - 1);
                            if (block != null)
                            {
                                block.SetDamageToSide(BlockSide.Left, true, true, false);
                                block.SetDamageToSide(BlockSide.Bottom, false, true, false);
                            }
                        }
                    }
                }

                if ((tx - 1) > 0)
                {
                    if ((ty + 1) < (global.m_ActiveGameInfo.MAP_HEIGHT - 1))
                    {
                        ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx - 1, ty + 1);
                        if (ot == ObjectType.Block)
                        {
                            BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx - 1, ty + 1);
                            if (block != null)
                            {
                                block.SetDamageToSide(BlockSide.Right, true, true, false);
                                block.SetDamageToSide(BlockSide.Top, false, true, false);
                            }
                        }
                    }

                    if ((ty - 1) > 0)
                    {
                        ot = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx - 1, ty - 1);
                        if (ot == ObjectType.Block)
                        {
                            BlockObject block = (BlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, tx - 1, ty - 1);
                            if (block != null)
                            {
                                block.SetDamageToSide(BlockSide.Right, true, true, false);
                                block.SetDamageToSide(BlockSide.Bottom, false, true, false);
                            }
                        }
                    }
                }
            }

            // Only an intact bomb is drawn with sort position 9999 and follows an elevator.
            if (m_Health > 0)
            {
                m_OverrideSortPos = 9999;
                int destx = tx;
                int desty = ty;

                if (el != null)
                {
                    int z = el.QueryPosZ();

                    // The bomb sinks 10 per Tick toward the elevator height and never below it.
                    // While it is neither on the ground nor at LEVEL2_Z, it is pinned to its
                    // tile's pixel position, tile times 16.
                    if (m_PosZ > z)
                    {
                        m_PosZ -= 10;
                        if (m_PosZ < z)
                        {
                            m_PosZ = z;
                        }

                        if (m_PosZ != 0 && m_PosZ != global.LEVEL2_Z)
                        {
                            m_PosX = destx << 4;
                            m_PosY = desty << 4;
                        }
                    }

                    // Within 20 of the elevator the bomb snaps to its height, and this is the only
                    // way the bomb rises, since the branch above only moves it down. At 170 with
                    // the elevator at 180, it jumps to 180.
                    if (Math.Abs((int)m_PosZ - z) < 20)
                    {
                        m_PosZ = z;

                        if (m_PosZ != 0 && m_PosZ != global.LEVEL2_Z)
                        {
                            m_PosX = destx << 4;
                            m_PosY = desty << 4;
                        }
                    }
                }
            }
        }
    }
}
