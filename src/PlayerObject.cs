/*
 * Drives a player character on a grid of 16-pixel tiles: reading input, moving with collision and
 * corner sliding, dropping bombs, gas and fluid, and burning, dying, reviving, riding elevators
 * and falling each frame. SetKeysHeld stores the input bits, ProcessKeys turns them into actions
 * and a call to MoveRelative, and Tick reads the tile under the player to apply fire, death,
 * power-up pickup, elevators and holes before handing over to base.Tick. Effects other machines
 * must see go out as message objects, each sent and then released with SAFE_REDUCEREFANDDELETE.
 * Checks of m_MachineNum against the active machine number keep owner-only work on the owning
 * machine, and m_GameClient keeps host-only work off clients. Tile coordinates come from pixels as
 * (pos + 8) >> 4, measured from the sprite's centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
	/// <summary>
	/// Base for every player kind; subclasses supply TickAI, while this class holds the shared
	/// movement, combat and network-message logic.
	/// </summary>
	public abstract class PlayerObject : BaseObject
	{
		/// <summary>
		/// Seconds of burning that SetOnFire grants outside Minefield; Tick also compares against
		/// TIMETOLIVE - 1, which is 4 seconds.
		/// </summary>
		private static int TIMETOLIVE = 5;

        protected Directions m_DirectionFaced = Directions.OBJECTDIR_Down;		// current direction facing

        public float m_WalkSpeed = 60.0f;
        public float m_WalkSpeedModifier = 1.0f;		// the higher this value, the faster the player moves

        /// <summary>
        /// Value of m_KeysHeld before the latest SetKeysHeld call; comparing the two gives press
        /// and release edges.
        /// </summary>
        protected uint m_LastKeysHeld = 0;
        protected uint m_KeysHeld = 0;

        protected Boolean m_MovementLocked = false;     // we use this for when the player is dying

        public Boolean m_VictoryAnimBouncedAtLeastOnce = false;

        /// <summary>
        /// Reset, which the constructor calls, sets this to 0, so the initializer here is
        /// overwritten before first use.
        /// </summary>
        protected float m_TimeToLive = TIMETOLIVE;

        protected Boolean m_OnElevator = false;         // this is only for mp clients - so they don't glitch when they are on an elevator	
        protected Boolean m_Falling = false;

        protected int m_PlayerNum = 0;

        public int m_Team = -1;				// the team the player is on, or -1 in a free for all
        public int m_MachineNum = -2;		// the machine that the player is playing on.  This is a 1 based index into the activegameinfo skus	
        public int m_ControllerNum = -1;	// if the player is on the host, this specifies which controller num he's playing on
        public int m_Color = 0;	// the color the player is wearing	

        public string m_GamerTag;	// the players gamertag
        public string m_Name;		// the players dashboard name
        public string m_NameToDisplay;  // either m_Name or the gamertag

        public int m_Wins = 0;	// how many wins the player has in the match
        public int m_Power = 1; // how big your gas cloud is
        public int m_NumBombs = 1; // how many bombs the character can handle at once
        public int m_NumGas = 0; // how many gasclouds the player has fired

        /// <summary>
        /// Reset and each bomb drop set this to m_Power * 2 + 1 (3 at the default power of 1), so
        /// the initializer of 5 is replaced.
        /// </summary>
        public int m_NumFluidLeft = 5; // when in fluid mode, the number of fluid tiles we have to burn

        public bool m_DroppingFluid = false; // is the player holding down to drop the fluid

        public bool m_Dead = false; // so we only handle his death once

        public Boolean m_IsAGhost = false;
        public float m_GhostTranparency = 0.0f;

        public float m_TimeWithoutGasAsGhost = 0.0f;

        /// <summary>
        /// Set when the player catches fire or drops a power-up while burning. The host clears it
        /// on a tile change, so it blocks picking up, or dropping a second, power-up on the same
        /// tile.
        /// </summary>
        private bool m_DroppedPowerUpOnThisTile = false;

        /// <summary>
        /// Kept so a new death sound can stop the previous one instead of overlapping it.
        /// </summary>
        private Cue m_DeathSoundCue = null;

        /// <summary>
        /// Per-frame decision hook that each subclass implements.
        /// </summary>
        public abstract void TickAI(float TimePassed);

        //--------------------------------------------------------------------------------------------
        public PlayerObject()
        {
            // The constructor sets the identity fields (player, machine, controller, team, colour,
            // wins), which Reset never touches, so they persist across rounds while Reset rebuilds
            // per-round state.
            m_DoubleResSprites = true;
            m_PlayerNum = 0;
            m_MachineNum = -2;
            m_Color = 0;
            m_Wins = 0;
            m_Team = -1;
            m_ControllerNum = -1;
            m_DeathSoundCue = null;

            m_VictoryAnimBouncedAtLeastOnce = false;
            
            Reset();
        }

        public override void Reset()
        {
            // Base state is reset first, then the player-specific values are layered on top of it.
            base.Reset();

            m_OnElevator = false;
            m_Falling = false;

            m_DirectionFaced = Directions.OBJECTDIR_Down;
            // Animation 3 is idle; elsewhere the code uses 0 for dying, 1 for killed, 2 for
            // victory, 4 for walking and 5 for running on fire.
            m_CurrentAnim = 3;	// idle
            m_Type = ObjectType.Player;
            m_WalkSpeed = 60;
            m_WalkSpeedModifier = 1.0f;
            // Five 60ths of a second per animation frame, the pace used by every animation here
            // except running on fire.
            m_AnimSpeed = (1.0f / 60.0f) * 5;
            m_MovementLocked = false;

            m_TimeToLive = 0.0f;

            m_LastKeysHeld = 0;
            m_KeysHeld = 0;
            m_Power = 1;
            m_NumBombs = 1;
            // Fluid budget follows power: power 1 gives 3, power 2 gives 5.
            m_NumFluidLeft = (m_Power * 2 + 1);
            m_NumGas = 0;

            m_DroppingFluid = false;

            m_Dead = false;

            m_IsAGhost = false;

            LevelLayouts.MovePlayerToStartingPosition(this);

            m_DroppedPowerUpOnThisTile = false;
        }

        /// <summary>
        /// Position is saved because Reset moves the player to a starting spot; it is restored
        /// after Reset so the ghost appears where the player was.
        /// </summary>
        public void SetAsGhost()
        {
            float x = QueryPosX ();
            float y = QueryPosY ();
            float z = QueryPosZ ();
            
            Reset ();
                        
            // With zero bombs the bomb-count check in ProcessKeys always fails, so ghosts act only
            // through gas.
            m_NumBombs = 0;
            m_Power = 0;

            m_IsAGhost = true;
            m_GhostTranparency = 0.0f;

            MoveAbs(x, y);
            SetPosZ(z);

            m_WalkSpeed = 30; // make him move at half-speed as a ghost

            // Negative health with m_IsAGhost set keeps the ghost out of the burning and death
            // branch in Tick, which requires a non-ghost.
            m_Health = -1.0f; // no death anims for ghosts
        }

        public float GetTimeToLive()
        {
            return m_TimeToLive;
        }

        /// <summary>
        /// Converts remaining burn time to tiles at 0.2 seconds each, for example 5 seconds gives
        /// 25 tiles.
        /// </summary>
        public float QueryNumTilesPlayerCanRunOnFire ()
        {
            return m_TimeToLive / 0.2f;    // 0.2 seconds on each tile
        }

        public void SetOnFire()
        {
            // Ghosts cannot burn.
            if (m_IsAGhost) {
                return;
            }

            Boolean set_on_fire = false;

            // Outside Minefield the player gets the dying animation and TIMETOLIVE seconds. Tick
            // then waits for the animation to end and revives them as a burning runner, and the
            // flag also suppresses a power-up drop or pickup on this tile.
            if (@global.m_ActiveGameInfo.m_GameType != GameType.Minefield) {
				m_Health = -1;
				m_TimeToLive = TIMETOLIVE;
				m_MovementLocked = true;
				m_AnimSpeed = (1.0f / 60.0f) * 5;
				m_CurrentAnim = 0;	// dying
				m_Frame = 0;
				m_Delay = 0.0f;

				if (m_DeathSoundCue != null)
				{
					SoundPlayer.Stop(m_DeathSoundCue);
				}

				m_DeathSoundCue = SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Death);

                m_DroppedPowerUpOnThisTile = true;

                set_on_fire = true;
            } else {
                // don't deal with the death animations... just set it up to instantly die

                m_Health = -1;

                // In Minefield the time to live is zero and the killed animation starts, so Tick
                // goes straight to its death branch with no burning phase.
                m_TimeToLive = 0.0f;
                m_MovementLocked = true;

                m_AnimSpeed = (1.0f / 60.0f) * 5;
                m_CurrentAnim = 1;	// killed
                m_Frame = 0;
                m_Delay = 0.0f;

                set_on_fire = true;
            }

            // Both branches above set set_on_fire, so the vibration below runs whenever its own
            // conditions hold.
            if (set_on_fire)
            {
                // Only a real controller on this machine, outside replays, gets vibration.
                if (m_ControllerNum != -1 && !@global.m_ActiveGameInfo.m_InReplayMode)
                {
                    if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
                    {
                        // Each physical pad can serve two players: controller number 5 means pad
                        // 2, second seat. A lone player on the pad gets both intensity arguments;
                        // otherwise seat 0 gets only the first and seat 1 only the second.
                        int true_controller_num = m_ControllerNum / 2;
                        int true_player_num = m_ControllerNum % 2;

                        if (KeyInput.CountPlayersOnController(true_controller_num) == 1)
                        {
                            Program.game.m_VibrationManager.AddVibration(true_controller_num, 0.2f, 1.0f, 1.0f);
                        }
                        else
                        {
                            if (true_player_num == 0)
                            {
                                Program.game.m_VibrationManager.AddVibration(true_controller_num, 0.2f, 1.0f, 0.0f);
                            }
                            else
                            {
                                Program.game.m_VibrationManager.AddVibration(true_controller_num, 0.2f, 0.0f, 1.0f);
                            }
                        }
                    }
                }
            }
        }

        public override void
	    Tick(float TimePassed)
        {		
            // Objects marked for deletion are skipped entirely, including base.Tick.
            if (m_ToBeDeleted) {
                return;
            }
            // Any non-positive health is pinned to -1, so later checks against 0 and 1 agree.
            if (m_Health <= 0.0f)
            {
                m_Health = -1;
            }

            Int32 xx, yy, last_xx, last_yy;

            //---------------------------------------------
            // figure out what type of tile we are on top of...
            //
            int map = @global.QueryMap((int)m_PosZ);
            // Adding 8 selects the tile under the sprite's centre: x = 23 gives 31 >> 4 = 1, while
            // x = 24 gives 32 >> 4 = 2.
            xx = ((int) m_PosX + 8) >> 4;
            yy = ((int) m_PosY + 8) >> 4;
            last_xx = ((int)m_LastX + 8) >> 4;
            last_yy = ((int)m_LastY + 8) >> 4;

            // A ghost fades in at 16 units per second up to 80, reaching the cap after 5 seconds.
            if (m_IsAGhost)
            {
                SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Ghost);

                m_GhostTranparency += TimePassed * 16;
                if (m_GhostTranparency > 80.0f)
                {
                    m_GhostTranparency = 80.0f;
                }

                // This timer counts only while the ghost holds no gas. After 5 empty seconds on a
                // valid tile it sends a Gas grab message for its own tile, the same message used
                // for picking up power-ups.
                m_TimeWithoutGasAsGhost += TimePassed;
                if (m_NumGas > 0) {
                    m_TimeWithoutGasAsGhost = 0.0f;
                }

                if (@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, xx, yy) && m_TimeWithoutGasAsGhost > 5.0f) {
                    m_TimeWithoutGasAsGhost = 0.0f;
                    
                    MessageGrabPowerUp msg = new MessageGrabPowerUp();

                    msg.map = map;
                    msg.tx = xx;
                    msg.ty = yy;
                    msg.player = m_PlayerNum;

                    msg.powerup = Convert.ToByte(PowerType.Gas);
                    msg.Send();

                    msg.SAFE_REDUCEREFANDDELETE(msg);
                }
            }

            ObjectType oe = ObjectType.None;

            // Only the owning machine records walked-on tiles; Minefield marking in ProcessKeys
            // refuses tiles recorded here.
            if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
            {
                @global.m_ActiveGameInfo.m_GameBoard.SetTileHasBeenWalkedOn(map, xx, yy, true);
            }

			if (m_CurrentAnim == 2)	// victory
			{
				int num_frames_in_anim = m_TI.numAnimFrames[m_CurrentAnim];

			}
			else
			{
				// A victory is checked only for living, non-ghost players (not dying, killed or on
				// fire) and only more than a second into the round. The win sound is a shared
				// global cue, so only the first winner starts it.
				if (@global.m_ActiveGameInfo.m_RoundStarted && m_CurrentAnim != 1 && m_CurrentAnim != 0 && 
					m_CurrentAnim != 5  && !m_IsAGhost)
				{
					if (GameTypes.CheckWinConditions() && @global.m_ActiveGameInfo.m_TimeSinceRoundStarted > 1.0f)
					{
                        m_AnimSpeed = (1.0f / 60.0f) * 5;
						m_MovementLocked = true;
						m_CurrentAnim = 2;	// victory
						m_Frame = 0;
						m_Delay = 0.0f;

						if (@global.m_WinSoundCue == null)
						{
							@global.m_WinSoundCue = SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Win);
						}
					}
				}
			}

			// Without a map at this height, a burning player's timer still counts down but is held
			// at 0.01, so death waits until a map is reached.
			if (map == -1)
			{
                if (m_Health < 1)
				{
					m_TimeToLive -= TimePassed;

					if (m_TimeToLive <= 0.0f)
					{
						m_TimeToLive = 0.01f;
					}
				}
			}
			else
			{
				// now see if any power ups that are on this tile...
				m_OnElevator = false;

				oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);

                // Only a living player on its owning machine decides whether it has been set on
                // fire.
                if (m_Health > 0 && m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
                {
                    // see if a player is set on fire by somebody...
                    Boolean set_on_fire = false;

					if (@global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
					{
						if (@global.m_ActiveGameInfo.m_GameBoard.IsTileMined(map, xx, yy))
						{
							// A mined tile kills only once its vanish time has run out; the tile
							// coordinates travel with the message.
							if (@global.m_ActiveGameInfo.m_GameBoard.GetTimeBeforeMineVanishes(map, xx, yy) <= 0.0f)
							{
								MessageSetOnFire msg = new MessageSetOnFire();

								msg.player = m_PlayerNum;
								msg.map = map;
								msg.tx = xx;
								msg.ty = yy;

								msg.Send();

								msg.SAFE_REDUCEREFANDDELETE(msg);
							}
						}
					}
					else
					{
						// Touching a burning runner (animation 5) lights this player. Every axis
						// must be under 8 pixels apart after truncation, so a distance of 7.9
						// counts. The all-zero-difference test skips this player's own entry.
						for (int idx = 0; idx < @global.MAX_PLAYERS; idx++)
						{
							if (@global.m_ActiveGameInfo.m_Players[idx] != null)
							{
								if (@global.m_ActiveGameInfo.m_Players[idx].QueryCurrentAnim() == 5)
								{
									float diffx = m_PosX - @global.m_ActiveGameInfo.m_Players[idx].QueryPosX();
									float diffy = m_PosY - @global.m_ActiveGameInfo.m_Players[idx].QueryPosY();
									float diffz = m_PosZ - @global.m_ActiveGameInfo.m_Players[idx].QueryPosZ();

									if (diffx != 0 || diffy != 0 || diffz != 0)
									{
										Int32 absx = Math.Abs((int)diffx);
										Int32 absy = Math.Abs((int)diffy);
										Int32 absz = Math.Abs((int)diffz);

										if (absx < 8 &&
											absy < 8 &&
											absz < 8)
										{
											set_on_fire = true;
										}
									}
								}
							}
						}

						if (oe == ObjectType.Flame)
						{
							set_on_fire = true;
						}

						if (oe == ObjectType.Bomb)
						{
							BaseObject bo = @global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, xx, yy);

                            // A bomb tile burns only when its object uses the explosion tile info;
                            // an unexploded bomb is harmless.
                            if (bo != null && bo.QueryTileInfo().TIType == CBombExplodeTI.TI.TIType)
							{
								set_on_fire = true;
							}
						}

						// A movement-locked player (dying, killed or victorious) is not re-lit.
						if (set_on_fire && !m_MovementLocked)
						{
							MessageSetOnFire msg = new MessageSetOnFire();

							msg.player = m_PlayerNum;

							msg.Send();

							msg.SAFE_REDUCEREFANDDELETE(msg);
						}
					}
                }

                // Burning or dead non-ghosts: a positive time to live means burning, zero or less
                // means dead.
                if (m_Health < 1 && !m_IsAGhost)
                {
					if (m_TimeToLive > 0)
					{
                        // drop a power-up on the tile I just left while I'm burning...
                        if (@global.m_ActiveGameInfo.m_DropPowerupsOn)
                        {
                            // A burning player leaving a tile may drop a power-up behind. The tile
                            // left must have no elevator and no object, none may have been dropped
                            // there yet, and a 1-in-2 roll must pass.
                            if (last_xx != xx || last_yy != yy) // I'm moving around
                                if (!@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile (map, last_xx, last_yy, false))    // not on the elevator
                                if (@global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, last_xx, last_yy) == ObjectType.None)    // nothing on this tile
                                    if (!m_DroppedPowerUpOnThisTile)    // we haven't dropped one yet
                                    if (@global.m_ActiveGameInfo.m_Rand.Next (2) == 0) {    // randomly drop one
                                        PowerType power_to_drop = PowerType.None;

                                        // A second coin flip picks whether bombs or gas is
                                        // preferred, falling back to the other when the preferred
                                        // count is zero; with both at zero nothing drops.
                                        if (@global.m_ActiveGameInfo.m_Rand.Next(2) == 1)
                                        {
                                            if (m_NumBombs >= 1)
                                            {
                                                power_to_drop = PowerType.Bomb;
                                            }
                                            else if (m_Power >= 1)
                                            {
                                                power_to_drop = PowerType.Gas;
                                            }
                                        }
                                        else
                                        {
                                            if (m_Power >= 1)
                                            {
                                                power_to_drop = PowerType.Gas;
                                            }
                                            else if (m_NumBombs >= 1)
                                            {
                                                power_to_drop = PowerType.Bomb;
                                            }
                                        }

                                        if (power_to_drop != PowerType.None)
                                        {
                                            // Only the host sends the drop, but every machine sets
                                            // the flag so the same tile is not tried again.
                                            if (!@global.m_ActiveGameInfo.m_GameClient)
                                            {
                                                MessageDropPowerUp msg = new MessageDropPowerUp();
                                                msg.map = map;
                                                msg.tx = last_xx;
                                                msg.ty = last_yy;
                                                msg.player = m_PlayerNum;
                                                msg.powerup = Convert.ToByte(power_to_drop);

                                                msg.Send();

                                                msg.SAFE_REDUCEREFANDDELETE(msg);
                                            }

                                            m_DroppedPowerUpOnThisTile = true;
                                        }
                                    }
                        }

						// A revived runner crossing flames after at least one second of burning
						// (time to live below 4) is re-ignited. The huge value stops the countdown
						// from ending before the set-on-fire message is handled.
						if (!m_MovementLocked && oe == ObjectType.Flame && m_TimeToLive < (TIMETOLIVE - 1))
						{    
							// keep us on fire
							m_TimeToLive = 999999.0f;

							MessageSetOnFire msg = new MessageSetOnFire();

							msg.player = m_PlayerNum;	

							msg.Send();

							msg.SAFE_REDUCEREFANDDELETE(msg);
						}
						else
						{
                            int num_frames_in_anim = m_TI.numAnimFrames[m_CurrentAnim] - 1;

							// While the dying animation plays the timer is held at 0.01, so the
							// player cannot die before the revival check.
							m_TimeToLive -= TimePassed;

                            if (m_MovementLocked && m_TimeToLive <= 0.0f)
                            {
                                m_TimeToLive = 0.01f;
                            }

							// start the revival anim
							if (m_MovementLocked)
							{
								// Revival waits for the last frame, with the frame delay within
								// one 60th of a second of the next step. It then unlocks movement
								// at speed 75 with slower frames (eight 60ths).
								if (m_Frame == num_frames_in_anim && m_Delay >= (m_AnimSpeed - ((1.0f / 60.0f) * 1)))
								{
									m_MovementLocked = false;
									m_WalkSpeed = 75;
									m_AnimSpeed = (1.0f / 60.0f) * 8;
									m_CurrentAnim = 5;	// running on fire
									m_Frame = 0;
									m_Delay = 0.0f;
								}
							}
						}
					}
					else
					{
						// it's dead...
						if (!m_MovementLocked)
						{
							m_MovementLocked = true;
							m_AnimSpeed = (1.0f / 60.0f) * 5;
							m_CurrentAnim = 1;	// killed
							m_Frame = 0;
							m_Delay = 0.0f;
						}
						else
						{
							// wait till his sprite is finished.
							if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
							{
								if (m_Frame == (m_TI.numAnimFrames[m_CurrentAnim] - 1) && m_Delay >= (m_AnimSpeed - ((1.0f / 60.0f) * 1)))
								{
									MessagePlayerDead msg = new MessagePlayerDead();

									msg.player = m_PlayerNum;
                                    msg.wasghost = m_IsAGhost ? 1 : 0;

									msg.Send();

									msg.SAFE_REDUCEREFANDDELETE(msg);
								}
							}
						}
					}
				}
				else
				{
					// Living players and ghosts switch between idle and walking from whether the
					// position changed, except during victory.
					if (m_CurrentAnim != 2)	// victory
					{
						if (m_LastX != m_PosX || m_LastY != m_PosY)
						{
							if (m_CurrentAnim != 4)	// walking
							{
								// Setting the delay to a full frame period makes the walk
								// animation advance on the next update instead of waiting a frame.
								m_Delay = m_AnimSpeed;	// start up the anim instantly, then have it settle from then on
							}

							// make the player stand still if the round hasn't started yet
							if (@global.m_ActiveGameInfo.m_RoundStarted == false)
							{
								m_CurrentAnim = 3;	// idle
							}
							else
							{
								m_CurrentAnim = 4;	// walking
							}
						}
						else
						{
							m_CurrentAnim = 3;	// idle
						}
					}
				}

				// The host sends a grab for any power-up under the player unless the flag is set.
				// A client just clears the power-up tile locally.
				if (@global.m_ActiveGameInfo.m_GameClient == false)
				{
					if (ChangedTileThisFrame() == true)
					{
						m_DroppedPowerUpOnThisTile = false;
					}

					if (m_DroppedPowerUpOnThisTile == false && @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy) == ObjectType.PowerUp)
					{
						PowerUpObject puo = (PowerUpObject)@global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, xx, yy);

						PowerType p = puo.QueryPowerType();

						MessageGrabPowerUp msg = new MessageGrabPowerUp();

						msg.map = map;
						msg.tx = xx;
						msg.ty = yy;
						msg.player = m_PlayerNum;

						msg.powerup = Convert.ToByte(p);
						msg.Send();

						msg.SAFE_REDUCEREFANDDELETE(msg);
					}
				}
				else
				{
					if (m_DroppedPowerUpOnThisTile == false && @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy) == ObjectType.PowerUp)
					{
						@global.m_ActiveGameInfo.m_GameBoard.ClearTile(true, map, xx, yy);
					}
				}

                // now see if we bumped into any sub-tile stuff on this tile.
                if (m_IsAGhost == false && @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy) == ObjectType.BreakableBlock)
                {
                    BaseObject bo = @global.m_ActiveGameInfo.m_GameBoard.GetTileObject(map, xx, yy);

                    if (bo != null)
                    {
                        bo.AddHealth(-1001);    // trigger the player bump
                    }
                }
			}

			// Sort us to the front
			m_OverrideSortPos = 9999;

			// The first elevator on the player's tile is found across all groups. Unpaired groups
			// use only slot 0, and eonum keeps the group index for the move message.
			if (m_Dead == false)
			{
				// Handle any elevators
				ElevatorObject eo = null;

				int eonum = -1;

				for (int gnum = 0; gnum < @global.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; gnum++)
				{
					for (int enum2 = 0; enum2 < 2; enum2++)
					{
						if (@global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[gnum].isapair == false && enum2 > 0)
						{
							continue;
						}

						ElevatorObject elo = @global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[gnum].elevators[enum2];

						if (elo.QueryOnSameTile(xx, yy))
						{
							eo = elo;
							eonum = gnum;

							break;
						}
					}

					if (eo != null)
					{
						break;
					}
				}

				if (eo != null)
				{
					Int32 eoz = eo.QueryPosZ();

					// Start the elevator moving
					if (@global.m_ActiveGameInfo.m_GameClient == false)
					{
						if (m_PosZ == eoz && eo.IsElevatorReadyToMove())
						{
							MessageMoveElevator msg = new MessageMoveElevator();

							msg.ElevatorGroup = eonum;
							// The move time is given in round time plus ELEVATORDELAY, so every
							// machine can schedule the same moment.
							msg.TimeToMove = @global.m_ActiveGameInfo.m_TimeSinceRoundStarted + ElevatorObject.ELEVATORDELAY;
							msg.Send();

							msg.SAFE_REDUCEREFANDDELETE(msg);
						}
					}

					// Move us if we're going down
					if (m_PosZ > eoz)
					{
						m_PosZ -= 10;

						if (m_PosZ < eoz)
						{
							m_PosZ = eoz;
						}

						if (m_PosZ != 0 && m_PosZ != @global.LEVEL2_Z)
						{
							m_PosX = (Int32)xx << 4;
							m_PosY = (Int32)yy << 4;
						}
					}

					// Lock us onto the elevator
					if (m_OnElevator || Math.Abs((Int32)m_PosZ - eoz) < 20)
					{
						m_OnElevator = true;

						m_PosZ = eoz;

						if (m_PosZ != 0 && m_PosZ != @global.LEVEL2_Z)
						{
							m_PosX = (Int32)xx << 4;
							m_PosY = (Int32)yy << 4;
						}
					}
				}
			}
			//
			//---------------------------------------------

			if (m_PosZ == @global.LEVEL2_Z)
			{
				m_Falling = false;
			}

			//---------------------------------------------
			// now see if we're falling
			//
			Boolean is_hole = false;

			// Only the owning machine tests for holes, and only when a map exists at this height.
			if (map != -1)    // prevent a crash
				if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
				{
					is_hole = @global.m_ActiveGameInfo.m_GameBoard.IsTileAHole(map, xx, yy);
				}

			// A fall drops 10 units per tick and keeps the player snapped to the tile's top-left
			// corner.
			if (is_hole || m_Falling)
			{
				m_Falling = true;
				m_PosZ -= 10;

				m_PosX = (Int32)xx << 4;
				m_PosY = (Int32)yy << 4;
			}

			// Below LEVEL2_Z one more unit is lost per tick, so a fall through a hole sinks 11 per
			// tick until height 0 stops it.
			if (m_PosZ < @global.LEVEL2_Z)
			{
				m_PosZ--;
				if (m_OnElevator == false)
				{
					m_Falling = true;
				}
			}

			if (m_PosZ <= 0)
			{
				m_PosZ = 0;
				m_Falling = false;
			}
			//
			//---------------------------------------------



			base.Tick(TimePassed);
		}

		//--------------------------------------------------------------------------------------------
		public void SetPlayerNum(int player)
		{
			m_PlayerNum = player;
		}

		//--------------------------------------------------------------------------------------------
		public int QueryPlayerNum()
		{
			return m_PlayerNum;
		}

		//--------------------------------------------------------------------------------------------
		public void SetPlayerTeam(int team)
		{
			m_Team = team;
		}

		//--------------------------------------------------------------------------------------------
		public int QueryPlayerTeam()
		{
			return m_Team;
		}

		//--------------------------------------------------------------------------------------------
		public void SendMovePacket(int playernum)
		{
			// Sends position, height and keys to the host; the player number comes from the
			// argument rather than m_PlayerNum.
			MessagePlayerMove msg = new MessagePlayerMove();

			msg.player = playernum;
			msg.x = m_PosX;
			msg.y = m_PosY;
			msg.z = m_PosZ;
			msg.keys = m_KeysHeld;

			msg.SendToHost();

			msg.SAFE_REDUCEREFANDDELETE(msg);
		}

		//--------------------------------------------------------------------------------------------
		public void SetKeysHeld(uint keys)
		{
			// Passes -1 for both touch coordinates, which this method does not read.
			SetKeysHeld(keys, -1, -1);
		}

        public void SetKeysHeld(uint keys, int touchx, int touchy)
        {
            m_LastKeysHeld = m_KeysHeld;

            // Only the bits in this mask pass through from the raw keys.
            m_KeysHeld = keys & 491762u;

            // For a player with no controller number, bit 1 of the raw keys is copied through.
            if (m_ControllerNum == -1)
            {
                if ((keys & 1u) > 0)
                {
                    m_KeysHeld |= 1u;
                }
            }
            else
            {
                if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
                {
                    // Several buttons held on the local controller (bits 512, 256, 1 and 2) all
                    // become bit 2, and new presses of 2048 or 1024 become bit 2048; these are the
                    // action bits ProcessKeys reads.
                    if ((KeyInput.keysHeld(m_ControllerNum) & 512u) > 0 || (KeyInput.keysHeld(m_ControllerNum) & 256u) > 0 || (KeyInput.keysHeld(m_ControllerNum) & 1u) > 0 || (KeyInput.keysHeld(m_ControllerNum) & 2u) > 0)
                    {
                        m_KeysHeld |= 2u;
                    }

                    if ((KeyInput.keysDown(m_ControllerNum) & 2048u) > 0 || (KeyInput.keysDown(m_ControllerNum) & 1024u) > 0)
                    {
                        m_KeysHeld |= 2048u;
                    }
                }
            }
        }

		public void ProcessKeys(float TimePassed)
		{
			if (m_ToBeDeleted)
			{
				return;
			}

			// Locked players (dying, killed, victorious) neither act nor move.
			if (m_MovementLocked == true)
			{
				return;
			}

            Boolean mark = false;
            
            Single mrshdely = 0.0f;   // mines remote control handheld delta x and y
			Single mrshdelx = 0.0f;

			// Speed times modifier times frame time: 60 * 1 * (1/60) moves one pixel per frame.
			// Right overrides left and down overrides up, since the later checks assign last.
			Single MoveDelta = m_WalkSpeed * m_WalkSpeedModifier * TimePassed;

			if ((m_KeysHeld & 32u) != 0)	// left
			{
				mrshdelx = -MoveDelta;
			}

			if ((m_KeysHeld & 16u) != 0)	// right
			{
				mrshdelx = MoveDelta;
			}

			if ((m_KeysHeld & 64u) != 0)	// up
			{
				mrshdely = -MoveDelta;
			}

			if ((m_KeysHeld & 128u) != 0)	// down
			{
				mrshdely = MoveDelta;
			}

			// In Minefield these four bits pick an adjacent tile. Any of them sets mark, which
			// cancels movement for this call.
			if (@global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
			{
				int dx = 0;
				int dy = 0;

				if ((m_KeysHeld & 131072u) != 0)
				{
					dy = -1;
				}

				if ((m_KeysHeld & 262144u) != 0)
				{
					dy = 1;
				}

				if ((m_KeysHeld & 65536u) != 0)
				{
					dx = -1;
				}

				if ((m_KeysHeld & 32768u) != 0)
				{
					dx = 1;
				}
				
				if (dx != 0 || dy != 0)
				{
					mark = true;

					int map = @global.QueryMap((int)m_PosZ);

					// On a fresh press of bit 2048, the mark on the neighbouring tile is toggled.
					// At (40, 20) the player is on tile (3, 1), so dy = -1 targets (3, 0).
					if (((m_LastKeysHeld & 2048u) == 0) && ((m_KeysHeld & 2048u) != 0))
					{
						if (map != -1)
						{
							int xx = ((int)m_PosX + 8) >> 4;
							int yy = ((int)m_PosY + 8) >> 4;

							xx = xx + dx;
							yy = yy + dy;

							if (@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, xx, yy))
							{
								MessageMarkAsMine msg = new MessageMarkAsMine();

								msg.player = m_PlayerNum;

								msg.tx = xx;
								msg.ty = yy;
								msg.map = map;

								if (@global.m_ActiveGameInfo.m_GameBoard.IsTileMarkedAsMine(map, xx, yy))
								{
									msg.mark = false;
								}
								else
								{
									msg.mark = true;
								}

								// A walked-on tile cannot gain a mark, though an existing mark can
								// still be removed.
								if (msg.mark == true && @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkedOn(map, xx, yy))
								{
									// can't mark this tile, it's been walked on
								}
								else
								{
									msg.Send();

									msg.SAFE_REDUCEREFANDDELETE(msg);
								}
							}

							// With a map present the call ends here, so no gas, bomb or movement
							// follows a mark attempt.
							return;
						}
					}
				}
			}

			if (m_MovementLocked == false)
			{
				if (m_CurrentAnim == 3 || m_CurrentAnim == 4)	// idle or walking
				{
					// Gas fires on every call while bit 2048 is held and gas remains, and only on
					// the owning machine.
					if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber && m_NumGas > 0 && (m_KeysHeld & 2048u) != 0)
					{
						if (!m_IsAGhost)
						{
							m_NumGas -= 1;
						}

						int map;

						map = @global.QueryMap((int)m_PosZ);

						if (map != -1)
						{
							MessageGasCloud msg = new MessageGasCloud();

							msg.player = m_PlayerNum;

							msg.tx = ((int)m_PosX + 8) >> 4;
							msg.ty = ((int)m_PosY + 8) >> 4;
							msg.map = map;

							// A ghost's power comes from the m_NumGas of the m_Players entry at
							// its player number, capped at 3, and then this player's gas is
							// cleared. A living player loses one gas and fires power 1.
							if (m_IsAGhost)
							{
								msg.power = @global.m_ActiveGameInfo.m_Players[msg.player].m_NumGas;

								if (msg.power > 3)
								{
									msg.power = 3;
								}

								m_NumGas = 0;
							}
							else
							{
								msg.power = 1;
							}

							msg.Send();

							msg.SAFE_REDUCEREFANDDELETE(msg);
						}
					}

					// In Normal fluid mode, holding bit 2 with bombs left in hand starts a fluid
					// trail. The first tick refills the budget; later ticks paint the current
					// tile.
					if (@global.m_ActiveGameInfo.m_FluidModeOn && @global.m_ActiveGameInfo.m_GameType == GameType.Normal)
					{
						if ((m_KeysHeld & 2u) != 0)	// the player is holding the bomb button
						{
							int numbombsonmap = (int)@global.m_ActiveGameInfo.m_ObjectManager.CountBombsByPlayer(m_PlayerNum);

							if (numbombsonmap < m_NumBombs)
							{
								// if we've let go of the button, start making fluid again
								if (m_DroppingFluid == false)
								{
									// give the player fluid tiles based on his power
									m_NumFluidLeft = (m_Power * 2 + 1);

									m_DroppingFluid = true;
								}
								else
								{
									// Painting stops at 2 left: power 1 (3) paints one tile, power
									// 2 (5) paints three. Already-filled tiles and elevator tiles
									// cost nothing.
									if (m_NumFluidLeft > 2)
									{
										int map;

										map = @global.QueryMap((int)m_PosZ);

										if (map != -1)
										{
											int xx = ((int)m_PosX + 8) >> 4;
											int yy = ((int)m_PosY + 8) >> 4;

											if (!@global.m_ActiveGameInfo.m_GameBoard.IsTileFluidFilled(map, xx, yy))
											{
												if (!@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(map, xx, yy, true))
												{
													@global.m_ActiveGameInfo.m_GameBoard.SetTileFluid(map, xx, yy, true);

													m_NumFluidLeft--;
												}
											}
										}
									}
								}
							}
						}
						else
						{
							m_DroppingFluid = false;
						}
					}

					if (m_MachineNum == @global.m_ActiveGameInfo.m_MachineNumber)
					{
						Boolean properbuttonpressed = false;

						if (@global.m_ActiveGameInfo.m_FluidModeOn && @global.m_ActiveGameInfo.m_GameType == GameType.Normal)
						{
							// In fluid mode a bomb falls when bit 2 is released or while bit 1 is
							// held. Otherwise it needs a fresh press of bit 2 or bit 1.
							if ((((m_LastKeysHeld & 2u) != 0) && ((m_KeysHeld & 2u) == 0)) || (m_KeysHeld & 1u) > 0)
							{
								properbuttonpressed = true;
							}
						}
						else if ((m_KeysHeld & 2u) > 0 && (m_LastKeysHeld & 2u) == 0)
						{
							properbuttonpressed = true;
						}
						else if ((m_KeysHeld & 1u) > 0 && (m_LastKeysHeld & 1u) == 0)
						{
							properbuttonpressed = true;
						}

						if (properbuttonpressed)
						{
							// Drop a bomb
							m_DroppingFluid = false;

							int numbombsonmap = (int)@global.m_ActiveGameInfo.m_ObjectManager.CountBombsByPlayer(m_PlayerNum);
	
							// The bomb limit counts this player's bombs already on the map, and
							// the tile must be empty.
							if (numbombsonmap < m_NumBombs)
							{
								int map = @global.QueryMap((int)m_PosZ);

								if (map != -1)
								{
									int xx = ((int)m_PosX + 8) >> 4;
									int yy = ((int)m_PosY + 8) >> 4;

									ObjectType to = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);

									if (to == ObjectType.None)
									{
										// Create the bomb
										BombObject bo = (BombObject)@global.m_ActiveGameInfo.m_ObjectManager.AddBomb((Int32)m_PosX + 8, (Int32)m_PosY + 8, (Int32)m_PosZ, true);

										if (bo != null)
										{
											bo.SetPlayer(m_PlayerNum);

											// Tell the host we dropped a bomb...
											MessageRequestBomb msg = new MessageRequestBomb();

											msg.player = m_PlayerNum;

											msg.tx = ((int)m_PosX + 8) >> 4;
											msg.ty = ((int)m_PosY + 8) >> 4;
											msg.map = map;
											// The range is read before the fluid budget is
											// refilled, so it reflects the fluid left over from
											// this trail.
											msg.range = (Int32)GetPowerInBomb();

											msg.SendToHost();

											msg.SAFE_REDUCEREFANDDELETE(msg);

											m_NumFluidLeft = (m_Power * 2 + 1);
										}
									}
								}
							}
						}
					}

				}
			}

			// Movement is skipped only when a Minefield direction bit was held.
			if (mark == false)
			{
				MoveRelative(mrshdelx, mrshdely);
			}
		}

		//--------------------------------------------------------------------------------------------
		// returns the strength of a bomb we'll drop
		//--------------------------------------------------------------------------------------------
		public int GetPowerInBomb()
		{
			// An empty budget still gives range 1; otherwise half the remaining fluid rounded
			// down, so an untouched power 2 budget of 5 gives 2 and a budget of 2 gives 1.
			if (m_NumFluidLeft == 0)
			{
				return 1;
			}

			return (m_NumFluidLeft / 2);
		}

		//--------------------------------------------------------------------------------------------
		public uint GetKeysHeld()
		{
			return m_KeysHeld;
		}

		//--------------------------------------------------------------------------------------------
		public override void MoveAbs(float x, float y)
		{
			// After the base move, the arrival tile is recorded as walked on, just as Tick does
			// for the owning machine.
			base.MoveAbs(x, y);

			int map = @global.QueryMap((int)m_PosZ);
			int xx = ((int)m_PosX + 8) >> 4;
			int yy = ((int)m_PosY + 8) >> 4;

			@global.m_ActiveGameInfo.m_GameBoard.SetTileHasBeenWalkedOn(map, xx, yy, true);
		}

		//--------------------------------------------------------------------------------------------
		// this moves us assuming our sprite is the same size as the game tile
		// shrinks down the x,y components if one of them collided with something to provide "sliding"
		public override void MoveRelative(float x, float y)
		{
			// Last position is updated even when no move happens, so Tick and QueryDirectionFaced
			// see zero motion.
			m_LastX = m_PosX;
			m_LastY = m_PosY;

			if (x == 0 && y == 0)
			{
				return;
			}

			int map = @global.QueryMap((int)m_PosZ);

			if (map == -1)
			{
				return;
			}

			float tmpx = m_PosX;
			float tmpy = m_PosY;

			// Each axis that would take the 16-pixel sprite (right and bottom edge at +15) off the
			// map is cancelled.
			if ((tmpx + x) < 0)
				x = 0;

			if ((tmpx + x + 15) >= (@global.m_ActiveGameInfo.MAP_WIDTH * @global.TILE_WIDTH))
				x = 0;

			if ((tmpy + y) < 0)
				y = 0;

			if ((tmpy + y + 15) >= (@global.m_ActiveGameInfo.MAP_HEIGHT * @global.TILE_HEIGHT))
				y = 0;

			//---------------------------------------------
			// unrelated optimization to keep from having to run another integer divide when checking 
			// whether a player has walked into another tile or not

			Int32 last_xx = ((int)m_PosX + 8) >> 4;
			Int32 last_yy = ((int)m_PosY + 8) >> 4;
			//
			//---------------------------------------------

			float abs_dir = Math.Abs(x);

			// The larger component, capped at 1, becomes the nudge size for corner sliding.
			// Absolute values are never negative.
			if (abs_dir < Math.Abs(y))
			{
				abs_dir = Math.Abs(y);
			}

			if (abs_dir > 1)
			{
				abs_dir = 1;
			}
			else if (abs_dir < -1)
			{
				abs_dir = -1;
			}

		int leewayinpixels = 1;

		// Tries the full move, then x alone, then y alone, keeping whichever fits first.
		if (!CheckIfObjectFits(map, (Int32)(tmpx + x), (Int32)(tmpy + y)))
		{
			if (x == 0 || (!CheckIfObjectFits(map, (Int32)(tmpx + x), (Int32)tmpy)))
			{
				if (y == 0 || (!CheckIfObjectFits(map, (Int32)tmpx, (Int32)(tmpy + y))))
				{
					// When neither axis fits, a sideways push toward the open row lets the player
					// slide round corners. The push happens only if the player is at least one
					// pixel off the grid; x is then used only as a one-tile offset and zeroed.
					if (x != 0)
					{
						Int32 abs_diff_x = (Int32)m_PosY % 16;

						if (Math.Abs(abs_diff_x) >= leewayinpixels)
						{
							if (x < 0)
							{
								x = -1;
							}
							else
							{
								x = 1;
							}

							// Rows under the sprite's top and bottom edges. At y = 20 moving
							// right, the centre and top row are 1 and the bottom row 2. If (next
							// column, row 2) is blocked the push is upward, toward row 1.
							Int32 stay_on_same_square1_y = (Int32)tmpy >> 4;
							Int32 stay_on_same_square2_y = (Int32)(tmpy + 16) >> 4;

							if (CheckIfTileIsFree(map, last_xx + (Int32)x, last_yy))
							{
								if (!CheckIfTileIsFree(map, last_xx + (Int32)x, stay_on_same_square1_y))
								{
									y = abs_dir;
								}
								else if (!CheckIfTileIsFree(map, last_xx + (Int32)x, stay_on_same_square2_y))
								{
									y = -abs_dir;
								}
							}
							else
							{
								if (CheckIfTileIsFree(map, last_xx + (Int32)x, stay_on_same_square1_y))
								{
									y = -abs_dir;
								}
								else if (CheckIfTileIsFree(map, last_xx + (Int32)x, stay_on_same_square2_y))
								{
									y = abs_dir;
								}
							}
						}

						x = 0;
					}
					else if (y != 0)
					{
						// Same sliding rule for vertical movement, pushing left or right toward
						// the open column.
						Int32 abs_diff_y = (Int32)m_PosX % 16;

						if (Math.Abs(abs_diff_y) >= leewayinpixels)
						{
							if (y < 0)
							{
								y = -1;
							}
							else
							{
								y = 1;
							}

							Int32 stay_on_same_square1_x = (Int32)tmpx >> 4;
							Int32 stay_on_same_square2_x = (Int32)(tmpx + 16) >> 4;

							if (CheckIfTileIsFree(map, last_xx, last_yy + (Int32)y))
							{
								if (!CheckIfTileIsFree(map, stay_on_same_square1_x, last_yy + (Int32)y))
								{
									x = abs_dir;
								}
								else if (!CheckIfTileIsFree(map, stay_on_same_square2_x, last_yy + (Int32)y))
								{
									x = -abs_dir;
								}
							}
							else
							{
								if (CheckIfTileIsFree(map, stay_on_same_square1_x, last_yy + (Int32)y))
								{
									x = -abs_dir;
								}
								else if (CheckIfTileIsFree(map, stay_on_same_square2_x, last_yy + (Int32)y))
								{
									x = abs_dir;
								}
							}
						}

						y = 0;
					}
				}
				else
				{
					x = 0;
				}
			}
			else
			{
				y = 0;
			}
		}

		// The nudged move gets a final fit check and is dropped if it still collides.
		if (!CheckIfObjectFits(map, (Int32)(tmpx + x), (Int32)(tmpy + y)))
		{
			x = 0;
			y = 0;
		}

		// For non-ghosts, entering a new centre tile is refused if the target tile or either axis
		// neighbour holds a bomb, fake bomb or mine marker. A bomb already under the player is
		// never checked, so the player can walk off it.
		if (m_IsAGhost == false)
		{
			Int32 new_xx = last_xx;
			Int32 new_yy = last_yy;

			if ((((Int32)(tmpx + x) + 8) >> 4) != new_xx || (((Int32)(tmpy + y) + 8) >> 4) != new_yy)
			{
				if (x > 0)
				{
					new_xx++;
				}

				if (x < 0)
				{
					new_xx--;
				}

				if (y > 0)
				{
					new_yy++;
				}

				if (y < 0)
				{
					new_yy--;
				}

				if (new_xx >= 0 && new_xx < @global.m_ActiveGameInfo.MAP_WIDTH &&
					new_yy >= 0 && new_yy < @global.m_ActiveGameInfo.MAP_HEIGHT)
				{
					ObjectType oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, new_xx, new_yy);

					Boolean minemarker = @global.m_ActiveGameInfo.m_GameBoard.IsTileMarkedAsMine(map, new_xx, new_yy);

					if (oe == ObjectType.Bomb || oe == ObjectType.FakeBomb || minemarker)
					{
						return;
					}
				}

				if (new_yy != last_yy && last_xx >= 0 && last_xx < @global.m_ActiveGameInfo.MAP_WIDTH &&
					new_yy >= 0 && new_yy < @global.m_ActiveGameInfo.MAP_HEIGHT)
				{
					ObjectType oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, last_xx, new_yy);

					Boolean minemarker = @global.m_ActiveGameInfo.m_GameBoard.IsTileMarkedAsMine(map, last_xx, new_yy);

					if (oe == ObjectType.Bomb || oe == ObjectType.FakeBomb || minemarker)
					{
						return;
					}
				}

				if (new_xx != last_xx &&
					new_xx >= 0 && new_xx < @global.m_ActiveGameInfo.MAP_WIDTH &&
					last_yy >= 0 && last_yy < @global.m_ActiveGameInfo.MAP_HEIGHT)
				{
					ObjectType oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, new_xx, last_yy);

					Boolean minemarker = @global.m_ActiveGameInfo.m_GameBoard.IsTileMarkedAsMine(map, new_xx, last_yy);

					if (oe == ObjectType.Bomb || oe == ObjectType.FakeBomb || minemarker)
					{
						return;
					}
				}
			}
		}

		// Position is committed only after every check above has passed.
		m_PosX = tmpx + x;
		m_PosY = tmpy + y;
		}

		//--------------------------------------------------------------------------------------------
		public Boolean CheckIfTileIsFree(int map, int tx, int ty)
		{
			// Off-map tiles count as blocked.
			if (tx < 0 || tx >= @global.m_ActiveGameInfo.MAP_WIDTH)
			{
				return false;
			}

			if (ty < 0 || ty >= @global.m_ActiveGameInfo.MAP_HEIGHT)
			{
				return false;
			}

			ObjectType oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			Boolean walkable = @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, tx, ty);

			// Ghosts pass through breakable blocks; this check comes before the walkable test, so
			// such tiles are free to ghosts even when not walkable.
			if (m_IsAGhost)
			{
				if (oe == ObjectType.BreakableBlock)
				{
					return true;
				}
			}

			if (walkable == false)
			{
				return false;
			}

			// Bombs, fake bombs, flames, power-ups and gas count as free here, because the sliding
			// logic treats them as open; MoveRelative blocks bombs separately.
			switch (oe)
			{
				case ObjectType.Bomb:
				case ObjectType.FakeBomb:
				case ObjectType.None:
				case ObjectType.Flame:
				case ObjectType.PowerUp:
				case ObjectType.GasCloud:

					break;

				default:

					return false;
			}

			return true;
		}

		//--------------------------------------------------------------------------------------------
		// This tells us, based on our current sprite size, whether
		// an object at the sent in coordinates will fit on me without colliding with
		// something on the map
		//--------------------------------------------------------------------------------------------
		public Boolean CheckIfObjectFits(int map, Int32 x, Int32 y)
		{
			// Callers must reject the -1 no-map value before calling.
			MyAssert.assert(map >= 0 && map < @global.m_ActiveGameInfo.NUM_MAPS);

			Int32 xx, yy;

			ObjectType oe;
			Boolean walkable = false;

			// we make our move a bit less than the entire size of the
			// tile since we'll cut off the corners on all sides.

			xx = (x) >> 4;			// which tile are we in
			yy = (y) >> 4;

			if (xx < 0 || xx >= @global.m_ActiveGameInfo.MAP_WIDTH)
			{
				return false;
			}

			if (yy < 0 || yy >= @global.m_ActiveGameInfo.MAP_HEIGHT)
			{
				return false;
			}

			oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);
			walkable = @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, xx, yy);

			if (walkable == false)
			{
				return false;
			}

			if (m_IsAGhost == false)
			{
				if (oe == ObjectType.BreakableBlock)
				{
					return false;
				}
			}

			xx = (x + 15) >> 4;			// which tile are we in
			yy = (y + 15) >> 4;

			if (xx < 0 || xx >= @global.m_ActiveGameInfo.MAP_WIDTH)
			{
				return false;
			}

			if (yy < 0 || yy >= @global.m_ActiveGameInfo.MAP_HEIGHT)
			{
				return false;
			}

			oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);
			walkable = @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, xx, yy);

			if (walkable == false)
			{
				return false;
			}

			if (m_IsAGhost == false)
			{
				if (oe == ObjectType.BreakableBlock)
				{
					return false;
				}
			}

			xx = (x + 15) >> 4;			// which tile are we in
			yy = (y) >> 4;

			if (xx < 0 || xx >= @global.m_ActiveGameInfo.MAP_WIDTH)
			{
				return false;
			}

			if (yy < 0 || yy >= @global.m_ActiveGameInfo.MAP_HEIGHT)
			{
				return false;
			}

			oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);
			walkable = @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, xx, yy);

			if (walkable == false)
			{
				return false;
			}

			if (m_IsAGhost == false)
			{
				if (oe == ObjectType.BreakableBlock)
				{
					return false;
				}
			}

			xx = (x) >> 4;			// which tile are we in
			yy = (y + 15) >> 4;

			if (xx < 0 || xx >= @global.m_ActiveGameInfo.MAP_WIDTH)
			{
				return false;
			}

			if (yy < 0 || yy >= @global.m_ActiveGameInfo.MAP_HEIGHT)
			{
				return false;
			}

			oe = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, xx, yy);
			walkable = @global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, xx, yy);

			if (walkable == false)
			{
				return false;
			}

			if (m_IsAGhost == false)
			{
				if (oe == ObjectType.BreakableBlock)
				{
					return false;
				}
			}

			return true;
		}

		//--------------------------------------------------------------------------------------------
		// Returns which direction the object is facing...
		//--------------------------------------------------------------------------------------------
		public Directions QueryDirectionFaced()
		{
			// Before the round and while locked the player always faces down.
			if (@global.m_ActiveGameInfo.m_RoundStarted == false)
			{
				// always face down before the round starts
					return Directions.OBJECTDIR_Down;
			}

			if (m_MovementLocked)
			{
				return Directions.OBJECTDIR_Down;
			}

			// Direction comes from last frame's motion; the differences are last minus current, so
			// a negative dx means moving right.
			float dx = m_LastX - m_PosX;
			float dy = m_LastY - m_PosY;

			// The dominant axis wins, and ties go to the vertical axis. With no movement the
			// previously stored direction is kept.
			if (Math.Abs(dx) > Math.Abs(dy))
			{
				if (dx < 0)
				{
					m_DirectionFaced = Directions.OBJECTDIR_Right;
				}
				else
				{
					m_DirectionFaced = Directions.OBJECTDIR_Left;
				}
			}
			else
			{
				if (dy > 0)
				{
					m_DirectionFaced = Directions.OBJECTDIR_Up;
				}
				else if (dy < 0)
				{
					m_DirectionFaced = Directions.OBJECTDIR_Down;
				}
			}

			return m_DirectionFaced;
		}

		//--------------------------------------------------------------------------------------------
		// we override this so that dead players don't draw
		//--------------------------------------------------------------------------------------------
		public override
	    void DrawSprite(TilesInfo TI, Int32 scrx, Int32 scry, Directions dirfaced,
					 Int32 screen, float sortposy, Int32 frame, Int32 lastseenanim)
		{
			// Players flagged m_Dead skip drawing entirely.
			if (m_Dead)
			{
				return;
			}

			base.DrawSprite(TI, scrx, scry, dirfaced, screen, sortposy, frame, lastseenanim);
		}

		//--------------------------------------------------------------------------------------------
		// Updates the unique gamertag and dashboard name
		//--------------------------------------------------------------------------------------------
		public void UpdateNameAndGamertag(string name, string gamertag)
		{
			m_GamerTag = gamertag;
			m_Name = name;

			// now figure out what to display...
			m_NameToDisplay = m_Name;
			// An empty dashboard name falls back to the gamertag with "(x)" appended. A null name
			// is not equal to "", so it stays as the display name.
			if (m_NameToDisplay == "")
			{
				m_NameToDisplay = m_GamerTag;
				m_NameToDisplay += "(x)";
			}
		}
		
	}
}
