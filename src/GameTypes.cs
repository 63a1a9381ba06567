/*
 * Answers rule questions for the active game, reading everything from @global.m_ActiveGameInfo:
 * which level to load, how many players are needed, whether AIs are allowed, and whether the round
 * is over. Setup picks a built-in or user level using the map number stored for the current game
 * type. CheckWinConditions combines the two checking helpers. A Classic round ends when at most
 * one team or player is left. A Minefield round ends when someone reaches the right edge or nobody
 * is left.
 */
namespace CymeVan
{
    static public class GameTypes
    {
        public static void Setup()
        {
            int index;

            // Map numbers run through the built-in levels first and then the user levels. With 5
            // game levels, map number 3 loads m_GameLevels[3] and map number 7 loads
            // m_UserLevels[2].
            if (@global.m_ActiveGameInfo.m_MapNumber[(int)@global.m_ActiveGameInfo.m_GameType] < @global.m_NumGameLevels)
            {
                index = @global.m_ActiveGameInfo.m_MapNumber[(int)@global.m_ActiveGameInfo.m_GameType];
                LevelLayouts.SetupUserLevel(@global.m_GameLevels[index], @global.m_ActiveGameInfo.m_GameType);
            }
            else
            {
                index = @global.m_ActiveGameInfo.m_MapNumber[(int)@global.m_ActiveGameInfo.m_GameType] - @global.m_NumGameLevels;
                LevelLayouts.SetupUserLevel(@global.m_UserLevels[index], @global.m_ActiveGameInfo.m_GameType);
            }

        }
        /// <summary>
        /// Returns the fewest players the active game type needs: 2 for Classic and 1 for
        /// Minefield. Any other type calls the assert with false and, if execution goes on, gets 2.
        /// </summary>
        public static int GetMinPlayers()
        {
            if (@global.m_ActiveGameInfo.m_GameType == GameType.Classic)
            {
                return 2;
            }
            else if (@global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                return 1;

            }
            else
            {
                MyAssert.assert(false);
            }
            return 2;
        }
        /// <summary>
        /// Only Classic allows AI players. Minefield and any other type return false.
        /// </summary>
        public static bool AllowAIs()
        {
            if (@global.m_ActiveGameInfo.m_GameType == GameType.Classic)
            {
                return true;
            }
            else if (@global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                return false;

            }
            
            return false;

        }
        /// <summary>
        /// Counts what is still in the round: living players in a free-for-all, or teams in a team
        /// game. A player counts only if present, not queued for deletion, not a ghost and not
        /// dead.
        /// </summary>
        public static int GetTeamSlashPlayerCount()
        {
            int i;

            if (@global.m_ActiveGameInfo.m_TeamGame)
            {
                uint teamcount = 0;
                // Holds the team of the last counted player. A team is counted whenever it differs
                // from that one, so counted players on teams 1, 1, 2 give 2.
                int teamnum = -1;

                for (i = 0; i < @global.MAX_PLAYERS; i++)
                {
                    if (@global.m_ActiveGameInfo.m_Players[i] != null)
                    {
                        //Make sure we are up to date with our anim, so when we check for
                        //collision with another player we don't have strangeness
                        //if we grabbed a powerup, for instance, but haven't updated
                        //our anim
                        @global.m_ActiveGameInfo.m_Players[i].QueryCurrentAnim();

                        int ct2 = @global.m_ActiveGameInfo.m_Players[i].QueryPlayerTeam();
                        if ((!@global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted()) &&
                            (!@global.m_ActiveGameInfo.m_Players[i].m_IsAGhost) && //Ghosts aren't really there
                            (!@global.m_ActiveGameInfo.m_Players[i].m_Dead)) //Dead players don't count too
                        {
                            if ((ct2 != teamnum) || (teamnum == -1))
                            {
                                teamnum = ct2;
                                teamcount++;
                            }
                        }
                    }
                }
                return (int) teamcount;


            }
            else
            {
                uint count = 0;

                for (i = 0; i < @global.MAX_PLAYERS; i++)
                {
                    if (@global.m_ActiveGameInfo.m_Players[i] != null)
                    {
                        //Make sure we are up to date with our anim, so when we check for
                        //collision with another player we don't have strangeness
                        //if we grabbed a powerup, for instance, but haven't updated
                        //our anim
                        @global.m_ActiveGameInfo.m_Players[i].QueryCurrentAnim();

                        if ((!@global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted()) &&
                            (!@global.m_ActiveGameInfo.m_Players[i].m_IsAGhost) && //Ghosts aren't really there
                            (!@global.m_ActiveGameInfo.m_Players[i].m_Dead)) //Dead players don't count too
                        {
                            count++;
                        }
                    }
                }

                return (int)count;
            }
        }
        /// <summary>
        /// Returns true if any present, not-deleted player who is not in the Died animation stands
        /// in the last map column. Shifting right by 4 divides the position by 16 to get the
        /// column, so 300 gives column 18.
        /// </summary>
        public static bool CheckForPlayersOnRightEdgeOfPlayfield()
        {
            for (int i = 0; i < @global.MAX_PLAYERS; i++ )
            {
				if (@global.m_ActiveGameInfo.m_Players[i] != null )
				{
					int x = @global.m_ActiveGameInfo.m_Players[i].QueryPosX() >> 4;
					if (x == (@global.m_ActiveGameInfo.MAP_WIDTH-1))
					{
						// This check uses the Died animation, not the m_Dead and m_IsAGhost fields
						// that the counting helper tests.
						int CurrentAnim = @global.m_ActiveGameInfo.m_Players[i].QueryCurrentAnim();
						if ((!@global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted()) && (CurrentAnim != (int) PlayerAnim.Died))
						{
							return true;
						}
					}
				}
            }
            return false;
        }
        /// <summary>
        /// Returns true when the round should end. Both modes return false before m_RoundStarted is
        /// set, and any other game type never ends here.
        /// </summary>
        public static bool CheckWinConditions()
        {

            if (@global.m_ActiveGameInfo.m_GameType == GameType.Classic)
            {
                // A count of 0 also ends the round, so it ends even when every last player dies at
                // the same time.
                if ((@global.m_ActiveGameInfo.m_RoundStarted) && (GetTeamSlashPlayerCount() <= 1))
                    return true;
            }
            else if (@global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                if (@global.m_ActiveGameInfo.m_RoundStarted)
                {
                    // In Minefield, a player standing in the last column ends the round, and so
                    // does having no counted player left.
                    if (CheckForPlayersOnRightEdgeOfPlayfield())
                    {
                        return true;
                    }
                    if (GetTeamSlashPlayerCount() == 0)
                    {
                        return true;
                    }

                }
                else
                {
                    return false;
                }

            }
            return false;
        }
    }
}
