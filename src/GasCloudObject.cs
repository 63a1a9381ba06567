/*
 * Simulates one tile of a spreading gas cloud. Each Tick a cloud first checks for ignition:
 * ForceIgnite, a player running on fire close by, or a flame on its own tile. An ignited cloud
 * deletes itself, clears its tile's gas entry and passes fire to gas-filled neighbours, either by
 * taking 1001 health from a bomb or power-up and igniting that tile's cloud, or by placing a
 * short-lived flame on an empty tile. A cloud that does not ignite adds round time to
 * m_SpreadDelay, and every GAS_SPREAD_TIME seconds it copies itself into open neighbours or takes
 * over a touching cloud with another m_CloudID.
 */
using game = CymeVan.global;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public class GasCloudObject : BaseObject
    {
		public static float GAS_SPREAD_TIME = 0.9f;

        protected float m_Flicker;
		protected float m_SpreadDelay;
		protected bool m_Ignite;
		protected int m_CloudID;
		protected bool m_HasSpread;
		/// <summary>
		/// When set, the next Tick only clears the flag; the spreading code sets it on a new cloud
		/// whose gas index is above its parent's.
		/// </summary>
		protected bool m_HACK_ignorenexttick;

        public GasCloudObject()
        {
            m_Type = ObjectType.GasCloud;
			Reset();
        }

		public override void Reset()
		{
			m_Flicker = 0;
			m_SpreadDelay = 0;
			m_Ignite = false;
			m_HasSpread = false;
			m_HACK_ignorenexttick = false;
			base.Reset();
		}

		public void SetCloudID(int id)
		{
			m_CloudID = id;
		}

		public int GetCloudID()
		{
			return m_CloudID;
		}

		public float GetSpreadDelay()
		{
			return m_SpreadDelay;
		}

		public float GetTimeUntilSpread()
		{
		    // Seconds left before the next spread, for example 0.6 when m_SpreadDelay is 0.3.
		    return (GAS_SPREAD_TIME - m_SpreadDelay);
		}

		public void SetSpreadDelay(float time)
		{
			m_SpreadDelay = time;
		}

		public void ForceIgnite()
		{
			// Takes effect only on this cloud's next Tick, which then burns it and reaches its
			// neighbours.
			m_Ignite = true;
		}

		public override void UpdateSprite(float TimePassed)
		{
			UpdateSprite(TimePassed, false);
		}

		public override void UpdateSprite(float TimePassed, bool uselastseenanim)
		{
			base.UpdateSprite(TimePassed, uselastseenanim);
		}

		public override void Tick(float TimePassed)
		{
			if (m_ToBeDeleted)
			{
				return;
			}

			if (m_HACK_ignorenexttick)
			{
				m_HACK_ignorenexttick = false;
				return;
			}

			bool extraIgnite = false;

            // m is the map layer for this height, and i and j are the tile under the cloud's
            // position.
            int m = game.QueryMap((int)m_PosZ);
            int i = (int)m_PosX >> 4;
            int j = (int)m_PosY >> 4;

            ObjectType tileType = game.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, i, j);

            for ( int k = 0; k < game.MAX_PLAYERS; k++ )
	        {
                if (game.m_ActiveGameInfo.m_Players[k] != null && game.m_ActiveGameInfo.m_Players[k].QueryCurrentAnim() == (int)PlayerAnim.RunOnFire)
                {
                    float x = m_PosX - game.m_ActiveGameInfo.m_Players[k].QueryPosX();
                    float y = m_PosY - game.m_ActiveGameInfo.m_Players[k].QueryPosY();
                    float z = m_PosZ - game.m_ActiveGameInfo.m_Players[k].QueryPosZ();

                    // An offset of exactly zero on all three axes is skipped, so a player at the
                    // very same position does not ignite the gas.
                    if (x != 0.0f || y != 0.0f || z != 0.0f)
                    {
                        int abs_x = Math.Abs((int)x);
                        int abs_y = Math.Abs((int)y);
                        int abs_z = Math.Abs((int)z);

                        // Offsets are truncated before this test, so 7.9 counts as 7 and passes,
                        // while -8.5 becomes 8 and fails.
                        if (abs_x < 8 && abs_y < 8 && abs_z < 8)
                        {
                            extraIgnite = true;
                        }
                    }
                }
	        }

            if (tileType == ObjectType.Flame)
            {
                extraIgnite = true;
                FlameObject fo = (FlameObject)(game.m_ActiveGameInfo.m_GameBoard.GetTileObject(m, i, j));

                // The flame is used up: its life is set to 0 as the gas ignites.
                fo.SetLife(0);
            }

			// A cloud on a block, breakable block or flame is also removed even when it does not
			// ignite, and such a cloud still runs the spreading branch below in this tick.
			if (m_Ignite || extraIgnite || tileType == ObjectType.BreakableBlock || tileType == ObjectType.Block || tileType == ObjectType.Flame)
			{
				m_ToBeDeleted = true;

				game.m_ActiveGameInfo.m_GameBoard.SetTileGas(m, i, j, -1);
            }

			if (m_Ignite || extraIgnite)
			{
                // k is matched against the four direction values, so each neighbour is visited
                // once only if those values are 0 to 3.
                for (int k = 0; k < 4; k++)
				{                    
					i = (int) m_PosX / Block.POWERUP_SIZE_X;
					j = (int) m_PosY / Block.POWERUP_SIZE_Y;

					if (k == (int)Directions.OBJECTDIR_Down)
						j++;
					
					if (k == (int)Directions.OBJECTDIR_Up)
						j--;
					
					if (k == (int)Directions.OBJECTDIR_Right)
						i++;

					if (k == (int)Directions.OBJECTDIR_Left)
						i--;

                    if (i >= 0 && i <= game.m_ActiveGameInfo.MAP_WIDTH-1 && j >= 0 && j <= game.m_ActiveGameInfo.MAP_HEIGHT-1)
                    { 
					    if (game.m_ActiveGameInfo.m_GameBoard.IsTileGasFilled(m, i, j))
					    {
						    ObjectType objtype = game.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, i, j);
						    // A bomb or power-up standing in gas takes 1001 damage, and the cloud
						    // on its tile is made to ignite on its own next Tick, which carries
						    // the fire onward.
						    if (objtype == ObjectType.Bomb || objtype == ObjectType.PowerUp)
						    {						
							    int objindex = game.m_ActiveGameInfo.m_GameBoard.GetTileIndex(m, i, j);

							    BaseObject pobj = game.m_ActiveGameInfo.m_ObjectManager.GetObject(objtype, objindex);
							    if (pobj != null)
							    {								
								    pobj.AddHealth(-1001.0f);
							    }

							    int g_index = game.m_ActiveGameInfo.m_GameBoard.GetGasIndex(m, i, j);
							    GasCloudObject go = (GasCloudObject)game.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.GasCloud, g_index);
							    MyAssert.assert(go != null);
							    
                                go.ForceIgnite();
						    }
                            else if ( (int)objtype == (int)ObjectType.Empty )
                            {
                                // An empty gassed tile gets a flame with life 1 that matches this
                                // cloud's animation and flip; once that tile reports a Flame, its
                                // own cloud ignites through the check above.
                                FlameObject f_add = (FlameObject)game.m_ActiveGameInfo.m_ObjectManager.AddFlame(i * Block.POWERUP_SIZE_X, j * Block.POWERUP_SIZE_Y, (int)m_PosZ);
							    if (f_add != null)
							    {
								    f_add.SetLife(1);
								    f_add.SetCurrentAnim(m_CurrentAnim);
                                    f_add.SetFlipHorizontal(m_FlipHorizontal);
							    }
                            }
					    }
                    }
				}

				i = (int) m_PosX / Block.POWERUP_SIZE_X;
				j = (int) m_PosY / Block.POWERUP_SIZE_Y;
			}
			else
			{
				if (game.m_ActiveGameInfo.m_RoundStarted)
				{					
				    // Time only builds up once the round has started, so gas stays where it is
				    // before then.
				    m_SpreadDelay += TimePassed;
				}

				if (m_SpreadDelay >= GAS_SPREAD_TIME)
				{
					// The delay is reset before spreading, so any clouds merged below receive a
					// delay of 0 and run in step with this one.
					m_SpreadDelay = 0;

					for (int k = 0; k < 4; k++)
                    {
						i = (int) m_PosX / Block.POWERUP_SIZE_X;
						j = (int) m_PosY / Block.POWERUP_SIZE_Y;

						if (k == (int)Directions.OBJECTDIR_Down)
							j++;
						
						if (k == (int)Directions.OBJECTDIR_Up)
							j--;
						
						if (k == (int)Directions.OBJECTDIR_Right)
							i++;

						if (k == (int)Directions.OBJECTDIR_Left)
							i--;

                        if (i >= 0 && i <= game.m_ActiveGameInfo.MAP_WIDTH - 1 && j >= 0 && j <= game.m_ActiveGameInfo.MAP_HEIGHT - 1)
                        {
						    int newz = game.QueryMap((int)m_PosZ);
						    MyAssert.assert(newz != -1);

                            if (newz != -1)
                            {

                                ObjectType otype = game.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(newz, i, j);

                                // Blocks and breakable blocks stop the gas; any other tile type
                                // can receive it.
                                if (otype != ObjectType.BreakableBlock && otype != ObjectType.Block)
                                {
                                    bool bGasFilled = game.m_ActiveGameInfo.m_GameBoard.IsTileGasFilled(newz, i, j);

                                    if (!bGasFilled)
                                    {
                                        GasCloudObject go = (GasCloudObject)game.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(i * Block.POWERUP_SIZE_X, j * Block.POWERUP_SIZE_Y, (int)m_PosZ, m_CloudID);
                                        if (go != null)
                                        {
                                            go.SetCurrentAnim(m_CurrentAnim);
                                            
                                            int newg_index = game.m_ActiveGameInfo.m_GameBoard.GetGasIndex(newz, i, j);
                                            int oldg_index = game.m_ActiveGameInfo.m_GameBoard.GetGasIndex(m, (int)m_PosX >> 4, (int)m_PosY >> 4);
                                            
                                            if (newg_index > oldg_index)
                                            {
                                                go.m_HACK_ignorenexttick = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int newg_index = game.m_ActiveGameInfo.m_GameBoard.GetGasIndex(newz, i, j);
                                        int cloudid = ((GasCloudObject)game.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.GasCloud, newg_index)).GetCloudID();
                                        if (cloudid != m_CloudID)
                                        {
                                            // To merge, every gas cloud slot up to MAX_BLOCKS is
                                            // scanned and each cloud with the other ID joins this
                                            // one; for example, clouds of ID 7 touched by cloud 3
                                            // all become 3 and take this cloud's spread delay.
                                            for (int k2 = 0; k2 < game.MAX_BLOCKS; ++k2)
                                            {
                                                GasCloudObject go = (GasCloudObject) game.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.GasCloud, k2);
                                                if (go != null && go.GetCloudID() == cloudid)
                                                {
                                                    go.SetCloudID(m_CloudID);
                                                    go.SetSpreadDelay(m_SpreadDelay);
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
