using Microsoft.Xna.Framework;
#if !__NOIPHONE__
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endif
using System;

namespace CymeVan
{
    public class BombMain
    {
        float m_AutoStartTime;
        float m_DelayBeforeRoundEnds = 2;

        #region (method) SendStatsToServer
        void SendStatsToServer()
        {
        }
        #endregion
        #region (method) Init
        public void Init()
        {
            // get rid of everything.
            Cleanup();

            // set up global variables
            global.m_ActiveGameInfo.m_TeamGame = false;
            global.m_ActiveGameInfo.m_DedicatedServer = false;

            // Set up Random Colors.
            for (int i = 0; i < global.MAX_PLAYERS; ++i)
            {
                global.m_ActiveGameInfo.m_RandomColors[i] = i;
            }

            for (int i = 0; i < 50; ++i)
            {
                int num1 = global.m_ActiveGameInfo.m_Rand.Next(global.MAX_PLAYERS);
                int num2 = global.m_ActiveGameInfo.m_Rand.Next(global.MAX_PLAYERS);

                int num3 = global.m_ActiveGameInfo.m_RandomColors[num1];
                global.m_ActiveGameInfo.m_RandomColors[num1] = global.m_ActiveGameInfo.m_RandomColors[num2];
                global.m_ActiveGameInfo.m_RandomColors[num2] = num3;
            }

            // First initialization.
            global.m_ActiveGameInfo.m_GameStarted = true;
            global.m_ActiveGameInfo.m_RoundStarted = false;
            global.m_ActiveGameInfo.m_WaitingForGameState = false;
            global.m_ActiveGameInfo.m_HostMachine = false;
            global.m_ActiveGameInfo.m_OnlineMatch = false;

            // Set up players.
            for (int i = 0; i < global.MAX_PLAYERS; ++i)
            {
                global.m_ActiveGameInfo.m_PlayersActive[i] = false;
                global.m_ActiveGameInfo.m_Players[i] = null;
            }

            // Reset scores.
            global.m_ActiveGameInfo.m_TeamScores[0] = 0;
            global.m_ActiveGameInfo.m_TeamScores[1] = 0;

            // We may be a client on a game, get the game stats.
            if (global.m_ActiveGameInfo.m_GameClient || global.m_ActiveGameInfo.m_GameServer)
            {
                global.m_ActiveGameInfo.m_OnlineMatch = true;
            }

            if (!global.m_ActiveGameInfo.m_GameClient)
            {
                global.m_ActiveGameInfo.m_HostMachine = true;

                // Initial game type.
                global.m_ActiveGameInfo.m_GameType = GameType.Classic;

                // Setup local game stuff
                GameTypes.Setup();
            }
            else
            {
                MessageRequestGameState msgReqGS = new MessageRequestGameState();
                msgReqGS.SendToHost();
                msgReqGS.SAFE_REDUCEREFANDDELETE(msgReqGS);

                global.m_ActiveGameInfo.m_WaitingForGameState = true;
            }

            global.m_ActiveGameInfo.m_TimeSinceRoundStarted = 0;

            global.m_ActiveGameInfo.m_LastTimeSent = 0;

            // Clear out controllers in use array.
            for (int i = 0; i < global.MAX_PLAYERS; ++i)
            {
                global.m_ActiveGameInfo.m_ControllersInUse[i] = -1;
            }

        }
        #endregion
        #region (method) Loop
        public bool Loop(float TimePassed, float RealTimePassed)
        {
            bool validLoop = true;

            global.m_ActiveGameInfo.m_TimeSinceRoundStarted += RealTimePassed;

            // Reset sounds played this frame
            SoundPlayer.ResetSoundsPlayedThisFrame();

            if (global.m_ActiveGameInfo.m_WaitingForGameState)
            {
                global.m_ActiveGameInfo.m_RoundStarted = false;
            }
            else
            {
                if (!global.m_ActiveGameInfo.m_RoundStarted)
                {
                    global.m_TicksSinceRoundStarted = 0;
                }
                else
                {
                    // Handle keyboard input
                    global.m_ActiveGameInfo.m_RoundStarted = true;
                    for (int i = 0; i < global.MAX_PLAYERS; ++i)
                    {
                        if ((global.m_ActiveGameInfo.m_Players[i] != null) &&
                            (!global.m_ActiveGameInfo.m_Players[i].m_AIOn) &&
                            (global.m_ActiveGameInfo.m_MachineNumber == global.m_ActiveGameInfo.m_Players[i].m_MachineNum))
                        {
                            global.m_ActiveGameInfo.m_Players[i].SetKeysHeld(KeyInput.keysHeld(
                                global.m_ActiveGameInfo.m_Players[i].m_ControllerNum));
                        }
                    }

#region (CLIENT ONLY) Network Connection comm checking
                    if (global.m_ActiveGameInfo.m_GameClient && 
                        (
                            global.m_ActiveGameInfo.m_TimeSinceRoundStarted - global.m_ActiveGameInfo.m_LastTimeSent >
                            (1f / global.m_ActiveGameInfo.m_MovePacketFreq)
                        )
                       )
                    {
                        // Send a packet ...
                        for (int i = 0; i < global.MAX_PLAYERS; ++i)
                        {
                            if ((global.m_ActiveGameInfo.m_Players[i] != null) &&
                                (global.m_ActiveGameInfo.m_MachineNumber == global.m_ActiveGameInfo.m_Players[i].m_MachineNum))
                            {
                                global.m_ActiveGameInfo.m_LastTimeSent = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                                global.m_ActiveGameInfo.m_Players[i].SendMovePacket(i);
                            }
                        }
                    }
#endregion


                    // Process key input
                    for (int i = 0; i < global.MAX_PLAYERS; ++i)
                    {
                        if (global.m_ActiveGameInfo.m_Players[i] != null)
                        {
                            global.m_ActiveGameInfo.m_Players[i].TickAI(RealTimePassed);
                        }

                    }

                    for (int i = 0; i < global.MAX_PLAYERS; ++i)
                    {
                        if (global.m_ActiveGameInfo.m_Players[i] != null)
                        {
                            global.m_ActiveGameInfo.m_Players[i].ProcessKeys(RealTimePassed);
                        }
                    }

                    if (global.m_ActiveGameInfo.m_GameServer && 
                        (
                            global.m_ActiveGameInfo.m_TimeSinceRoundStarted - global.m_ActiveGameInfo.m_LastTimeSent >
                            (1f / global.m_ActiveGameInfo.m_MovePacketFreq)
                        )
                       )
                    {

                        global.m_ActiveGameInfo.m_LastTimeSent = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                        MessagePlayerInfo playerInfo = new MessagePlayerInfo();
                        for (int i = 0; i < global.MAX_PLAYERS; ++i)
                        {
                            if (global.m_ActiveGameInfo.m_Players[i] != null)
                            {
                                playerInfo.Fill(i, global.m_ActiveGameInfo.m_Players[i].QueryPosX(),
                                                     global.m_ActiveGameInfo.m_Players[i].QueryPosY(),
                                                     global.m_ActiveGameInfo.m_Players[i].QueryPosZ(),
                                                     global.m_ActiveGameInfo.m_Players[i].GetKeysHeld());
                            }
                            else
                            {
                                playerInfo.Fill(i, 0, 0, 0, 0);
                            }
                        }

                        playerInfo.Send();
                        playerInfo.SAFE_REDUCEREFANDDELETE(playerInfo);
                    }
                }

                // Update tick counters
                if (TimePassed != 0)
                {
                    ++global.m_TicksSinceRoundStarted;
                }

                global.m_TimeLeftInSecond += RealTimePassed;
                if (global.m_TimeLeftInSecond >= 1)
                {
                    global.m_TicksInLastSecond = global.m_TicksSinceLastSecond;
                    global.m_TicksSinceLastSecond = 0;
                    global.m_TimeLeftInSecond = 0;
                }
            }

            // Tick gameboard
            if (global.m_ActiveGameInfo.m_GameBoard != null)
            {
                global.m_ActiveGameInfo.m_GameBoard.Tick(RealTimePassed);
            }

            // Tick All Objects
            if (global.m_ActiveGameInfo.m_ObjectManager != null)
            {
                global.m_ActiveGameInfo.m_ObjectManager.TickAllObjects(RealTimePassed);
            }

            // Delete dead players.
            for (int i = 0; i < global.MAX_PLAYERS; ++i)
            {
                if ((global.m_ActiveGameInfo.m_Players[i] != null) && (global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted()))
                {
                    global.m_ActiveGameInfo.m_PlayersActive[i] = false;
                    global.m_ActiveGameInfo.m_Players[i] = null;
                }
            }

            // Minefield stuff
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                for (int i = 0; i < global.m_ActiveGameInfo.NUM_MAPS; ++i)
                {
                    for (int j = 0; j < global.m_ActiveGameInfo.MAP_WIDTH; ++j)
                    {
                        for (int k = 0; k < global.m_ActiveGameInfo.MAP_HEIGHT; ++k)
                        {
                            if (global.m_ActiveGameInfo.m_GameBoard.IsTileWalkedOn(i, j, k))
                            {
                                // if tile has been walked on latch to false.
                                global.m_ActiveGameInfo.m_GameBoard.SetTileMarkedAsMine(i, j, k, false);
                            }
                        }
                    }
                }
            }

            // Handle bomb flood if it is turned on.
            if (global.m_ActiveGameInfo.m_GameType == GameType.Classic && global.m_ActiveGameInfo.m_TimeLimit != 0)
            {
                global.m_ActiveGameInfo.m_TimeUntilNextFlood -= RealTimePassed;

                int TimePerBombFlood = 7;

                // Used for numbers on timeout tiles.
                float Temp = global.m_ActiveGameInfo.m_TimeUntilNextFlood;

                if (!global.m_ActiveGameInfo.m_Pathfinder[0].DEBUG_AnalyzedNodes &&
                    !global.m_ActiveGameInfo.m_Pathfinder[0].DEBUG_DangerNodes)
                {
                    for (int i = 0; i < global.m_ActiveGameInfo.NUM_MAPS; ++i)
                    {
                        for (int j = 0; j < global.m_ActiveGameInfo.MAP_WIDTH; ++j)
                        {
                            for (int k = 0; k < global.m_ActiveGameInfo.MAP_HEIGHT; ++k)
                            {
                                if (j == 0 || j == (global.m_ActiveGameInfo.MAP_WIDTH - 1) ||
                                    k == 0 || k == (global.m_ActiveGameInfo.MAP_HEIGHT - 1))
                                {
                                    global.m_ActiveGameInfo.m_GameBoard.SetDebugNumber(i, j, k, -1);
                                    if (global.m_ActiveGameInfo.m_RoundStarted)
                                    {
                                        if (global.m_ActiveGameInfo.m_TimeSinceRoundStarted < 
                                            global.m_ActiveGameInfo.m_TimeLimit && Temp < 8)
                                        {
                                            global.m_ActiveGameInfo.m_GameBoard.SetDebugNumber(i, j, k, (int)Temp+1);
                                        }
                                        else if (Temp > 0 && Temp < 3)
                                        {
                                            global.m_ActiveGameInfo.m_GameBoard.SetDebugNumber(i, j, k, (int)Temp+1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (global.m_ActiveGameInfo.m_RoundStarted && global.m_ActiveGameInfo.m_TimeUntilNextFlood < 0)
                {
                    global.m_ActiveGameInfo.m_TimeUntilNextFlood += TimePerBombFlood;

                    if (!global.m_ActiveGameInfo.m_OnlineMatch || global.m_ActiveGameInfo.m_GameServer)
                    {
                        MessageBombFlood msgBombFlood = new MessageBombFlood();
                        // Default type = bombs
                        if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.Balanced)
                        {
                            if (global.m_ActiveGameInfo.m_Rand.Next(3) == 0)
                            {
                                // gas
                                msgBombFlood.typeofflood = 1;
                                msgBombFlood.placement = global.m_ActiveGameInfo.m_Rand.Next(4);
                            }
                            else
                            {
                                // bombs
                                msgBombFlood.typeofflood = 0;
                                msgBombFlood.placement = global.m_ActiveGameInfo.m_Rand.Next(2);
                            }
                        }
                        else if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.Bombs)
                        {
                            // bombs
                            msgBombFlood.typeofflood = 0;
                            msgBombFlood.placement = global.m_ActiveGameInfo.m_Rand.Next(2);
                        }
                        else if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.Gas)
                        {
                            // gas
                            msgBombFlood.typeofflood = 1;
                            msgBombFlood.placement = global.m_ActiveGameInfo.m_Rand.Next(4);
                        }

                        msgBombFlood.Send();
                        msgBombFlood.SAFE_REDUCEREFANDDELETE(msgBombFlood);
                    }
                }
            }

            // Clean out win sound engine if done.
            if (global.m_WinSoundCue != null)
            {
                if (!global.m_WinSoundCue.IsPlaying)
                {
                    global.m_WinSoundCue = null;
                }
            }


            // Win conditions.
            if (!global.m_ActiveGameInfo.m_OnlineMatch || global.m_ActiveGameInfo.m_GameServer)
            {
                if (!GameTypes.CheckWinConditions())
                {
                    m_DelayBeforeRoundEnds = 2;
                    global.m_ActiveGameInfo.m_TimeWhenLastMinefieldRoundWasWon = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                }
                else
                {
                    if (m_DelayBeforeRoundEnds == 2)
                    {
                        if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield &&
                            GameTypes.CheckForPlayersOnRightEdgeOfPlayfield())
                        {
                            float bestTime = global.m_SaveInfo.m_BestTimes[global.m_ActiveGameInfo.m_NumMines / 10 - 1];
                            if (global.m_ActiveGameInfo.m_TimeSinceRoundStarted < bestTime)
                            {
                                // New best time!!!
                                global.m_SaveInfo.m_BestTimes[global.m_ActiveGameInfo.m_NumMines / 10 - 1] = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;

                                // Save changes..
                                Program.game.m_SaveGameRequested = true;
                            }
                        }
                    }

                    // Round over.
                    m_DelayBeforeRoundEnds -= RealTimePassed;
                    if (m_DelayBeforeRoundEnds <= 0)
                    {
                        if (global.m_WinSoundCue == null)
                        {
                            MessageRoundEnded endMessage = new MessageRoundEnded();
                            for (int i = 0; i < global.MAX_PLAYERS; ++i)
                            {
                                if (global.m_ActiveGameInfo.m_Players[i] != null)
                                {
                                    if (!global.m_ActiveGameInfo.m_Players[i].m_Dead &&
                                        global.m_ActiveGameInfo.m_Players[i].QueryCurrentAnim() == (int)PlayerAnim.VictoryDance)
                                    {
                                        global.m_ActiveGameInfo.m_Stats_PlayerCatchFireTimes[i] = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                                        global.m_ActiveGameInfo.m_Stats_Survived[i] = true;
                                        endMessage.winners[i] = 1;
                                        endMessage.teamthatwon = (byte)global.m_ActiveGameInfo.m_Players[i].QueryPlayerTeam();
                                    }
                                }
                            }

                            // Used to allow us 5 seconds before autorestart.
                            m_AutoStartTime = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;

                            global.m_ActiveGameInfo.m_Stats_GameDuration = global.m_ActiveGameInfo.m_TimeSinceRoundStarted;
                            endMessage.Send();
                            endMessage.SAFE_REDUCEREFANDDELETE(endMessage);
                        }
                    }
                }
            }



            // CLEANUP ...

            // Delete dead bombs and explosions
            if (global.m_ActiveGameInfo.m_ObjectManager != null)
            {
                global.m_ActiveGameInfo.m_ObjectManager.DeleteDeadObjects();
            }

            return validLoop;
        }
        #endregion
        #region (method) Cleanup
        public void Cleanup()
        {
            if (global.m_ActiveGameInfo.m_ObjectManager != null)
            {
                global.m_ActiveGameInfo.m_ObjectManager.Cleanup();
            }

            global.m_ActiveGameInfo.m_GameStarted = false;
        }
        #endregion
    }
}
