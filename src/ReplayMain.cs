/*
 * Replays a recorded demo. Init clears objects, reads comma-separated rows from a content asset
 * into a fixed array, shuffles player colours, and resets the shared game info to an offline,
 * non-team game with no players and round time zero. Each Loop call advances the replay clock and
 * turns every row whose time has passed into the matching game message. It then does the round's
 * per-frame work: key processing, periodic position broadcast when acting as server, object
 * ticking, and removal of deleted players and dead objects. Cleanup clears the objects and the
 * started and replay flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Globalization;

namespace CymeVan
{
    public class ReplayMain
    {
        /// <summary>
        /// Replay clock, kept apart from the round timer in global state; rows fire against this
        /// value.
        /// </summary>
        float m_GameTime = 0;
        /// <summary>
        /// The field initializer reads the shared game info at construction, so m_ActiveGameInfo
        /// must exist by then; Init sets this back to zero.
        /// </summary>
        float m_AutoStartTime = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;

        ReplayObject[] m_ReplayList;
        int m_ReplayIndex = 0;
        /// <summary>
        /// Capacity of the row array, and so the most lines a demo can hold; Loop also stops
        /// playback at this index.
        /// </summary>
        int MAX_REPLAY_SIZE = 100;

        public void Init()
        {

            // Runs Cleanup first, so objects and flags from any earlier session are gone before
            // the board is set up again.
            Cleanup();

            global.SCALE = 1;
   
            ContentManager Loader = new ContentManager(Program.game.screenManager.Game.Services);

            MemoryStream levelsfile = Loader.Load<MemoryStream>(@"Data/Demos/Demo1");

            m_GameTime = 0;
            m_ReplayList = new ReplayObject[MAX_REPLAY_SIZE];
            StreamReader r = new StreamReader(levelsfile);
            m_ReplayIndex = 0;
            string input;
            while ((input = r.ReadLine()) != null)
            {
                // Each line holds seven fields in order: time, message type, player, x, y, z,
                // keys. Invariant culture keeps '.' as the decimal point whatever the system
                // locale.
                string[] parts = input.Split(',');
         
                m_ReplayList[m_ReplayIndex].time     = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].type     = (NETMESSAGES)Convert.ToInt32(parts[1], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].player   = (int)Convert.ToInt32(parts[2], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].posx     = Convert.ToSingle(parts[3], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].posy     = Convert.ToSingle(parts[4], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].posz     = Convert.ToSingle(parts[5], CultureInfo.InvariantCulture);
                m_ReplayList[m_ReplayIndex].keys     = Convert.ToUInt32(parts[6], CultureInfo.InvariantCulture);

                m_ReplayIndex++;
            }
            // Rewound to zero so Loop starts from the first row.
            m_ReplayIndex = 0;
            Loader.Unload();

            global.m_ActiveGameInfo.m_TeamGame = false;
            global.m_ActiveGameInfo.m_DedicatedServer = false;
            // Colours start as the identity order 0 to MAX_PLAYERS-1, and 50 random swaps of two
            // slots permute them; a swap may pick the same slot twice and change nothing.
            for (int m = 0; m < global.MAX_PLAYERS; m++)
            {
                global.m_ActiveGameInfo.m_RandomColors[m] = m;
            }

            for (int m = 0; m < 50; m++)
            {
                int shuffleone = global.m_ActiveGameInfo.m_Rand.Next(global.MAX_PLAYERS);
                int shuffletwo = global.m_ActiveGameInfo.m_Rand.Next(global.MAX_PLAYERS);
                int temp = global.m_ActiveGameInfo.m_RandomColors[shuffleone];
                global.m_ActiveGameInfo.m_RandomColors[shuffleone] = global.m_ActiveGameInfo.m_RandomColors[shuffletwo];
                global.m_ActiveGameInfo.m_RandomColors[shuffletwo] = temp;
            }

            global.m_ActiveGameInfo.m_GameStarted = true;
            global.m_ActiveGameInfo.m_InReplayMode = true;
            global.m_ActiveGameInfo.m_RoundStarted = false;
            
            global.m_ActiveGameInfo.m_WaitingForGameState = false;
            global.m_ActiveGameInfo.m_HostMachine = false;
            global.m_ActiveGameInfo.m_OnlineMatch = false;
            
            global.m_ActiveGameInfo.m_TimeLimit = 0; 
            global.m_ActiveGameInfo.m_GhostModeOn = false;
            global.m_ActiveGameInfo.m_FluidModeOn = false;
            global.m_ActiveGameInfo.m_DropPowerupsOn = false;

            // Every player slot ends empty and inactive.
            for (int m = 0; m < global.MAX_PLAYERS; m++)
            {
                for (int k = 0; k < global.MAX_CONTROLLERS; k++)
                {
                    global.m_ActiveGameInfo.m_PlayersActive[m] = false;
                    global.m_ActiveGameInfo.m_Players[m] = null;
                }
            }
            
            global.m_ActiveGameInfo.m_TeamScores[0] = 0;
            global.m_ActiveGameInfo.m_TeamScores[1] = 0;

            global.m_ActiveGameInfo.m_OnlineMatch = false;
            global.m_ActiveGameInfo.m_HostMachine = true;

            global.m_ActiveGameInfo.m_GameBoard.Setup(
                    true,
                    false,
                    false,
                    -1);
            
            global.m_ActiveGameInfo.m_GameBoard.SetTileWalkable(0, 39, 0, false);
            global.m_ActiveGameInfo.m_GameBoard.SetTileWalkable(1, 39, 0, false);

            // Round time restarts at zero; DropBomb rows add their fuse delay to this value.
            global.m_ActiveGameInfo.m_TimeSinceRoundStarted = 0;
            global.m_ActiveGameInfo.m_LastTimeSent = 0;
            m_AutoStartTime = 0;

        }
        public bool Loop(float TimePassed)
        {


            // Both clocks advance by the same step, but only m_GameTime drives row playback.
            m_GameTime += TimePassed;
            global.m_ActiveGameInfo.m_TimeSinceRoundStarted += TimePassed;


            SoundPlayer.ResetSoundsPlayedThisFrame();

            // Fires every row whose time is strictly below the clock, so several rows can go in
            // one call. Example: with 16 ms steps, a row at 0.02 s fires on the second call, when
            // the clock reads 0.032.
            while (m_ReplayIndex < MAX_REPLAY_SIZE && m_GameTime > m_ReplayList[m_ReplayIndex].time)
            {
                if (m_ReplayList[m_ReplayIndex].type == NETMESSAGES.NM_AddPlayer)
                {
                    MessageAddPlayer AddMessage = new MessageAddPlayer();
                    AddMessage.controllernum = m_ReplayList[m_ReplayIndex].player;
                    AddMessage.team = 0xFF;
                    AddMessage.machinenumber = global.m_ActiveGameInfo.m_MachineNumber;
                    AddMessage.SendToHost();
                    // Each message built here is sent and then released through
                    // SAFE_REDUCEREFANDDELETE before the next row.
                    AddMessage.SAFE_REDUCEREFANDDELETE(AddMessage);
                }
                if (m_ReplayList[m_ReplayIndex].type == NETMESSAGES.NM_StartGame)
                {
                    MessageStartGame gamemessage = new MessageStartGame();
                    gamemessage.Send();
                    gamemessage.SAFE_REDUCEREFANDDELETE(gamemessage);
                }
                if (m_ReplayList[m_ReplayIndex].type == NETMESSAGES.NM_PlayerMove)
                {
                    MessagePlayerMove movemessage = new MessagePlayerMove();
                    movemessage.ignoremachinecheck = true;
                    movemessage.player = m_ReplayList[m_ReplayIndex].player;
                    movemessage.x = m_ReplayList[m_ReplayIndex].posx;
                    movemessage.y = m_ReplayList[m_ReplayIndex].posy;
                    movemessage.z = m_ReplayList[m_ReplayIndex].posz;
                    movemessage.keys = m_ReplayList[m_ReplayIndex].keys;
                    movemessage.Send();
                    movemessage.SAFE_REDUCEREFANDDELETE(movemessage);
                }
                if (m_ReplayList[m_ReplayIndex].type == NETMESSAGES.NM_SetOnFire)
                {
                    MessageSetOnFire movemessage = new MessageSetOnFire();
                    movemessage.player = m_ReplayList[m_ReplayIndex].player;
                    movemessage.Send(-1);
                    movemessage.SAFE_REDUCEREFANDDELETE(movemessage);
                }
                if (m_ReplayList[m_ReplayIndex].type == NETMESSAGES.NM_DropBomb)
                {
                    MessageDropBomb dropmssage = new MessageDropBomb();
                    // DropBomb rows reuse columns: player is the map, x and y are tile coordinates
                    // truncated to int, z is the fuse delay and keys is the range. Example: round
                    // time 5.0 and z 2.5 give TimeToExplode 7.5.
                    dropmssage.map = m_ReplayList[m_ReplayIndex].player;
                    dropmssage.tx = (int)m_ReplayList[m_ReplayIndex].posx;
                    dropmssage.ty = (int)m_ReplayList[m_ReplayIndex].posy;
                    dropmssage.TimeToExplode = global.m_ActiveGameInfo.m_TimeSinceRoundStarted + m_ReplayList[m_ReplayIndex].posz;
                    dropmssage.range = (int)m_ReplayList[m_ReplayIndex].keys;
                    dropmssage.Send(-1);
                    dropmssage.SAFE_REDUCEREFANDDELETE(dropmssage);
                }

                m_ReplayIndex++;
            }




            // keepplaying never changes, so the round block depends only on m_RoundStarted and
            // Loop returns true on every call.
            bool keepplaying = true;

            if ((global.m_ActiveGameInfo.m_RoundStarted) && (keepplaying))
            {
                global.m_ActiveGameInfo.m_RoundStarted = true;

                // The send interval is 1 / m_MovePacketFreq seconds, e.g. 0.1 s at a frequency of
                // 10. On a client, this block only moves m_LastTimeSent to now when a player
                // belongs to this machine; nothing is sent here.
                if ((global.m_ActiveGameInfo.m_GameClient) && (global.m_ActiveGameInfo.m_TimeSinceRoundStarted - global.m_ActiveGameInfo.m_LastTimeSent) > (1.0f / global.m_ActiveGameInfo.m_MovePacketFreq))
                {
                    for (int i = 0; i < global.MAX_PLAYERS; i++)
                    {


                        if ((global.m_ActiveGameInfo.m_Players[i] != null) && (global.m_ActiveGameInfo.m_MachineNumber == global.m_ActiveGameInfo.m_Players[i].m_MachineNum))
                        {
                            global.m_ActiveGameInfo.m_LastTimeSent = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                        }
                    }
                    
                }

                // Every occupied slot processes its keys before objects tick.
                for (int i = 0; i < global.MAX_PLAYERS; i++)
                {


                    if ((global.m_ActiveGameInfo.m_Players[i] != null))
                        global.m_ActiveGameInfo.m_Players[i].ProcessKeys(TimePassed);
                }


                // Server path: one MessagePlayerInfo covers every slot, with position and held
                // keys for occupied slots and zeros for empty ones, and is sent once per interval.
                if ((global.m_ActiveGameInfo.m_GameServer) && (global.m_ActiveGameInfo.m_TimeSinceRoundStarted - global.m_ActiveGameInfo.m_LastTimeSent) > (1.0f / global.m_ActiveGameInfo.m_MovePacketFreq))
                {
                    global.m_ActiveGameInfo.m_LastTimeSent = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                    MessagePlayerInfo playermessage = new MessagePlayerInfo();
                    for (int i = 0; i < global.MAX_PLAYERS; i++)
                    {


                        if ((global.m_ActiveGameInfo.m_Players[i] != null))
                        {
                            playermessage.Fill(i,
                                                global.m_ActiveGameInfo.m_Players[i].QueryPosX(),
                                                global.m_ActiveGameInfo.m_Players[i].QueryPosY(),
                                                global.m_ActiveGameInfo.m_Players[i].QueryPosZ(),
                                                global.m_ActiveGameInfo.m_Players[i].GetKeysHeld()
                                                );
                        }
                        else
                        {
                            playermessage.Fill(
                                                i,
                                                0, 0, 0, 0
                                                );
                        }
                    }
                    playermessage.Send();
                    playermessage.SAFE_REDUCEREFANDDELETE(playermessage);
                    
                }
            }

            // Objects tick after row playback and key processing in the same call.
            global.m_ActiveGameInfo.m_ObjectManager.TickAllObjects(TimePassed);


            int i_numplayersactive = 0;
            int i_numactiveteams = 0;
            int lastteam = -1;
            // Players flagged for deletion lose their slot here, before DeleteDeadObjects runs.
            // Teams are counted by changes between consecutive occupied slots, so teams 0, 1, 0 in
            // slot order count as 3.
            for (int a = 0; a < global.MAX_PLAYERS; a++)
            {
                if ((global.m_ActiveGameInfo.m_Players[a] != null))
                {
                    if (global.m_ActiveGameInfo.m_Players[a].QueryToBeDeleted())
                    {
                        global.m_ActiveGameInfo.m_PlayersActive[a] = false;
                        global.m_ActiveGameInfo.m_Players[a] = null;
                    }
                    else
                    {
                        int playerteam = global.m_ActiveGameInfo.m_Players[a].QueryPlayerTeam();
                        if (lastteam != playerteam || lastteam == -1)
                        {
                            i_numactiveteams++;
                            lastteam = playerteam;
                        }
                        i_numplayersactive++;

                    }
                }
            }
            global.m_ActiveGameInfo.m_ObjectManager.DeleteDeadObjects();

            return (keepplaying);
        }



        /// <summary>
        /// Clears all objects and marks no game and no replay running; the machine number becomes
        /// -1.
        /// </summary>
        public void Cleanup()
        {
            global.m_ActiveGameInfo.m_ObjectManager.Cleanup();
            global.m_ActiveGameInfo.m_GameStarted = false;
            global.m_ActiveGameInfo.m_InReplayMode = false;
            global.m_ActiveGameInfo.m_MachineNumber = -1;

        }
    }
}
