/*
 * Applies incoming network messages to the shared game state in global.m_ActiveGameInfo, and
 * builds the replies. Machines that are not clients (m_GameClient false) act as the host. They
 * handle requests such as ADDPLAYER, REQUESTBOMB, REQUESTCHANGETEAM and REQUESTGAMESTATE, then
 * broadcast the result as PLAYERJOINED, DROPBOMB, CHANGETEAM or PLAYERLEFT messages, which have
 * their own cases in ProcessMessages. Player colors come from the shared m_RandomColors pool. A
 * value below 1000 is a free color, and adding 1000 marks it taken, so value % 1000 is always the
 * color itself. Every message built here is released with SAFE_REDUCEREFANDDELETE right after it
 * is sent.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CymeVan
{
/// <summary>
/// Holds no state of its own: every method reads and writes global.m_ActiveGameInfo, so an active
/// game must already be set up before any of them is called.
/// </summary>
public static class BombMessages 	
{
	
	/// <summary>
	/// Turns a gamer's departure into PLAYERLEFT messages, one per slot whose m_GamerTag matches;
	/// the slot itself is only torn down when RemovePlayer handles that message.
	/// </summary>
	public static void GamerLeftGame(string gamertag)
	{
		// Only the host announces departures, so clients return without sending anything.
		if (global.m_ActiveGameInfo.m_GameClient)
			return;
		
		// The loop does not stop at the first match, so a gamertag that owns several slots (for
		// example several local controllers) gets one PLAYERLEFT per slot.
		for (int i=0;i<global.MAX_PLAYERS;i++)
		{
			if (global.m_ActiveGameInfo.m_Players[i] != null &&
                global.m_ActiveGameInfo.m_Players[i].m_GamerTag == gamertag)
			{
				MessagePlayerLeft message = new MessagePlayerLeft();
				message.player = i;
				message.Send();
				message.SAFE_REDUCEREFANDDELETE(message);
			}
		}
	}

	/// <summary>
	/// Handles PLAYERLEFT for a slot index already checked by the caller. It marks the player for
	/// deletion, returns its color to the pool on the host, and frees the slot at once only for a
	/// lobby AI; any other player stays in the array, marked, until the GAMESTATE cleanup removes
	/// it.
	/// </summary>
	public static void RemovePlayer(int playernum)
	{
		// an empty slot, or one already removed, has nobody left to remove
		if (global.m_ActiveGameInfo.m_Players[playernum] == null)
			return;

		// tell the whole world this player is gone
		global.m_ActiveGameInfo.m_Players[playernum].MarkToBeDeleted();

        // Only the host owns the color pool. For example, if a leaving player has color 6 and the
        // pool holds 1006, that entry drops back to 6 and becomes free again.
        if (!global.m_ActiveGameInfo.m_GameClient)
        {
			int playercolor = global.m_ActiveGameInfo.m_Players[playernum].m_Color;
            // turn the color back on so someone else can use it
            for(int i=0;i<global.NUM_PLAYER_LOOKS;i++)
            {
				// Comparing modulo 1000 matches the color whether or not its entry is currently
				// marked taken; the assert expects it to be taken.
				if (global.m_ActiveGameInfo.m_RandomColors[i] % 1000 == playercolor)
                {
					MyAssert.assert(global.m_ActiveGameInfo.m_RandomColors[i] >= 1000);
					global.m_ActiveGameInfo.m_RandomColors[i] -= 1000;
                }
            }
        }


		// Lobby AIs are cleared outright so their slot can be reused by the next ADDPLAYER. During
		// a round, or for human players, the marked object stays until GAMESTATE processing.
		if (!global.m_ActiveGameInfo.m_RoundStarted &&
			global.m_ActiveGameInfo.m_Players[playernum].m_AIOn)
		{
			global.m_ActiveGameInfo.m_PlayersActive[playernum] = false;
            global.m_ActiveGameInfo.m_Players[playernum] = null;
		}
	}

    /// <summary>
    /// Asks for one AI to leave by broadcasting PLAYERLEFT for the first live AI slot; it does
    /// nothing when no such slot exists.
    /// </summary>
    public static void RemoveAIPlayer()
    {
		for (int i = 0; i < global.MAX_PLAYERS; i++)
		{
            // An AI is recognized by controller number -1. Slots already marked for deletion are
            // skipped, so calling this twice before the first removal is processed picks two
            // different AIs.
            if (global.m_ActiveGameInfo.m_Players[i] != null &&
                !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted() &&
                global.m_ActiveGameInfo.m_Players[i].m_ControllerNum == -1)
			{
				// whip up a new message to get a particular player number deleted;
				MessagePlayerLeft message = new MessagePlayerLeft();
				message.player = i;
				message.Send();
				message.SAFE_REDUCEREFANDDELETE(message);
				// Returning here limits the call to a single removal.
				return;
			}
        }
    }

	/* returns the team with the most people on it other than the largest team */
	public static int FindSecondLargestTeam()
	{
		// Counts occupied slots per team, finds the fullest team, then returns the fullest of the
		// rest. For example, counts {3,1,2} give maxteam 0 and then return team 2.
		int i;
		int[] teamcounts = new int[global.MAX_TEAMS];
        int secondlargestteam = 0;

		for(i=0;i<global.MAX_TEAMS;i++)
        {
			teamcounts[i] = 0;
        }

		// Team numbers from QueryPlayerTeam are used directly as indexes into teamcounts.
		for(i=0;i<global.MAX_PLAYERS;i++)
        {
			if (global.m_ActiveGameInfo.m_Players[i] != null)
            {
				int teamnum = global.m_ActiveGameInfo.m_Players[i].QueryPlayerTeam();
				teamcounts[teamnum]++;
            }
        }

		// The strict comparison keeps the lowest index on ties, and when all counts are zero
		// maxteam stays 0.
		int maxteam = 0,currentmax=0;
		for(i=0;i<global.MAX_TEAMS;i++)
        {
			if (teamcounts[i] > currentmax)
            {
				maxteam = i;
				currentmax = teamcounts[i];
            }
        }
		// Starting at -1 lets an empty team be chosen. With no players at all, team 1 is returned
		// (team 0 when MAX_TEAMS is 1, since the loop then finds nothing and the default 0 stays).
		// Ties again go to the lowest index, so {2,2} returns team 1.
		int highest = -1;
		for(i=0;i<global.MAX_TEAMS;i++)
        {
			if (teamcounts[i] > highest && i != maxteam)
            {
				secondlargestteam = i;
				highest = teamcounts[i];
            }
        }
		return secondlargestteam;
	}

	/// <summary>
	/// Guards every array index taken from a message's player field before it is used on m_Players
	/// or m_PlayersActive.
	/// </summary>
	private static bool IsValidPlayerIndex(int player)
	{
		return player >= 0 && player < global.MAX_PLAYERS;
	}

	/// <summary>
	/// Range check for team numbers from messages, used before a team indexes m_TeamScores or is
	/// applied with SetPlayerTeam.
	/// </summary>
	private static bool IsValidTeam(int team)
	{
		return team >= 0 && team < global.MAX_TEAMS;
	}

		/// <summary>
		/// Dispatches one received message by type. conn identifies the sending connection, and the
		/// code treats -1 as a message this machine sent itself. Several cases send further
		/// messages, which come back through this method under their own types.
		/// </summary>
		public static void ProcessMessages(NetMessage message,int conn)
		{
			// if one of these messages arrived while we were too busy to process it 
			// then dont bother processing it. Asking the host for a map and getting all of your
			// game state is more fun than pointless checks.
			if (!global.m_ActiveGameInfo.m_GameStarted)
				return;

			// pre and post processing for all net messages
            switch(message.type)
            {

                case MessageType.WELCOME:
				{
					// WELCOME is only meaningful off the server, where it hands this machine its
					// number.
					if (global.m_ActiveGameInfo.m_GameServer)
						break;
					MessageWelcome mWelcome = (MessageWelcome)message;
					// -1 means no number assigned yet; later WELCOMEs do not overwrite the first
					// one.
					if (global.m_ActiveGameInfo.m_MachineNumber == -1)
					{
                            global.m_ActiveGameInfo.m_MachineNumber = mWelcome.machinenumber;
                    }

					break;
				}
                // Response types need no handling here.
                case MessageType.ADDPLAYERRESPONSE:
                case MessageType.PLAYERJOINEDRESPONSE:
                case MessageType.PLAYERLEFTRESPONSE:
                    break;
				case MessageType.ADDPLAYER:
				{
					MessageAddPlayer mAdd = (MessageAddPlayer)message;
					// Only the host assigns slots, and only while in the lobby; clients and
					// requests during a round are dropped.
					if (global.m_ActiveGameInfo.m_GameClient)
						break;
					if (global.m_ActiveGameInfo.m_RoundStarted)
						break; // too late, we wont let you join this game 

					// With every slot taken, the first live AI is asked to leave. Its slot is
					// released only when RemovePlayer handles that PLAYERLEFT, and only while the
					// round has not started.
					if (!global.m_ActiveGameInfo.m_GameClient &&
                        global.m_ActiveGameInfo.GetNumPlayers() == global.MAX_PLAYERS)
					{
						// we need to free a slot
						// if there is an ai make them leave
						//
						// find an ai
						int j;
						for (j=0;j<global.MAX_PLAYERS;j++)
						{
							if (global.m_ActiveGameInfo.m_Players[j] != null &&
                                !global.m_ActiveGameInfo.m_Players[j].QueryToBeDeleted() &&
                                global.m_ActiveGameInfo.m_Players[j].m_ControllerNum == -1)
							{
								// whip up a new message to get a particular player number deleted;
								MessagePlayerLeft message2 = new MessagePlayerLeft();
								message2.player = j;
								message2.Send();
								message2.SAFE_REDUCEREFANDDELETE(message2);
								break;
							}
						}
					}
					// check for duplicate controller numbers
					if (mAdd.controllernum != -1)
					{
						// Rejects a second add for the same controller on the same connection. The
						// return leaves the whole method, not just this case.
						int h;
						for (h=0;h<global.MAX_PLAYERS;h++)
						{
							if (global.m_ActiveGameInfo.m_Players[h] != null &&
								global.m_ActiveGameInfo.m_Players[h].m_MachineNum == conn &&
								global.m_ActiveGameInfo.m_Players[h].m_ControllerNum == mAdd.controllernum)
							{
								// uhoh this guy be adding the player again
								// for now we will be lazy and ignore it
								return;
							}
						}                           
					}

					// freeplayer ends as the lowest inactive slot, or MAX_PLAYERS when all are
					// active.
					int freeplayer;
					for (freeplayer=0;freeplayer<global.MAX_PLAYERS;freeplayer++)
					{
						if (! global.m_ActiveGameInfo.m_PlayersActive[freeplayer])
							break;
					}

					// Nothing is sent when no slot is free.
					if (freeplayer == global.MAX_PLAYERS)
					{
						break; // no players available
					}

					int playernum = freeplayer;

					// Position 254 picks a random start and walks forward to the next inactive
					// slot. For example, with MAX_PLAYERS 4, active {T,T,F,T} and a start of 3,
					// the walk goes 3, 0, 1 and settles on 2.
					if (mAdd.position == 254/* random*/)
					{
						int randomplayer = global.m_ActiveGameInfo.m_Rand.Next(global.MAX_PLAYERS);
						// The walk always ends, because the freeplayer search above has already
						// proven that at least one inactive slot exists.
						while (global.m_ActiveGameInfo.m_PlayersActive[randomplayer])
						{
							// if it is active move us onto the next in the sequence
							randomplayer++;
							if (randomplayer >= global.MAX_PLAYERS)
								randomplayer = 0;
						}
						playernum = randomplayer;
					}
					else if (mAdd.position != 255 && // choose
							 IsValidPlayerIndex(mAdd.position) &&
							 !global.m_ActiveGameInfo.m_PlayersActive[mAdd.position])
						playernum = mAdd.position;

					// Marking the slot active now, before PLAYERJOINED is processed, stops a
					// second ADDPLAYER from being given the same slot by the searches above.
					global.m_ActiveGameInfo.m_PlayersActive[playernum] = true;

                    MyAssert.assert(playernum < global.MAX_PLAYERS);

                    if (playernum >= global.MAX_PLAYERS)
                    {
                        break;
                    }
                    int newteam;
                    // Team 255, or any out-of-range team, is replaced with the second-largest team
                    // so that new players spread across teams.
                    if (mAdd.team == 255 || !IsValidTeam(mAdd.team))
                        newteam = FindSecondLargestTeam();
                    else
                        newteam = mAdd.team;

                    
                    int freelook;
                    // Takes the first free color entry; the assert expects the pool never to run
                    // out.
                    for (freelook = 0; freelook < global.NUM_PLAYER_LOOKS; freelook++)
                    {
                        if (global.m_ActiveGameInfo.m_RandomColors[freelook] < 1000)
                            break;
                    }

                    MyAssert.assert((freelook >= 0 && freelook < global.NUM_PLAYER_LOOKS));

                    int newcolor = global.m_ActiveGameInfo.m_RandomColors[freelook];

                    // Adding 1000 reserves the color. For example, an entry of 3 becomes 1003 and
                    // still yields color 3 via % 1000.
                    global.m_ActiveGameInfo.m_RandomColors[freelook] += 1000;

					// The chosen slot, color and team go out as PLAYERJOINED; the player object is
					// created only when that message is handled.
					MessagePlayerJoined message3 = new MessagePlayerJoined();
					message3.player = playernum;
					message3.machinewhocontrolsit = mAdd.machinenumber;
					message3.controllernum = mAdd.controllernum;
					message3.gamertag = mAdd.gamertag;
					message3.name = mAdd.name;
					message3.score = 0;
                    message3.playercolor = newcolor;
                    message3.playerteam = newteam;
					message3.Send();
					message3.SAFE_REDUCEREFANDDELETE(message3);
					break;
				}
				case MessageType.PLAYERJOINED:
				{
					MessagePlayerJoined mJoin = (MessagePlayerJoined)message;
					if (!IsValidPlayerIndex(mJoin.player))
						break;
					
					// Creates the player object for the slot through the object manager and fills
					// it from the message, so hosts and clients build players the same way.
					global.m_ActiveGameInfo.m_Players[mJoin.player] = 
                        (AIPlayerObject)global.m_ActiveGameInfo.m_ObjectManager.AddPlayer(mJoin.player);

					MyAssert.assert(global.m_ActiveGameInfo.m_Players[mJoin.player] != null);
					global.m_ActiveGameInfo.m_Players[mJoin.player].UpdateNameAndGamertag(mJoin.name,mJoin.gamertag);
					global.m_ActiveGameInfo.m_Players[mJoin.player].m_Wins = mJoin.score;
					global.m_ActiveGameInfo.m_Players[mJoin.player].m_MachineNum = mJoin.machinewhocontrolsit;
					global.m_ActiveGameInfo.m_Players[mJoin.player].m_Color = mJoin.playercolor;
					global.m_ActiveGameInfo.m_Players[mJoin.player].SetPlayerTeam(mJoin.playerteam);
					global.m_ActiveGameInfo.m_Players[mJoin.player].m_ControllerNum = mJoin.controllernum;
					global.m_ActiveGameInfo.m_PlayersActive[mJoin.player] = true;
				
					// The player is placed only after its fields are set, so the starting position
					// sees the final player data.
					LevelLayouts.MovePlayerToStartingPosition(global.m_ActiveGameInfo.m_Players[mJoin.player]);

					// On the host, a joined slot with controller -1 is an AI and gets its AI
					// switched on; clients only mirror it.
					if (!global.m_ActiveGameInfo.m_GameClient)
					{
						if (mJoin.controllernum == -1)
						{
							// host adding a new AI into the game
							global.m_ActiveGameInfo.m_Players[mJoin.player].TurnAIOn();
							
						}
					}
					break;
				}

                case MessageType.PLAYERISDEAD:
                case MessageType.REQUESTGAMESTATERESPONSE:
				    break;
				case MessageType.PLAYERLEFT:
				{
					// The index is checked here because RemovePlayer indexes m_Players without a
					// range check.
					if (!IsValidPlayerIndex(message.player))
						break;
					RemovePlayer(message.player);
					break;
				}
				// The host answers a state request by sending the board layout and then one
				// PLAYERJOINED for each occupied slot, both only to the requesting connection.
				case MessageType.REQUESTGAMESTATE:
				{
					// host machine received this message
					if (global.m_ActiveGameInfo.m_GameClient)
						break;

					// A request this machine sent to itself has nobody to answer.
					if (conn == -1)
						break; // i sent this..

					global.m_ActiveGameInfo.m_GameBoard.SendBoardLayout(conn);

					// Each player is rebuilt from its current fields, including wins and team, so
					// the requester ends up with the host's roster.
					for (int i=0;i<global.MAX_PLAYERS;i++)
					{
						if (global.m_ActiveGameInfo.m_Players[i] != null)
						{
							MessagePlayerJoined message3 = new MessagePlayerJoined();
							message3.player = i;
							message3.machinewhocontrolsit = 
                                global.m_ActiveGameInfo.m_Players[i].m_MachineNum;
							message3.controllernum = 
                                global.m_ActiveGameInfo.m_Players[i].m_ControllerNum;
							message3.score = 
                                global.m_ActiveGameInfo.m_Players[i].m_Wins;
							message3.gamertag = 
                                global.m_ActiveGameInfo.m_Players[i].m_GamerTag;
							message3.name = 
                                global.m_ActiveGameInfo.m_Players[i].m_Name;
							message3.playercolor = 
                                global.m_ActiveGameInfo.m_Players[i].m_Color;
							message3.playerteam =
                                global.m_ActiveGameInfo.m_Players[i].QueryPlayerTeam();
							message3.Send(conn);
							message3.SAFE_REDUCEREFANDDELETE(message3);
						}
					}
					break;
				}
				case MessageType.GAMESTATE:
				{
                    // Clears the waiting flag set by QUITROUND. The board is then rebuilt from
                    // scratch: the size is set, gas clouds are deleted, and the board is cleared
                    // before being filled from the packet.
                    global.m_ActiveGameInfo.m_WaitingForGameState = false;
					MessageGameInfo mGameInfo = (MessageGameInfo)message;
	
					global.m_ActiveGameInfo.InitGameBoard(
						(GameType)mGameInfo.gametype,
						mGameInfo.nummaps,
						mGameInfo.mapwidth,
						mGameInfo.mapheight);

					global.m_ActiveGameInfo.m_ObjectManager.DeleteAllOfType(ObjectType.GasCloud);

					global.m_ActiveGameInfo.m_GameBoard.Clear(true);
					global.m_ActiveGameInfo.m_GameBoard.SetupFromPacket(mGameInfo);
					
					// Both clocks restart at the host's current round time.
					global.m_ActiveGameInfo.m_TimeSinceRoundStarted = mGameInfo.currenttime;
					global.m_ActiveGameInfo.m_LastTimeSent = mGameInfo.currenttime;
					global.m_ActiveGameInfo.m_RoundStarted = mGameInfo.roundstarted;
					global.m_ActiveGameInfo.m_TeamGame = mGameInfo.teamgame;
					global.m_ActiveGameInfo.m_TimeLimit = mGameInfo.timelimit;
					global.m_ActiveGameInfo.m_GhostModeOn = mGameInfo.ghostmode;
					global.m_ActiveGameInfo.m_FluidModeOn = mGameInfo.fluidmode;
					global.m_ActiveGameInfo.m_DropPowerupsOn = mGameInfo.droppowerupsmode;
					// spring cleaning		 
					for (int i=0;i<global.MAX_PLAYERS;i++)
					{
						// Players marked for deletion during the round are finally removed and
						// their slots freed; every surviving player is reset for the new state.
						if (global.m_ActiveGameInfo.m_Players[i] != null)
						{
							if (global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted())
							{
	                            global.m_ActiveGameInfo.m_PlayersActive[i] = false;
	                            global.m_ActiveGameInfo.m_Players[i] = null;
							}
							else
								global.m_ActiveGameInfo.m_Players[i].Reset();
						}
					}
					// A client receiving state while a round is already running has joined
					// mid-round and leaves the lobby straight away.
					if (global.m_ActiveGameInfo.m_GameClient && global.m_ActiveGameInfo.m_RoundStarted)
					{
						global.ExitLobbyScreen();
					}
					break;
				}
                case MessageType.DROPBOMB_RESPONSE:
                    // welp shouldnt have to worry bout this since everything is sent in 3 packets
                    break;
				case MessageType.STARTGAME:
				{
					MessageStartGame message2 = (MessageStartGame)message;
                    // A packet frequency of 0 falls back to DEFAULTMOVEPACKETFREQ.
                    if (message2.packetfreq == 0)
                        global.m_ActiveGameInfo.m_MovePacketFreq = global.m_ActiveGameInfo.DEFAULTMOVEPACKETFREQ;
                    else
    					global.m_ActiveGameInfo.m_MovePacketFreq = message2.packetfreq;
					// Round start resets elevators and both round clocks. The flood countdown is
					// started from the game's time limit.
					global.m_ActiveGameInfo.m_GameBoard.ResetElevators();
                    global.m_ActiveGameInfo.m_RoundStarted = true;
                    global.m_ActiveGameInfo.m_TimeSinceRoundStarted = 0;
                    global.m_ActiveGameInfo.m_LastTimeSent = 0;
    				global.m_ActiveGameInfo.m_TimeUntilNextFlood = global.m_ActiveGameInfo.m_TimeLimit;
					global.ExitLobbyScreen();
					SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.GameStart);
					break;
				}

				case MessageType.QUITROUND:
				{	
					MessageRoundEnded message2 = (MessageRoundEnded)message;
					// When the host quit from the menus, no wins are counted, but the return to
					// the lobby below still happens.
					if (!message2.hostquitfrommenus)
					{
						for (int i=0;i<global.MAX_PLAYERS;i++)
						{
							// winners holds one entry per slot, and 1 means that slot won, adding
							// one to its m_Wins.
							if (message2.winners[i] == 1)
							{
								global.m_ActiveGameInfo.m_Players[i].m_Wins++;
							}
						}

						// Team scores change only in team games, and only for a valid team; 255
						// never counts.
						if (global.m_ActiveGameInfo.m_TeamGame &&
							message2.teamthatwon != 255 &&
							IsValidTeam(message2.teamthatwon))
						{
							global.m_ActiveGameInfo.m_TeamScores[message2.teamthatwon]++;
						}
					}

					// The round ends and the lobby waits for a fresh GAMESTATE, which clears
					// m_WaitingForGameState again.
					global.m_ActiveGameInfo.m_RoundStarted = false;
                    global.m_ActiveGameInfo.m_WaitingForGameState = true;
                    global.m_RequestReturnToLobby = true;
					break;
				}

                case MessageType.SETONFIRE:
				{
					if (!global.m_ActiveGameInfo.m_RoundStarted)
						break;
                    MessageSetOnFire message2 = (MessageSetOnFire)message;
                    if (!IsValidPlayerIndex(message.player))
                        break;
                    if (global.m_ActiveGameInfo.m_Players[message.player] != null)
                    {
						global.m_ActiveGameInfo.m_Players[message.player].SetOnFire();
							// Records the round time of death for this slot.
							global.m_ActiveGameInfo.m_Stats_PlayerDeathTimes[message.player] =
                                global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                        // The player's tile is marked as walked on and its mine vanish time is set
                        // to 1.0.
                        global.m_ActiveGameInfo.m_GameBoard.SetTileHasBeenWalkedOn(message2.map,
                                                                                   message2.tx,
                                                                                   message2.ty,
                                                                                   true);
                        global.m_ActiveGameInfo.m_GameBoard.SetTileTimeBeforeMineVanishes(
                                                                    message2.map, 
                                                                    message2.tx, 
                                                                    message2.ty, 1.0f);
                    }
					break;
				}
				case MessageType.MOVEPLAYER:
				{
					// Movement updates are applied only on the host machine, during a round, and
					// for an existing slot.
					if (!global.m_ActiveGameInfo.m_HostMachine)
                        break;
					if (!IsValidPlayerIndex(message.player))
						break;
					if (!global.m_ActiveGameInfo.m_RoundStarted)
						break;
					if (global.m_ActiveGameInfo.m_Players[message.player] == null)
						break;
					MessagePlayerMove message2 = (MessagePlayerMove)message;
					// A player driven by this machine is left alone unless the message sets
					// ignoremachinecheck.
					if (!message2.ignoremachinecheck &&
						global.m_ActiveGameInfo.m_Players[message.player].m_MachineNum ==
                        global.m_ActiveGameInfo.m_MachineNumber)
                        break; // we control this player
					if (global.m_ActiveGameInfo.m_Players[message.player] == null ||
                        global.m_ActiveGameInfo.m_Players[message.player].QueryToBeDeleted())
						break; // player used to be here. yes indeed
					// x of -1 means the player is at its destination, so only the held keys are
					// updated.
					if (message2.x != -1) // -1 is sent if the guy is at his destination. makes it perfect
					{
						global.m_ActiveGameInfo.m_Players[message.player].MoveAbs(message2.x,message2.y);
	                    global.m_ActiveGameInfo.m_Players[message.player].SetPosZ(message2.z);
					}


				    global.m_ActiveGameInfo.m_Players[message.player].SetKeysHeld(message2.keys);

					break;
				}
				case MessageType.REQUESTBOMB:
				{
					// Only the host decides bomb requests, by checking the tile's current type on
					// its own board.
					if (global.m_ActiveGameInfo.m_GameClient)
						break;
					if (!global.m_ActiveGameInfo.m_RoundStarted)
						break;
					// get an exact answer to this
					// if succ, tell it to drop the bomb

                    MessageRequestBomb message2 = (MessageRequestBomb)message;

					ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(message2.map,
								  message2.tx,message2.ty);

					// if we have any net lag we need to check for deal w/ a valid bomb request
					// in a fluid mode, the first time you get lit a request is sent, you have to wait untill you move
					// to get the next request sent, which further complicates things
					if (tiletype == ObjectType.Empty ||
						tiletype == ObjectType.FakeBomb)
					{
						MessageDropBomb message3 = new MessageDropBomb();
						message3.player = message2.player;
						message3.map = message2.map;
						message3.tx = message2.tx;
						message3.ty = message2.ty;
						message3.range = message2.range;
						// The explode time is absolute round time. For example, if the round is at
						// 40 and TOTALTIMETOEXPLODE is 3, the bomb explodes at 43.
						message3.TimeToExplode =
                            global.m_ActiveGameInfo.m_TimeSinceRoundStarted +
                            global.TOTALTIMETOEXPLODE;

						message3.Send();
						message3.SAFE_REDUCEREFANDDELETE(message3);
					}
					else
					{
						MessageDropBomb message3 = new MessageDropBomb();
						message3.player = message2.player;
						message3.map = message2.map;
						message3.tx = message2.tx;
						message3.ty = message2.ty;
						message3.range = -1; // dropbomb failed response
						message3.TimeToExplode = -1;
						message3.Send();
						message3.SAFE_REDUCEREFANDDELETE(message3);
					}
					break;
				}
				case MessageType.DROPBOMB:
				{
					if (!global.m_ActiveGameInfo.m_RoundStarted)
						break;
					// A refused drop removes the local fake bomb at that tile. If the tile holds
					// something else, or no fake-bomb object is found, nothing changes.
					if (((MessageDropBomb)message).range == -1)
					{
						BombObject theBomb = null;
                        ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
                            ((MessageDropBomb)message).map,
                            ((MessageDropBomb)message).tx,
							((MessageDropBomb)message).ty);
						if (tiletype == ObjectType.FakeBomb)
						{
							int index = global.m_ActiveGameInfo.m_GameBoard.GetTileIndex(
                                                        ((MessageDropBomb)message).map,
                                                        ((MessageDropBomb)message).tx,
										                ((MessageDropBomb)message).ty);
							theBomb = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.GetObject(tiletype,index);
							if (theBomb == null)
								break;
						}
						else
							break;

						// The tile is cleared first and the bomb object then marked for deletion.
						global.m_ActiveGameInfo.m_GameBoard.ClearTile(
                                                                      false,
                                                                      ((MessageDropBomb)message).map,
                                                                      ((MessageDropBomb)message).tx,
											                          ((MessageDropBomb)message).ty);
						theBomb.MarkToBeDeleted();
					}
					else
					{
						BombObject theBomb = null;
						ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
                            ((MessageDropBomb)message).map,
                            ((MessageDropBomb)message).tx,
							((MessageDropBomb)message).ty);
						// A fake bomb is promoted in place. The tile becomes a Bomb under the same
						// object index, so the existing object is reused.
						if (tiletype == ObjectType.FakeBomb)
						{
							// change the bomb to a real bomb
							int index = global.m_ActiveGameInfo.m_GameBoard.GetTileIndex(
                                                        ((MessageDropBomb)message).map,
                                                        ((MessageDropBomb)message).tx,
										                ((MessageDropBomb)message).ty);
							theBomb = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.GetObject(tiletype,index);

							if (theBomb != null)
							{
								global.m_ActiveGameInfo.m_GameBoard.SetTile(
                                    ObjectType.Bomb,
                                    index,
                                    ((MessageDropBomb)message).map,
                                    ((MessageDropBomb)message).tx,
									((MessageDropBomb)message).ty);
							}
							else
							{
								// When no object is found, a new bomb is created instead. Tile
								// coordinates are scaled by 16 (shift by 4), so tx 5 becomes 80,
								// and map 0 uses z 0 while any other map uses LEVEL2_Z.
								theBomb = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.AddBomb(
                                    ((MessageDropBomb)message).tx << 4,
                                    ((MessageDropBomb)message).ty << 4,
                                                                          ((MessageDropBomb)message).map == 0 ?
                                                                          0 :
                                                                          global.LEVEL2_Z);
							}
						}
						else
						{
							// Tiles that are not a fake bomb always get a new bomb, whatever type
							// they currently hold.
							theBomb = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.AddBomb(
                                ((MessageDropBomb)message).tx << 4,
                                ((MessageDropBomb)message).ty << 4,
                                                                      ((MessageDropBomb)message).map == 0 ?
                                                                      0 :
                                                                      global.LEVEL2_Z);
						}
						if (theBomb == null)
							break;
						// Both paths end with a live bomb owned by the dropping player, using the
						// host's range and absolute explode time.
						theBomb.SetPlayer(((MessageDropBomb)message).player);
						theBomb.SetWaitingForActivation(false);
						theBomb.SetRange(((MessageDropBomb)message).range);
						theBomb.SetTimeToExplode(((MessageDropBomb)message).TimeToExplode);
					}
					break;
				}
                case MessageType.MOVEELEVATOR_RESPONSE:
				    break;
                case MessageType.MOVEELEVATOR:
                    {
                        if (!global.m_ActiveGameInfo.m_RoundStarted)
                            break;

                        MessageMoveElevator message2 = (MessageMoveElevator)message;
                        // The group index from the message is bounds-checked against
                        // m_ElevatorPairs before anything is indexed.
                        if (message2.ElevatorGroup < 0 ||
                            message2.ElevatorGroup >= global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs.Count())
                            break;
                        MyAssert.assert( global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].elevators[0] != null);
                        if (global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].isapair)
                        {
                            MyAssert.assert(global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].elevators[1] != null);
                        }

                        // Even though the assert above catches a missing first elevator, a null is
                        // still guarded against.
                        if (global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].elevators[0] == null)
                            break;
                        // Both elevators of a pair are given the same move time so they travel
                        // together.
                        global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].elevators[0].TouchElevator(message2.TimeToMove);
                        if (global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].isapair)
                            global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[message2.ElevatorGroup].elevators[1].TouchElevator(message2.TimeToMove);
                        break;
                    }
				case MessageType.GRABPOWERUP:
					{
						if (!global.m_ActiveGameInfo.m_RoundStarted)
							break;

						MessageGrabPowerUp message2 = (MessageGrabPowerUp)message;

						// remove this power up from the board
						// assume that it is there

						ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
							message2.map,message2.tx,message2.ty);

						// The power-up is taken off the board before any player checks, so the
						// tile is cleared even if the player turns out to be invalid, gone or
						// dead.
						if (tiletype == ObjectType.PowerUp)
							global.m_ActiveGameInfo.m_GameBoard.ClearTile(
								true,
								message2.map,
								message2.tx,message2.ty);
						else if (tiletype == ObjectType.BreakableBlock)
						{
							// A breakable block on the tile keeps the block but loses the power-up
							// it held.
							BreakableBlockObject dude = 
								(BreakableBlockObject)global.m_ActiveGameInfo.m_GameBoard.GetTileObject(
								message2.map,
                                message2.tx,
								message2.ty);
							if (dude != null)
								dude.SetPowerUp(PowerType.None);

						}
						if (!IsValidPlayerIndex(message2.player) ||
							global.m_ActiveGameInfo.m_Players[message2.player] == null ||
                            global.m_ActiveGameInfo.m_Players[message2.player].QueryToBeDeleted())
							break;
						PowerType type = (PowerType)message2.powerup;

						// A ghost gains one gas charge for any pickup type, and the early break
						// skips ReactToPickup.
						if ( global.m_ActiveGameInfo.m_Players[message2.player].m_IsAGhost )
						{
							// we were a ghost, no bonuses accepted
							global.m_ActiveGameInfo.m_Players[message2.player].m_NumGas++;
							break;
						}
						else if (global.m_ActiveGameInfo.m_Players[message2.player].QueryHealth() <= 0.0f)
						{
							// we were dead, no powerups for you!!!
							break;
						}
						else
						{
	                        if (type == PowerType.Bomb)
	                        {
		                        SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.ExtraBomb);
	                        	global.m_ActiveGameInfo.m_Players[message2.player].m_NumBombs++;							
	                        }
	                        else if (type == PowerType.Gas)
	                        {
		                        SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.ExtraGas);
	                        	global.m_ActiveGameInfo.m_Players[message2.player].m_Power++;							
		                        // A gas pickup raises power by 1 and adds 2 units of fluid.
		                        global.m_ActiveGameInfo.m_Players[message2.player].m_NumFluidLeft += 2;
	                        }
	                        else if (type == PowerType.Beans)
                            {
		                        SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.EatBeans);
	                        	global.m_ActiveGameInfo.m_Players[message2.player].m_NumGas++;							
                            }
	                        else
	                        {
		                        MyAssert.assert(false);
	                        }

						}
						// ReactToPickup runs for every living non-ghost pickup, including an
						// unrecognized type that trips the assert.
						global.m_ActiveGameInfo.m_Players[message2.player].ReactToPickup();
						break;
					}
				case MessageType.DROPPOWERUP:
					{
						if (!global.m_ActiveGameInfo.m_RoundStarted)
							break;

						MessageDropPowerUp message2 = (MessageDropPowerUp)message;

						ObjectType tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
							message2.map,message2.tx,message2.ty);

						// A dropped power-up is placed only on an empty tile.
						if (tiletype != ObjectType.Empty)
							break;
						if (!IsValidPlayerIndex(message2.player) ||
							global.m_ActiveGameInfo.m_Players[message2.player] == null ||
                            global.m_ActiveGameInfo.m_Players[message2.player].QueryToBeDeleted())
							break;

						PowerType type = (PowerType)message2.powerup;

						// Each stat drops by one only while above zero, so it never goes negative.
						if (type == PowerType.Bomb &&
							global.m_ActiveGameInfo.m_Players[message2.player].m_NumBombs > 0)
						{
							global.m_ActiveGameInfo.m_Players[message2.player].m_NumBombs--;							
						}
						if (type == PowerType.Gas &&
							global.m_ActiveGameInfo.m_Players[message2.player].m_Power > 0)
						{
							global.m_ActiveGameInfo.m_Players[message2.player].m_Power--;							
						}

						if (type == PowerType.Beans &&
							global.m_ActiveGameInfo.m_Players[message2.player].m_NumGas > 0)
						{
							global.m_ActiveGameInfo.m_Players[message2.player].m_NumGas--;							
						}

						// The power-up object is added even when the matching stat was already
						// zero.
						global.m_ActiveGameInfo.m_ObjectManager.AddPowerUp(message2.tx << 4,
														message2.ty << 4,
														message2.map == 0 ? 0 : global.LEVEL2_Z,
														type);
						break;
					}
				case MessageType.BOMBFLOOD:
					{
						if (!global.m_ActiveGameInfo.m_RoundStarted)
							break;

						MessageBombFlood message2 = (MessageBombFlood)message;
						int typeofflood = message2.typeofflood;
						int placement = message2.placement;
						int map,i,j;

						// Flood type 0 places bombs along two opposite edges. Placement 0 fills
						// the left and right columns, placement 1 the top and bottom rows, and any
						// other placement fills nothing on map 0.
						if (typeofflood == 0)
						{
							map = 0;
							for (i=0;i<global.m_ActiveGameInfo.MAP_WIDTH;i++)
							{

								for (j=0;j<global.m_ActiveGameInfo.MAP_HEIGHT;j++)
								{
									if (((placement == 0) && 
										(i == 0 || i == global.m_ActiveGameInfo.MAP_WIDTH - 1)) ||
										((placement == 1) && 
										(j == 0 || j == global.m_ActiveGameInfo.MAP_HEIGHT - 1)))
									{
										// otherwise plop a bomb down
									
										BombObject obj = null;
										ObjectType tiletype;
	
										tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
																	map,
																	i,
																	j);
										// Bombs go only on empty tiles. The rest are skipped, with
										// obj left null.
										if (tiletype == ObjectType.Empty)
										{
											obj = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.AddBomb(i << 4,
																							j << 4,
																							map <= 0 ?
																							0 :
																							global.LEVEL2_Z);

										}

										if (obj != null)
										{
											// Flood bombs have no owner (-1), a range of 50 and
											// the standard fuse from the current round time.
											obj.SetPlayer(-1);
											obj.SetWaitingForActivation(false);
											obj.SetRange(50);
											obj.SetTimeToExplode(global.m_ActiveGameInfo.m_TimeSinceRoundStarted +
                                                                 global.TOTALTIMETOEXPLODE);
										}
									}
								}
							}
							// With a second map, the other map gets the opposite edges. Placement
							// 0 on map 0 means rows on map 1, and any placement other than 0
							// becomes 0 there.
							if (global.m_ActiveGameInfo.NUM_MAPS > 1)
							{
								if (placement == 0)
									placement = 1;
								else
									placement = 0;
								if (map == 0)
									map = 1;
								else
									map = 0;

								for (i=0;i<global.m_ActiveGameInfo.MAP_WIDTH;i++)
								{

									for (j=0;j<global.m_ActiveGameInfo.MAP_HEIGHT;j++)
									{
										if (((placement == 0) && 
											(i == 0 || i == global.m_ActiveGameInfo.MAP_WIDTH - 1)) ||
											((placement == 1) && 
											(j == 0 || j == global.m_ActiveGameInfo.MAP_HEIGHT - 1)))
										{
											// otherwise plop a bomb down
									
											BombObject obj = null;
											ObjectType tiletype;
	
											tiletype = global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(
																		map,
																		i,
																		j);
											if (tiletype == ObjectType.Empty)
											{
												obj = (BombObject)global.m_ActiveGameInfo.m_ObjectManager.AddBomb(i << 4,
																								j << 4,
																								map <= 0 ?
																								0 :
																								global.LEVEL2_Z);

											}

											if (obj != null)
											{
												obj.SetPlayer(-1);
												obj.SetWaitingForActivation(false);
												obj.SetRange(50);
												obj.SetTimeToExplode(global.m_ActiveGameInfo.m_TimeSinceRoundStarted +
                                                                    global.TOTALTIMETOEXPLODE);
											}
										}
									}
								}
							}
						}
						else
						{
							// gas cloud sweep
							map = 0;
							// Any flood type other than 0 spawns one gas cloud in the corner
							// chosen by placement, where ty 0 is the top edge. Values other than
							// 0, 1 and 2 fall to the bottom-left corner.
							int tx,ty;
							if (placement == 0)
							{
								// top left corner
								tx = 0;
								ty = 0;
							}
							else if (placement == 1)
							{
								// bottom right
								tx = global.m_ActiveGameInfo.MAP_WIDTH-1;
								ty = global.m_ActiveGameInfo.MAP_HEIGHT-1;
							}
							else if (placement == 2)
							{
								// top right
								tx = global.m_ActiveGameInfo.MAP_WIDTH-1;
								ty = 0;
							}
							else
							{
								// bottom left
								tx = 0;
								ty = global.m_ActiveGameInfo.MAP_HEIGHT-1;
							}


							global.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(tx << 4,
															ty << 4,
															map <= 0 ?
															0 :
															global.LEVEL2_Z,
															-1);
							if (global.m_ActiveGameInfo.NUM_MAPS > 1)
							{

								// Adding 2 and wrapping past 3 picks the other map's corner. 0
								// becomes 2, 1 becomes 3, 2 becomes 0 and 3 becomes 1, so top-left
								// on map 0 pairs with top-right on map 1.
								placement+=2;
								if (placement > 3)
									placement -= 4;
								if (map == 0)
									map = 1;
								else
									map = 0;


								if (placement == 0)
								{
									// top left corner
									tx = 0;
									ty = 0;
								}
								else if (placement == 1)
								{
									// bottom right
									tx = global.m_ActiveGameInfo.MAP_WIDTH-1;
									ty = global.m_ActiveGameInfo.MAP_HEIGHT-1;
								}
								else if (placement == 2)
								{
									// top right
									tx = global.m_ActiveGameInfo.MAP_WIDTH-1;
									ty = 0;
								}
								else
								{
									// bottom left
									tx = 0;
									ty = global.m_ActiveGameInfo.MAP_HEIGHT-1;
								}

								global.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(tx << 4,
																ty << 4,
																map <= 0 ?
																0 :
																global.LEVEL2_Z,
																-1);
							}
						}
						break;
					}
				case MessageType.GASCLOUD:
					{
						if (!global.m_ActiveGameInfo.m_RoundStarted)
							break;

						MessageGasCloud message2 = (MessageGasCloud)message;
						int power = message2.power;
						int i,j,k;
						int x2,y2;
						// Fills an approximate disc of gas around the tile. For power 3, rows i=0
						// and ±1 get k=3 (five tiles each) and rows ±2 get k=2 (three tiles each),
						// for 21 clouds. Power 1 gives just the centre tile, and power 0 or below
						// gives none.
						for (i=-power+1;i<power;i++)
						{
							k = (int) Math.Round(Math.Sqrt((power*power)-(i*i)));

							for (j=-k+1;j<k;j++)
							{
								x2 = message2.tx + i;
								y2 = message2.ty + j;
								// Tiles outside the board are skipped, so a cloud near an edge is
								// clipped.
								if (global.m_ActiveGameInfo.m_GameBoard.IsValidTile(message2.map,
																				    x2,y2))
                                    global.m_ActiveGameInfo.m_ObjectManager.AddGasCloud(x2 << 4,
																	y2 << 4,
																	message2.map == 0 ?
																	0 :
																	global.LEVEL2_Z,
																	-1);
							}
						}

						SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.BeansFarts);

						// After applying the clouds locally, the host rebroadcasts a copy, but
						// only for messages from another connection. A cloud it sent itself (conn
						// -1) is not sent again.
						if (global.m_ActiveGameInfo.m_GameClient)
							break;
                        if (conn == -1)
                            break;
						MessageGasCloud message3 = new MessageGasCloud();
						message3.map = message2.map;
						message3.tx = message2.tx;
						message3.ty = message2.ty;
						message3.power = message2.power;

						message3.Send();
						message3.SAFE_REDUCEREFANDDELETE(message3);

						break;
					}
				case MessageType.PLAYERINFO:
					{
						// Only clients apply PLAYERINFO, and only during a round.
						if (!global.m_ActiveGameInfo.m_GameClient)
							break;
						if (!global.m_ActiveGameInfo.m_RoundStarted)
							break;
						MessagePlayerInfo message2 = (MessagePlayerInfo)message;
						for (int i=0;i<global.MAX_PLAYERS;i++)
						{
							// Each slot not controlled by this machine is moved, given a z, and
							// given its held keys from the per-slot values in the message. Local
							// players keep their own simulation.
							if ( global.m_ActiveGameInfo.m_Players[i] == null ||
								 global.m_ActiveGameInfo.m_Players[i].m_MachineNum !=
                                 global.m_ActiveGameInfo.m_MachineNumber)
							{
								if (global.m_ActiveGameInfo.m_Players[i] != null &&
                                    !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted())
								{
									global.m_ActiveGameInfo.m_Players[i].MoveAbs(message2.GetX(i),message2.GetY(i));
									global.m_ActiveGameInfo.m_Players[i].SetPosZ(message2.GetZ(i));
									global.m_ActiveGameInfo.m_Players[i].SetKeysHeld(message2.GetKeys(i));
								}
							}
						}
						break;
					}
				case MessageType.PLAYERDEAD:
				{
					if (!global.m_ActiveGameInfo.m_RoundStarted)
						break;
					MessagePlayerDead message2 = (MessagePlayerDead)message;
					if (!IsValidPlayerIndex(message.player))
						break;
					MyAssert.assert(global.m_ActiveGameInfo.m_Players[message.player] != null);
					// A player dies outright when ghost mode is off, when it was already a ghost,
					// when it is an AI, or in Minefield. Otherwise it becomes a ghost.
					if (!global.m_ActiveGameInfo.m_GhostModeOn ||
						message2.wasghost == 1 ||
						global.m_ActiveGameInfo.m_Players[message2.player].m_AIOn ||
						global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
						global.m_ActiveGameInfo.m_Players[message.player].m_Dead = true;
					else
							global.m_ActiveGameInfo.m_Players[message.player].SetAsGhost();
					break;
				}
				case MessageType.RESPAWN:
				{
					if (!IsValidPlayerIndex(message.player))
						break;
					MyAssert.assert(global.m_ActiveGameInfo.m_Players[message.player] != null);
					// Respawn only resets the player object.
					global.m_ActiveGameInfo.m_Players[message.player].Reset();

					
					break;
				}
				case MessageType.REQUESTCHANGETEAM:
				{
					// Only the host settles team and color changes, then broadcasts the result as
					// CHANGETEAM.
					if (global.m_ActiveGameInfo.m_GameClient)
						break; // host guy!

					MessageRequestChangeTeam message2 = (MessageRequestChangeTeam)message;
					int newteam = message2.newteam;
					if (!IsValidPlayerIndex(message2.player))
						break;
					if (global.m_ActiveGameInfo.m_TeamGame && !IsValidTeam(newteam))
						break;

					// Outside team games, the message's newteam field is a direction (1 means
					// right, anything else left) used to step through the color pool.
					if (!global.m_ActiveGameInfo.m_TeamGame)
					{
						// if regular game, change the color

						int wanteddir;
						wanteddir = message2.newteam;

						int color = global.m_ActiveGameInfo.m_Players[message2.player].m_Color;
						int i;

						 //ok now look in the list to find this color
						for (i=0;i<global.NUM_PLAYER_LOOKS;i++)
						{
							// The player's own color is released first; if its entry is not marked
							// taken, the method returns without sending anything.
							if (global.m_ActiveGameInfo.m_RandomColors[i] % 1000 == color)
							{
								if (global.m_ActiveGameInfo.m_RandomColors[i] < 1000)
									return; // cant change colors, that man isnt on
								global.m_ActiveGameInfo.m_RandomColors[i] -= 1000;
								break;
							}
						}

						MyAssert.assert((i >= 0 && i < global.NUM_PLAYER_LOOKS));
						int j;
						// The search walks circularly to the next free entry. For example, with
						// pool {5,1006,7,1008} and a player on color 6, right gives color 7. If no
						// other color is free, the loop stops back at i and the player keeps the
						// color just released.
						if (wanteddir == 1) // wanted to go right
						{
							for (j=i+1;j!=i;j++)
							{
								if (j >= global.NUM_PLAYER_LOOKS)
									j = 0;

								if (global.m_ActiveGameInfo.m_RandomColors[j] < 1000)
									break;
							}
						}
						else
						{
							// The left search mirrors the right one, wrapping from index 0 to
							// NUM_PLAYER_LOOKS-1.
							for (j=i-1;j!=i;j--)
							{
								if (j < 0)
									j = global.NUM_PLAYER_LOOKS-1;

								if (global.m_ActiveGameInfo.m_RandomColors[j] < 1000)
									break;
							}

						}

						MyAssert.assert((j >= 0 && j < global.NUM_PLAYER_LOOKS));

						// From here on newteam carries the chosen color, which is then reserved by
						// adding 1000.
						newteam = global.m_ActiveGameInfo.m_RandomColors[j];

						global.m_ActiveGameInfo.m_RandomColors[j] += 1000;
					}

					MessageChangeTeam message3 = new MessageChangeTeam();
					message3.player = message.player;
					message3.newteam = newteam;
					message3.Send();
					message3.SAFE_REDUCEREFANDDELETE(message3);
					break;
				}
				case MessageType.CHANGETEAM:
				{
					MessageChangeTeam message2 = (MessageChangeTeam)message;
					if (!IsValidPlayerIndex(message.player))
						break;
					// In team games newteam is a team number. Otherwise it is a color and is
					// stored straight into m_Color.
					if (global.m_ActiveGameInfo.m_TeamGame)
					{
						if (!IsValidTeam(message2.newteam))
							break;
						MyAssert.assert(global.m_ActiveGameInfo.m_Players[message.player] != null);
						global.m_ActiveGameInfo.m_Players[message.player].SetPlayerTeam(message2.newteam);
					}
					else
					{
						global.m_ActiveGameInfo.m_Players[message.player].m_Color = message2.newteam;
					}
					break;
				}
				case MessageType.CHANGENAME:
				{
					MessageChangeName message2 = (MessageChangeName)message;
					// Only the index is checked before the name and gamertag are replaced.
					if (!IsValidPlayerIndex(message2.player))
						break;
					// fake name only
					global.m_ActiveGameInfo.m_Players[message2.player].UpdateNameAndGamertag(message2.name,message2.gamertag);
					break;
				}
                // Mine-marking responses need no handling here.
                case MessageType.MARKEDASMINE:
                case MessageType.MARKEDASMINEFAILED:
                    break;
				case MessageType.MARKEDASMINEREQUEST:
                    if (!global.m_ActiveGameInfo.m_RoundStarted)
                        break;
				    MessageMarkAsMine message4 = (MessageMarkAsMine)message;
					// The request sets or clears the tile's mine mark as the message's mark flag
					// says, and only during a round.
					if (!message4.mark)
					{
						// unmarking, go ahead
						global.m_ActiveGameInfo.m_GameBoard.SetTileMarkedAsMine(
                            message4.map,
                            message4.tx,
							message4.ty,
                            false);
					}
					else
					{
					    global.m_ActiveGameInfo.m_GameBoard.SetTileMarkedAsMine(message4.map,
                                                                                message4.tx,
									                			message4.ty,
                                                                true);
					}
					break;
				}
			}
	}
}
