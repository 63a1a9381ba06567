//XNA
using Microsoft.Xna.Framework;            //Matrix, Vector2

namespace CymeVan
{
    public class FlameObject : BaseObject
    {
        /// <summary>
        /// FlameAnim values are compared with m_CurrentAnim in Tick. The Start aliases reuse the
        /// Down, Right and Up values, so a horizontal flame always uses Right, and m_FlipHorizontal
        /// decides whether it travels left or right.
        /// </summary>
        public enum FlameAnim
        {
            Down = 0,
            Right,
            Up,
            BurningInPlace,
            HorizontalStart = Right,
            VerticalStart = Down,
            VerticalStartUp = Up,
        };

        /// <summary>
        /// m_Life is how many tiles the chain may still reach. Each child gets one less, and a
        /// flame spreads only while its life is above 1. For example, life 3 spawns a life-2 child,
        /// which spawns a life-1 child that stops there.
        /// </summary>
        protected int m_Life;
        /// <summary>
        /// Set on the first spread attempt, so each flame tries to spawn the next tile at most
        /// once.
        /// </summary>
        protected bool m_Spawned;
        /// <summary>
        /// Despite its name, this counts up from zero in Tick. It is compared with
        /// global.m_FlameSpreadTime to decide when to spread.
        /// </summary>
        protected float m_ExplodeDelay;
        /// <summary>
        /// While this is positive, the animation loops back instead of ending, which keeps the
        /// flame on its tile longer.
        /// </summary>
        protected float m_BurnTime;

        public FlameObject()
        {
            m_Type = ObjectType.Flame;
            m_DoubleResSprites = true;

            Reset();
        }

        public override void Reset()
        {
            m_Life = 0;
            m_Spawned = false;
            m_ExplodeDelay = 0f;
            m_BurnTime = 0f;

            base.Reset();
        }

        public float GetSpreadDelay()
        {
            return m_ExplodeDelay;
        }

        /// <summary>
        /// This goes negative once the spread time has passed, because m_ExplodeDelay keeps growing
        /// after the spread.
        /// </summary>
        public float GetTimeUntilSpread() { return global.m_FlameSpreadTime - m_ExplodeDelay; }

        public override void Tick(float TimePassed)
        {
            if (m_ToBeDeleted == true)
                return;

            int XPos = QueryTileX();
            int YPos = QueryTileY();

            // In Minefield, every tick marks the flame's tile as walked on and clears any mine or
            // mine marker there.
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                //We need to make sure we clear out the Tile_Fog_of_War
                int mapIndex = global.QueryMap((int)m_PosZ);
                global.m_ActiveGameInfo.m_GameBoard.SetTileHasBeenWalkedOn(mapIndex, XPos, YPos, true);
                global.m_ActiveGameInfo.m_GameBoard.SetTileMine(mapIndex, XPos, YPos, false);
                global.m_ActiveGameInfo.m_GameBoard.SetTileMarkedAsMine(mapIndex, XPos, YPos, false);
            }

            m_ExplodeDelay += TimePassed;

            if (m_Life > 1 && m_Spawned == false)
            {
                if (m_ExplodeDelay >= global.m_FlameSpreadTime)
                {
                    m_Spawned = true;

                    // Step one tile in the direction of travel. BurningInPlace matches none of
                    // these branches, so the coordinates stay unchanged.
                    if (m_CurrentAnim == (int)FlameAnim.Down)
                        YPos++;
                    else if (m_CurrentAnim == (int)FlameAnim.Up)
                        YPos--;
                    else if ((m_CurrentAnim == (int)FlameAnim.Right) && m_FlipHorizontal == false)
                        XPos++;
                    else if ((m_CurrentAnim == (int)FlameAnim.Right) && m_FlipHorizontal == true)
                        XPos--;

                    //Only spread if the next tile is in bounds
                    if (XPos >= 0 && XPos <= global.m_ActiveGameInfo.MAP_WIDTH - 1 && YPos >= 0 && YPos <= global.m_ActiveGameInfo.MAP_HEIGHT - 1)
                    {
                        int mapIndex = global.QueryMap((int)m_PosZ);
                        MyAssert.assert(mapIndex != -1);
                        if (mapIndex != -1)
                        {
                            ObjectType type = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(mapIndex, XPos, YPos);
                            // Breakable blocks, bombs and power-ups absorb the flame and take
                            // damage. No child flame is spawned, so the chain ends here.
                            if (type == ObjectType.BreakableBlock || type == ObjectType.Bomb || type == ObjectType.PowerUp)
                            {
                                int index = global.m_ActiveGameInfo.m_GameBoard.GetTileIndex(mapIndex, XPos, YPos);
                                BaseObject blocker = global.m_ActiveGameInfo.m_ObjectManager.GetObject(type, index);
                                if (blocker != null)
                                {
                                    blocker.AddHealth(-1001); //-1001 is a flag that this is a weak fire which shouldn't set people on fire just damage them
                                }
                            }
                            else if (type != ObjectType.FakeBomb && type != ObjectType.Block && type != ObjectType.Flame)
                            {
                                // Tile coordinates times 16 give the pixel position, the same
                                // 16-pixel tile size that the clearing step divides by.
                                FlameObject newObj = (FlameObject) global.m_ActiveGameInfo.m_ObjectManager.AddFlame(XPos * 16, YPos * 16, (int)m_PosZ);

                                if (newObj != null)
                                {
                                    // The child inherits the direction and flip, so the line of
                                    // fire continues straight.
                                    newObj.SetLife(m_Life - 1);
                                    newObj.SetCurrentAnim(m_CurrentAnim);
                                    newObj.SetFlipHorizontal(m_FlipHorizontal);
                                }
                            }
                        }       //if mapindex != -1
                    }
                }
            }

            if (m_BurnTime > 0.0f)
            {
                m_BurnTime -= TimePassed;

                // With burn time left, reaching frame 5 within one sixtieth of m_AnimSpeed rewinds
                // to frame 2, so the flame keeps burning.
                if (m_Frame >= 5 && m_Delay >= m_AnimSpeed - 0.016666668f) // last frame
                    m_Frame = 2;
            }

            // Once burn time is used up and the last frame is done, the tile is cleared and the
            // object is flagged for deletion. The early return at the top then skips any further
            // ticks.
            if (m_BurnTime <= 0.0f && m_Frame >= 5 && m_Delay >= m_AnimSpeed - 0.016666668f) // last frame
            {
                int mapIndex = global.QueryMap((int)m_PosZ);
                int x = (int)m_PosX / 16;
                int y = (int)m_PosY / 16;
                global.m_ActiveGameInfo.m_GameBoard.ClearTile(false, mapIndex, x, y);

                m_ToBeDeleted = true;

                return;
            }
        }

        public int GetLife() { return m_Life; }
        public void SetLife(int life) { m_Life = life; }

        public void SetBurnTime(float burntime) { m_BurnTime = burntime; }
    }
}
