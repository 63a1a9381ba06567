/*
 * Drives a computer-controlled player by choosing a target tile with the per-player pathfinder,
 * turning the path into held direction keys and deciding when to press the bomb button. TickAI
 * runs every tick but only does the expensive search on one tick in eight per player number, and
 * after a random stall set by the difficulty. Between searches it keeps steering toward the
 * waypoint stored in dmap, dtx and dty. Before it can act, Reset must size the path buffer and
 * TurnAIOn must enable it. The difficulty fields set by SetAIPDifficultyProperties change the
 * stalls, the bomb cooldown, the walk speed and the greed and aggression weights passed to map
 * analysis.
 */
using System;

namespace CymeVan
{
    public class AIPlayerObject : PlayerObject
    {
        #region Private Types
        /// <summary>
        /// Selects which analysis a full AI tick runs; TickAI moves a player with no health into
        /// OnFire, and Reset is the only shown place that sets LookingForPower again.
        /// </summary>
        private enum AIState 
        { 
            SurvivingAtAllCosts = 0,
            LookingForPower,
            Attacking,
            OnFire
        };
         
        #endregion

        /// <summary>
        /// Starts in LookingForPower, the only state whose search can also decide to drop a bomb.
        /// </summary>
        private AIState m_AIState = AIState.LookingForPower;

        public bool m_AIOn;
        private AIType m_AIType;

        private int m_NumNodesInPath;
        int[] m_Path;
        /// <summary>
        /// dmap, dtx and dty hold the waypoint the keys steer toward; -1 means none is set yet.
        /// </summary>
        int dmap;
        int dtx;
        int dty;
        /// <summary>
        /// Pathfinder node to move to once the current waypoint is reached, or -1 when no further
        /// step is queued.
        /// </summary>
        int m_NextDestNode;
        int m_FinalNode;
        /// <summary>
        /// Upper limit on the score AnalyzeMap may return; 999 acts as no limit, and lowering it
        /// makes the AI settle for lesser targets.
        /// </summary>
        int m_BestScoreAllowed;
        /// <summary>
        /// Real-time moment before which full AI ticks are skipped, used for the random stalls.
        /// </summary>
        double m_NextDecisionTime;
        double m_LastTimeBombDropped = -100;

        // Difficulty Variables
        private double m_MinDelayBetweenBombDrops;
        private int m_Greed = 5;
        private int m_Aggression = 9;
        private bool m_IgnoreHumansIfOnFire;
        private float m_MaxRandomStall_EveryTick;
        private float m_MaxRandomStall_Pickup;
        private bool m_OnlyDropBombsAtDestination;
        #region Constructor and Destructor
        public AIPlayerObject()
        {
            m_AIOn = false;
            m_AIType = AIType.Easy;

            dmap = -1;
            dtx = -1;
            dty = -1;
            m_NextDestNode = -1;

            m_NumNodesInPath = 0;

            m_BestScoreAllowed = 999;

            // Overrides the -100 initializer, so the bomb cooldown runs from launch time zero; on
            // Easy no bomb is dropped until 4 seconds have passed.
            m_LastTimeBombDropped = 0;
        }

        ~AIPlayerObject()
        {

        }
        #endregion
        public override void Reset()
        {
            base.Reset();
            // Allocates one slot per node across every map, so GetPath can write a path of any
            // length into the buffer.
            m_Path = new int[@global.m_ActiveGameInfo.NUM_MAPS * @global.m_ActiveGameInfo.MAP_WIDTH * @global.m_ActiveGameInfo.MAP_HEIGHT];
            m_AIState = AIState.LookingForPower;
            // Reapplies the difficulty values after the base reset.
            SetAIPDifficultyProperties();
        }

        public void TurnAIOn()
        {
            m_AIOn = true;
            // Sets the waypoint to the current tile so the player holds still until the first full
            // tick chooses a target.
            dmap = QueryMap();
            dtx = QueryTileX();
            dty = QueryTileY();
            // Enabling the AI always resets it to Easy; a caller wanting another level must call
            // ChangeAIType afterwards.
            ChangeAIType(AIType.Easy);
        }

        public AIType GetAIType()
        {
            return m_AIType;
        }

        public void ChangeAIType(AIType type)
        {
            m_AIType = type;
            SetAIPDifficultyProperties();
        }

        /// <summary>
        /// Only the three listed types are handled; any other value keeps whatever settings were
        /// applied before.
        /// </summary>
        private void SetAIPDifficultyProperties()
        {
            if (m_AIType == AIType.Easy)
            {
                m_IgnoreHumansIfOnFire = true;
                m_MinDelayBetweenBombDrops = (double)4.0f;
                m_MaxRandomStall_EveryTick = (float)0.2f;
                m_MaxRandomStall_Pickup = (float)1.0f;
                m_OnlyDropBombsAtDestination = true;
                m_Greed = 9;
                m_Aggression = 5;
                m_WalkSpeedModifier = (float)0.75f;
            }
            if (m_AIType == AIType.Medium)
            {
                m_IgnoreHumansIfOnFire = false;
                m_MinDelayBetweenBombDrops = (double)2.0f;
                m_MaxRandomStall_EveryTick = (float)0.3f;
                m_MaxRandomStall_Pickup = (float)0.5f;
                m_OnlyDropBombsAtDestination = true;
                m_Greed = 7;
                m_Aggression = 7;
                m_WalkSpeedModifier = (float)0.8f;
            }
            if (m_AIType == AIType.Hard)
            {
                m_IgnoreHumansIfOnFire = false;
                m_MinDelayBetweenBombDrops = 0;
                m_MaxRandomStall_EveryTick = (float)0.0f;
                m_MaxRandomStall_Pickup = (float)0.0f;
                m_OnlyDropBombsAtDestination = false;
                m_Greed = 5;
                m_Aggression = 9;
                m_WalkSpeedModifier = (float)1.0f;
            }
        }
        public void ReactToPickup()
        {
            
            // Delays the next full decision by a random time in [0, m_MaxRandomStall_Pickup)
            // seconds, so up to 1 second on Easy and none on Hard.
            double chanceToStall = @global.m_ActiveGameInfo.m_Rand.NextDouble() * m_MaxRandomStall_Pickup;
            m_NextDecisionTime = @global.m_RealTimePassedSinceLaunched + chanceToStall;
        }
        #region Tick functions

        public override void Tick(float TimePassed)
        {
            // In replay or without AI the walk speed goes back to normal, so only an AI-driven
            // player moves at its difficulty's speed.
            if (@global.m_ActiveGameInfo.m_InReplayMode)
            {
                m_WalkSpeedModifier = (float)1.0f;
                base.Tick(TimePassed);
                return;
            }
            if(!m_AIOn)
            {
                m_WalkSpeedModifier = (float)1.0f;
                base.Tick(TimePassed);
                return;
            }
            base.Tick(TimePassed);
             
        }
        public override void TickAI(float TimePassed)
        {
            // Don't tick AI if they are dead
            // Trigger on fire mode if they are on fire (independent of time passed since last decision)
            if (m_Dead)
                return;
            if (!m_AIOn)
                return;
            // While movement is locked no keys are recomputed, so the last keys set stay in
            // effect.
            if (m_MovementLocked)
                return;
            if (m_Health <= 0)
                m_AIState = AIState.OnFire;
            // Space out the AI CPU time
            if (@global.m_TicksSinceRoundStarted % 8 == m_PlayerNum)
                AIWorkCalledFromThread(true);
            else
                AIWorkCalledFromThread(false);
        }
        /// <summary>
        /// Computes this tick's held keys; when the player is on no map (map == -1) nothing is done
        /// and the previous keys remain.
        /// </summary>
        public void AIWorkCalledFromThread(bool RunFullAITick)
        {
            int map = @global.QueryMap((int)m_PosZ);
            if (map != -1)
            {

                // Converts pixel position to a tile index with 16-pixel tiles, rounding to the
                // nearest tile: x = 23 gives (31 >> 4) = 1, x = 24 gives (32 >> 4) = 2.
                int tx = ((int)m_PosX + 8) >> 4;
                int ty = ((int)m_PosY + 8) >> 4;
                int curnode = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].CalculateNodeNumber(map, tx, ty);
                int bestscore = 0;
                bool DropBomb = false;
                bool Override = false;
                // A pending random stall turns a scheduled full tick into a steer-only tick.
                if (@global.m_RealTimePassedSinceLaunched < m_NextDecisionTime)
                    RunFullAITick = false;
               

                if (RunFullAITick)
                {
                    double chanceToStall = @global.m_ActiveGameInfo.m_Rand.NextDouble() * m_MaxRandomStall_EveryTick;
                    m_NextDecisionTime = @global.m_RealTimePassedSinceLaunched + chanceToStall;

                    // Clears the pathfinder's search data before this tick's searches.
                    @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].Reset();

                    int found = -1;

                    if (m_PlayerNum == 1)
                        found = -1;

                    if (m_AIState == AIState.LookingForPower)
                    {
                        bool TestBomb = true;
                        // On Easy and Medium a bomb is only considered once the player stands on
                        // its current waypoint tile.
                        if (m_OnlyDropBombsAtDestination)
                        {
                            if (map != dmap || tx != dtx || ty != dty)
                            {
                                TestBomb = false;
                            }
                        }
                        if (TestBomb && !@global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].QueryNodeRecentlyTested(curnode))
                        {
                            // Backs up the node data before a simulated bomb is planted at this
                            // tile with this player's power, then checks whether a safe area can
                            // still be reached; RestoreNodes below must run after every simulation
                            // or the fake bomb would stay in later searches.
                            @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].BombTest_BackupNodes();
                            @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].BombTest_PlantBomb(map, tx, ty, m_Power);
                            int testfind = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindSafeArea(m_PlayerNum, map, tx, ty, false);
                            if (testfind != -1)
                            {
                                // We are worth dropping a bomb at to better ourselves
                                DropBomb = true;
                            }
                            else
                            {
                                // Marks this tile so the unsafe bomb test is not repeated here
                                // while the mark holds.
                                @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].SetNodeRecentlyTested(curnode);
                                if (bestscore > 1)
                                    m_BestScoreAllowed = bestscore - 1;
                            }
                            @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].BombTest_RestoreNodes();
                        }
                        // Scores reachable tiles using greed and aggression, then caps the result
                        // at m_BestScoreAllowed.
                        bestscore = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].AnalyzeMap(m_PlayerNum, map, tx, ty, m_Power, m_Greed, m_Aggression);
                        if (bestscore > m_BestScoreAllowed)
                            bestscore = m_BestScoreAllowed;
                        if (DropBomb)
                        {
                            bool WorthDroppingBomb = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].BombTest_WorthDroppingBomb(curnode);
                            if (!WorthDroppingBomb)
                                DropBomb = false;
                        }
                        // A flaming player about to reach this tile forces a bomb and sets
                        // Override, which skips the cooldown check further down.
                        if (@global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].BombTest_IsAboutToBeRunOverByFlamingPlayer(curnode))
                        {
                            DropBomb = true;
                            Override = true;
                        }
                        if (bestscore != -1)
                        {
                            found = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindNodeWithScore(m_PlayerNum, map, tx, ty, bestscore, false);
                        }
                        if (found != -1)
                        {
                            if (found != curnode)
                            {
                                // A target other than the current tile is dropped if it was
                                // recently marked, which sends the search to the fallbacks below.
                                if (@global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].QueryNodeRecentlyTested(found))
                                {
                                    // This node was recently tested
                                    found = -1;
                                }
                            }
                        }
                        // If the best target is the tile already occupied and no bomb is planned,
                        // the search is repeated with its last flag set to get a different result.
                        if (found == curnode && DropBomb == false)
                        {
                            found = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindNodeWithScore(m_PlayerNum, map, tx, ty, bestscore, true);
                        }
                        if (found == -1)
                        {
                            // A limit of 1 is put back to 999 so later searches are not capped any
                            // more.
                            if (m_BestScoreAllowed == 1) // We were trying to lower our best score because we recently tested a node, but wanted to force a 0 node now
                                m_BestScoreAllowed = 999;
                            // Couldn't find anything better, let's just find a safe area
                            found = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindSafeArea(m_PlayerNum, map, tx, ty, false);
                        }
                        if (found == -1)
                        {
                            // Second safe-area search with its last flag set, tried only when the
                            // first found nothing.
                            found = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindSafeArea(m_PlayerNum, map, tx, ty, true);
                        }
                    }
                    else
                    {
                        if (m_AIState == AIState.Attacking)
                        {
                        }
                        else
                        {
                            if (m_AIState == AIState.OnFire)
                            {
                                // When on fire the AI scores tiles with the on-fire analysis and
                                // picks a target with the unsafe search; m_IgnoreHumansIfOnFire is
                                // passed through on Easy.
                                bestscore = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].AnalyzeMapOnFire(m_PlayerNum, map, tx, ty, m_IgnoreHumansIfOnFire);
                                found = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].FindNodeWithScoreUnsafe(m_PlayerNum, map, tx, ty, bestscore, false);
                                
                            }
                        }
                    }

                    if (found != -1)
                    {
                        m_FinalNode = found;
                        m_NextDestNode = -1;
                        // GetPath fills m_Path and returns its length; the code reads it from the
                        // end, skipping index n-1, taking index n-2 as the next waypoint and index
                        // n-3 as the one after. With n = 4 the waypoint is m_Path[2] and
                        // m_NextDestNode is m_Path[1].
                        m_NumNodesInPath = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].GetPath(m_Path, found);
                        if (m_NumNodesInPath > 0 && found != curnode)
                        {
                            int testnode;
                            if (m_NumNodesInPath == 1)
                                testnode = m_Path[0];
                            else
                                testnode = m_Path[m_NumNodesInPath - 2];
                            if (m_NumNodesInPath > 2)
                                m_NextDestNode = m_Path[m_NumNodesInPath - 3];
                            PathInfo node = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].GetNode(testnode);
                            dmap = node.map;
                            dtx = node.tx;
                            dty = node.ty;
                        }
                        else
                        {
                            // With no usable path, or when the target is the current tile, the
                            // waypoint is the final node itself.
                            PathInfo node = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].GetNode(m_FinalNode);
                            dmap = node.map;
                            dtx = node.tx;
                            dty = node.ty;
                        }
                    }
                }

                uint newKeysHeld = 0;

                // Distance in pixels from the tile origin (tx << 4, ty << 4) that counts as
                // standing on the tile.
                int threshold = 4;
                // Update our decision if we are at our destination
                if (DropBomb && Override==false)
                {
                    // If we have decided we don't want to drop a bomb yet (because of bomb cooldown), DropBomb better be false here
                    if ((@global.m_RealTimePassedSinceLaunched - m_LastTimeBombDropped) < m_MinDelayBetweenBombDrops)
                        DropBomb = false;

                }
                if (DropBomb && Math.Abs(m_PosY - (ty << 4)) <= threshold && Math.Abs(m_PosX - (tx << 4)) <= threshold)
                {
                    // Selective bomb drop delay is handled before this statement. We are positive this isn't here just for delaying bombs only
                    int numbombsbyplayer = @global.m_ActiveGameInfo.m_ObjectManager.CountBombsByPlayer(m_PlayerNum);
                    // The button is only pressed while this player has fewer live bombs than
                    // m_NumBombs, but the plan below is cleared either way.
                    if (numbombsbyplayer < m_NumBombs)
                    {
                        m_LastTimeBombDropped = @global.m_RealTimePassedSinceLaunched;
                        newKeysHeld |= (int)HeldKeys.button1;
                   }
                    // Removes the score limit and the queued targets so the next full tick picks a
                    // new target after the bomb.
                    m_BestScoreAllowed = 999;
                    m_NextDestNode = -1;
                    m_FinalNode = -1;
                }
                // Moves on to the queued waypoint once the current one is reached; only one step
                // is queued, so later steps come from the next full tick's new path.
                if (m_FinalNode != curnode && QueryMap() == dmap && QueryTileX() == dtx && QueryTileY() == dty && m_NextDestNode != -1)
                {
                        PathInfo node = @global.m_ActiveGameInfo.m_Pathfinder[m_PlayerNum].GetNode(m_NextDestNode);
                        dmap = node.map;
                        dtx = node.tx;
                        dty = node.ty;
                }
                // Move toward our current/new destination (whether we just changed the destination or we were already moving somewhere)
                if (dmap == map)
                {
                    // Keys come from comparing tiles on each axis separately, so a horizontal and
                    // a vertical key can be held at once; up and left lower the tile index.
                    if (dty < ty)
                        newKeysHeld |= (int)HeldKeys.up;
                    else
                        if (dty > ty)
                            newKeysHeld |= (int)HeldKeys.down;
                    if (dtx < tx)
                        newKeysHeld |= (int)HeldKeys.left;
                    else
                        if (dtx > tx)
                            newKeysHeld |= (int)HeldKeys.right;
                }

                // Stop moving if we have reached our final destination node
                if (m_FinalNode == curnode)
                {                          
                    // When on fire and at the final node, keys are chosen from the offset to any
                    // living player standing on the same tile, on each axis where that offset is
                    // over 4 pixels.
                    if (m_AIState == AIState.OnFire)
                    {
                        // Don't stop inside that human player that is at our same tile
                        for (int i = 0; i < @global.MAX_PLAYERS; i++)
                        {
                            if (i != m_PlayerNum && @global.m_ActiveGameInfo.m_Players[i] != null && !(@global.m_ActiveGameInfo.m_Players[i].QueryHealth() <= 0))
                            {
                                int ppmap = @global.m_ActiveGameInfo.m_Players[i].QueryMap();
                                if (ppmap == map)
                                {
                                    int pptx = @global.m_ActiveGameInfo.m_Players[i].QueryTileX();
                                    int ppty = @global.m_ActiveGameInfo.m_Players[i].QueryTileY();
                                    if (pptx == tx && ppty == ty)
                                    {
                                        float pposx = @global.m_ActiveGameInfo.m_Players[i].QueryPosX();
                                        float pposy = @global.m_ActiveGameInfo.m_Players[i].QueryPosY();
                                        if (m_PosY - pposy > threshold)
                                            newKeysHeld |= (int)HeldKeys.up;
                                        else
                                            if (m_PosY - pposy < -threshold)
                                                newKeysHeld |= (int)HeldKeys.down;
                                        if (m_PosX - pposx > threshold)
                                            newKeysHeld |= (int)HeldKeys.left;
                                        else
                                            if (m_PosX - pposx < -threshold)
                                                newKeysHeld |= (int)HeldKeys.right;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                    // Otherwise the player is pulled onto the tile origin, stopping once within 4
                    // pixels on both axes.
                    if (m_PosY - (ty << 4) >= threshold)
                        newKeysHeld |= (int)HeldKeys.up;
                    else
                        if (m_PosY - (ty << 4) <= -threshold)
                            newKeysHeld |= (int)HeldKeys.down;
                    if (m_PosX - (tx << 4) >= threshold)
                        newKeysHeld |= (int)HeldKeys.left;
                    else
                        if (m_PosX - (tx << 4) <= -threshold)
                            newKeysHeld |= (int)HeldKeys.right;
                    // No key needed means the AI is settled on its target, so the limit is lowered
                    // to bestscore - 1: a score of 5 lets the next analysis go no higher than 4.
                    if (newKeysHeld == 0)
                    {
                        // We weren't able to keep moving (didn't need to)
                        // Lowering m_BestScoreAllowed will only have an effect in desperation mode
                        if (bestscore > 1)
                            m_BestScoreAllowed = bestscore - 1;
                    }
                }
                }
                // Always writes the keys, so an empty set stops the player.
                SetKeysHeld(newKeysHeld);
            }

        }
        #endregion
        #region Drawing
        /// <summary>
        /// Draws exactly as the base class does.
        /// </summary>
        public override void DrawSprite(TilesInfo TI, int scrx, int scry, Directions dirfaced, int screen, float sortposy, int frame, int lastseenanim)
        {
            base.DrawSprite(TI, scrx, scry, dirfaced, screen, sortposy, frame, lastseenanim);
        }
        #endregion
    }
}
