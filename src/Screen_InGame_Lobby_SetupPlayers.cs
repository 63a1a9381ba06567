/*
 * Runs the lobby screen where up to eight player spots are filled, emptied, given teams and given
 * AI skill levels. Menu entries form two columns of four, and each handler remaps a menu index to
 * a player slot so that the left column holds even slots and the right column odd ones. Only the
 * AI skill is changed locally. Add and team requests go to the host through SendToHost, while
 * removals and AI name changes go out with Send, and each message is released afterwards. Draw
 * shows the button hints and one arrow per connected gamepad beside its selected spot.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;

namespace CymeVan
{
    // player selecting bomberman screen
    class Screen_InGame_Lobby_SetupPlayers : MenuScreen
    {
        /// <summary>
        /// Left-column entries (indices 0 to 3) handle only right, which moves the cursor to index
        /// + 4. Right-column entries (4 to 7) handle only left, which moves it back by 4.
        /// </summary>
        public Screen_InGame_Lobby_SetupPlayers()
        {
        	// turn off this feature for now
			m_LockStepAllFourInputs = false;
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
	        m_Position.Y = 100;

			// setup entries - spread out when drawn
			AddMenuEntry("Spot 1", AddPlayerPressed, null, RightPressed, ".....");
			AddMenuEntry("Spot 2", AddPlayerPressed, null, RightPressed, ".....");
			AddMenuEntry("Spot 3", AddPlayerPressed, null, RightPressed, ".....");
			AddMenuEntry("Spot 4", AddPlayerPressed, null, RightPressed, ".....");
			AddMenuEntry("Spot 5", AddPlayerPressed, LeftPressed, null, ".....");
			AddMenuEntry("Spot 6", AddPlayerPressed, LeftPressed, null, ".....");
			AddMenuEntry("Spot 7", AddPlayerPressed, LeftPressed, null, ".....");
			AddMenuEntry("Spot 8", AddPlayerPressed, LeftPressed, null, ".....");
		}

		public override void LoadContent()
		{
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

        /// <summary>
        /// Runs after the base menu handling for all four pads, where selectedEntry[controller] is
        /// the entry that pad's cursor is on. LT/RT skill changes and X add/remove work only
        /// offline or on the game server. LB/RB team changes pass through for anyone and are
        /// filtered inside ChangeTeamDirection.
        /// </summary>
        public override void HandleInput(InputState input)
        {
			base.HandleInput(input);

			for (int controller = 0; controller < 4; controller++)
			{
				if (input.Menu_ButtonLT[controller])
				{
					if (!global.m_ActiveGameInfo.m_OnlineMatch || global.m_ActiveGameInfo.m_GameServer)
					{
						Lobby_ChangeAI(selectedEntry[controller], -1);
					}
				}

				if (input.Menu_ButtonRT[controller])
				{
					if (!global.m_ActiveGameInfo.m_OnlineMatch || global.m_ActiveGameInfo.m_GameServer)
					{
						Lobby_ChangeAI(selectedEntry[controller], 1);
					}
				}

				if (input.Menu_ButtonLB[controller])
				{
					ChangeTeamDirection(selectedEntry[controller], -1);
				}

				if (input.Menu_ButtonRB[controller])
				{
					ChangeTeamDirection(selectedEntry[controller], 1);
				}

				if (input.Menu_ButtonX[controller])
				{
					if (!global.m_ActiveGameInfo.m_OnlineMatch || global.m_ActiveGameInfo.m_GameServer)
					{
						// Uses the same index-to-slot remap as AddPlayerPressed; controller -1
						// adds a player with no pad, matching the Add/Remove an AI hint.
						int player = selectedEntry[controller];

						if (player == 1)
						{
							player = 2;
						}
						else if (player == 2)
						{
							player = 4;
						}
						else if (player == 3)
						{
							player = 6;
						}
						else if (player == 4)
						{
							player = 1;
						}
						else if (player == 5)
						{
							player = 3;
						}
						else if (player == 6)
						{
							player = 5;
						}

						if (global.m_ActiveGameInfo.m_PlayersActive[player])
						{
							Lobby_RemovePlayer(-1, player);
						}
						else
						{
							Lobby_AddPlayer(-1, player);
						}
					}
				}
			}
		}

        /// <summary>
        /// The cursor stays within 0 to 7 because only right-column entries register this handler,
        /// and only left-column entries register RightPressed.
        /// </summary>
        void LeftPressed(object sender, MenuInputEventArgs e)
        {
            selectedEntry[e.controller] -= 4;
        }
        
        void RightPressed(object sender, MenuInputEventArgs e)
        {
            selectedEntry[e.controller] += 4;
        }

		/// <summary>
		/// Toggles a spot. Menu indices map to slots as 0 to 0, 1 to 2, 2 to 4, 3 to 6, 4 to 1, 5
		/// to 3, 6 to 5 and 7 to 7, so Spot 6 (index 5) is slot 3. An occupied slot is removed and
		/// an empty one is added for this pad.
		/// </summary>
		void AddPlayerPressed(object sender, MenuInputEventArgs e)
		{
            int player = e.menuoptionindex;

			if (player == 1)
			{
				player = 2;
			}
			else if (player == 2)
			{
				player = 4;
			}
			else if (player == 3)
			{
				player = 6;
			}
			else if (player == 4)
			{
				player = 1;
			}
			else if (player == 5)
			{
				player = 3;
			}
			else if (player == 6)
			{
				player = 5;
			}

			if (global.m_ActiveGameInfo.m_PlayersActive[player])
			{
				Lobby_RemovePlayer(e.controller, player);
			}
			else
			{
				Lobby_AddPlayer(e.controller, player);
			}
		}

		// -1 or 1
		void ChangeTeamDirection(int player, int direction)
		{
			// Receives the raw menu index and remaps it to a slot, as the other handlers do.
			if (player == 1)
			{
				player = 2;
			}
			else if (player == 2)
			{
				player = 4;
			}
			else if (player == 3)
			{
				player = 6;
			}
			else if (player == 4)
			{
				player = 1;
			}
			else if (player == 5)
			{
				player = 3;
			}
			else if (player == 6)
			{
				player = 5;
			}

			// no one there yet?
			if (global.m_ActiveGameInfo.m_Players[player] == null)
			{
				return;
			}

			// not your player?
			if (global.m_ActiveGameInfo.m_Players[player].m_MachineNum != global.m_ActiveGameInfo.m_MachineNumber)
			{
				return;
			}

			// In a team game the current team steps by direction and wraps, so stepping past
			// MAX_TEAMS - 1 gives 0 and stepping below 0 gives MAX_TEAMS - 1. Outside team games
			// the raw direction, -1 or 1, is sent as newteam, which the Draw hint labels as
			// changing look.
			int teamnum = -1;
			if (global.m_ActiveGameInfo.m_TeamGame)
			{
				if (teamnum == -1)
				{
					teamnum = global.m_ActiveGameInfo.m_Players[player].QueryPlayerTeam() + direction;
				}

				if (teamnum >= global.MAX_TEAMS)
				{
					teamnum = 0;
				}
				if (teamnum < 0)
				{
					teamnum = global.MAX_TEAMS - 1;
				}
			}
			else
			{
				teamnum = direction;
			}

			// tell everyone we changed our team!
			MessageRequestChangeTeam msg = new MessageRequestChangeTeam();
			msg.player = player;
			msg.newteam = teamnum;
			// Goes to the host as a request; the player's team is not changed locally here.
			msg.SendToHost();
			msg.SAFE_REDUCEREFANDDELETE(msg);
		}

		/// <summary>
		/// Each pad owns two controller numbers, 2c and 2c+1, so one pad can add at most two local
		/// players. For example, pad 1 checks 2 and 3: if 2 is taken the new player gets 3, and if
		/// both are taken nothing is sent. If only 2c+1 is taken, first stays false and the new
		/// player gets 2c. With controller -1 the check is skipped.
		/// </summary>
		protected void Lobby_AddPlayer(int controller, int position)
		{
			// already have two from this controller
			int player = controller*2;
			int found = 0;
			bool first = false;

			if (controller != -1)
			{
				for (int i=0; i<global.MAX_PLAYERS; i++)
				{
					if (global.m_ActiveGameInfo.m_Players[i] != null)
					{
						if ((global.m_ActiveGameInfo.m_Players[i].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber) &&
							(global.m_ActiveGameInfo.m_Players[i].m_ControllerNum == player))
						{
							found++;
							first = true;
						}
						if ((global.m_ActiveGameInfo.m_Players[i].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber) &&
							(global.m_ActiveGameInfo.m_Players[i].m_ControllerNum == player + 1))
						{
							found++;
						}
					}
				}

				if (found >= 2)
				{
					return;
				}
			}

			// want to add two for same person?
			if (first)
			{
				player++;
			}

            string gamertag = global.FindGamertagOfFirstSignedInGamer();
            // The name is built before the -1 override below, so with controller -1 it receives
            // controller -1 and player -2.
            string name = global.CreateUniqueNameForPlayer(controller, player);

            // players added without a controller get none
            if (controller == -1)
            {
                player = -1;
            }

            // send a message to people
            MessageAddPlayer msg = new MessageAddPlayer();
            msg.gamertag = gamertag;
            msg.name = name;
            msg.controllernum = player;
            // 255 equals MessageAddPlayer.NO_TEAM, and position is the remapped slot narrowed to a
            // byte.
            msg.team = 255;
            msg.position = (byte)position;
            msg.machinenumber = global.m_ActiveGameInfo.m_MachineNumber;
            msg.SendToHost();
            msg.SAFE_REDUCEREFANDDELETE(msg);
		}

		/// <summary>
		/// Takes a slot that is already remapped. Only this machine's players can be removed, and
		/// because MessagePlayerLeft sets forward, Send delivers it to all gamers even from a
		/// client.
		/// </summary>
		protected void Lobby_RemovePlayer(int controller, int playernum)
		{
			// cannot remove if no person there!
			if (global.m_ActiveGameInfo.m_Players[playernum] == null)
			{
				return;
			}

			// cannot remove a player that belongs elsewhere!
			if (global.m_ActiveGameInfo.m_Players[playernum].m_MachineNum != global.m_ActiveGameInfo.m_MachineNumber)
			{
				return;
			}

			// send a message to people
			MessagePlayerLeft msg = new MessagePlayerLeft();
			msg.player = playernum;
			msg.Send();
			msg.SAFE_REDUCEREFANDDELETE(msg);
		}

		/// <summary>
		/// Ignores empty slots and players whose m_AIOn is false. The skill steps through AIType
		/// and wraps at the Easy and Hard bounds, so Hard + 1 becomes Easy and Easy - 1 becomes
		/// Hard. The change is applied locally first, then broadcast as a MessageChangeName whose
		/// name is the skill label.
		/// </summary>
		protected void Lobby_ChangeAI(int playernum, int direction)
		{
			if (playernum == 1)
			{
				playernum = 2;
			}
			else if (playernum == 2)
			{
				playernum = 4;
			}
			else if (playernum == 3)
			{
				playernum = 6;
			}
			else if (playernum == 4)
			{
				playernum = 1;
			}
			else if (playernum == 5)
			{
				playernum = 3;
			}
			else if (playernum == 6)
			{
				playernum = 5;
			}

			if (global.m_ActiveGameInfo.m_Players[playernum] == null ||
			    !global.m_ActiveGameInfo.m_Players[playernum].m_AIOn)
			{
				return;
			}

			AIType current = global.m_ActiveGameInfo.m_Players[playernum].GetAIType();

            // direction of change
            current += direction;

			if (current > AIType.Hard)
			{
				current = AIType.Easy;
			}
			if (current < AIType.Easy)
			{
				current = AIType.Hard;
			}

			global.m_ActiveGameInfo.m_Players[playernum].ChangeAIType(current);

			// tell everyone about new AI type!
			MessageChangeName msg = new MessageChangeName();
			msg.player = playernum;
			msg.name = QueryAITypeString(current); 
			msg.gamertag = global.FindGamertagOfFirstSignedInGamer();
			msg.Send();
			msg.SAFE_REDUCEREFANDDELETE(msg);

		}

		/// <summary>
		/// Maps each skill to its display label; any other value fails the assert and yields an
		/// empty string.
		/// </summary>
		protected string QueryAITypeString(AIType type)
        {
			switch (type)
            {
				case AIType.Easy:
					return "AI - Easy";

				case AIType.Medium:
					return "AI - Normal";

				case AIType.Hard:
					return "AI - Hard";
            }

			MyAssert.assert(false);
			return "";
		}

		protected override void OnCancel()
        {
			ExitScreen();
		}

		public override void Draw(GameTime gameTime)
        {
			ScreenManager.SpriteBatch.Begin();
			Vector2 pos = new Vector2(500, 460);
			pos.Y = ScreenManager.DrawMenuBackground(1.3f, 1.3f, 128, 0.0f, 200);
			pos.Y += 15;
			ScreenManager.SpriteBatch.End();

			global.m_StringBuilder.Length = 0;
			global.m_StringBuilder.Append("!$A! Add/Remove player");
			ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);

            // The AI hint appears only in Bomberman games on the host machine.
            if (global.m_ActiveGameInfo.m_GameType == GameType.Bomberman)
            {
                if (global.m_ActiveGameInfo.m_HostMachine)
                {
                    pos.Y += 40;
                    global.m_StringBuilder.Length = 0;
                    global.m_StringBuilder.Append("!$X! Add/Remove an AI");
                    ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                }
            }

			// The LB/RB hint appears in team games or while free spots remain; its label is drawn
			// 75 to the right and X is restored afterwards.
			if (global.m_ActiveGameInfo.m_TeamGame || global.m_ActiveGameInfo.GetNumPlayers() < global.MAX_PLAYERS)
			{
                pos.Y += 40;
                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("!$LB! !$RB!");
                ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                pos.X += 75;
                pos.Y -= 5;
                global.m_StringBuilder.Length = 0;
                if (global.m_ActiveGameInfo.m_TeamGame)
                {
                    global.m_StringBuilder.Append("     Switch teams");
                }
                else
                {
                    global.m_StringBuilder.Append("     Change look");
                }
                ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                pos.X -= 75;
			}

			// The LT/RT hint appears only once at least one AI player exists.
			if ( global.m_ActiveGameInfo.GetNumAIPlayers() > 0 )
			{
                pos.Y += 40;
                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("!$LT! !$RT!");
                ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                pos.X += 20;
                pos.Y += 0;
                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("     Change AI Skill");
                ScreenManager.DrawTextWithSymbols(pos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                pos.X -= 20;
			}

			// draw an arrow over each player, position it relative to where they are
			ScreenManager.SpriteBatch.Begin();
			// Draws one arrow per connected pad. Left-column arrows sit near the left edge and
			// right-column arrows are measured back from (MAP_WIDTH + 1) * 16 times DSSCALE, each
			// offset 30 per pad so they don't overlap. Rows are 180 apart from y 50, so pad 2 on
			// entry 5 is at row 1, y 230, x = xoffset * DSSCALE - 80. With a single map, arrows
			// move 15 toward the middle.
			for (int controller = 0; controller < 4; controller++)
			{
				int player = selectedEntry[controller];

				if (GamePad.GetState((PlayerIndex)controller).IsConnected)
				{
                    int xoffset = (global.m_ActiveGameInfo.MAP_WIDTH + 1) * 16;

                    if (player >= 4)
                    {
                        pos = new Vector2(xoffset * global.DSSCALE - controller * 30 - 20 , 50 + 180 * (player % 4));
                        if (global.m_ActiveGameInfo.NUM_MAPS == 1)
                        {
                            pos.X -= 15;
                        }
                    }
                    else
                    {
                        pos = new Vector2(controller * 30 - 10, 50 + 180 * player);
                        if (global.m_ActiveGameInfo.NUM_MAPS == 1)
                        {
                            pos.X += 15;
                        }
                    }
					// Positions are computed in unscaled units, then scaled by SCALE and shifted
					// into the play area.
					pos *= global.SCALE;
					pos.X += global.PLAYAREA_X;
					pos.Y += global.PLAYAREA_Y;

					// The source cell is 30 by 100, chosen by pad number across, with the top row
					// for left-column cursors and the row 100 lower for right-column ones.
					Rectangle rect = new Rectangle(controller % 4 * 30, 0, 30, 100);
					if (selectedEntry[controller] >= 4)
					{
						rect.Y += 100;
					}
					ScreenManager.SpriteBatch.Draw(Program.game.m_LobbyMenuArrows, pos.ToInt(), rect, Color.White);
				}
			}
			ScreenManager.SpriteBatch.End();
		}
    }
}
