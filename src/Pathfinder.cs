using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CymeVan
{
	public class Pathfinder
	{
		 public bool  DEBUG_DangerNodes= false,  DEBUG_AnalyzedNodes = false;
		
		protected PathInfo[]             m_Nodes;
		protected float[]                m_BackupTimeUntilFlames;
		private int                     m_NumNodes;
		protected int[]                 m_OpenNodes;
		private int                     m_NumOpen;
		
		private int                     MAX_TIMEUNTILFLAMES = 99999;
		
		private int                		m_BestScore = -1;
		
		private int                     m_NumMaps, m_MapWidth, m_MapHeight;
		
		/// <summary>
		/// Ten slots are enough: the normal expansion fills at most 4 neighbours, 1 lift move and 1
		/// hole drop (6), and the on-fire expansion fills at most 2 before the 4 neighbours.
		/// </summary>
		private int[]                   m_NodesToAdd = new int[10];
		
		/// <summary>
		/// One row per player number, so player numbers 0 to 7 are the valid range. Each row is a
		/// permutation of the four neighbour slots. FindLowestFInOpen keeps the first of equal f
		/// values, so each row gives that player a different tie-break between equally short
		/// routes.
		/// </summary>
		private int[,]            		m_Order = {{0, 1, 2, 3}, {1, 2, 3, 0}, {2, 3, 0, 1}, {3, 0, 1, 2},
													{0, 3, 2, 1}, {1, 0, 3, 2}, {2, 1, 0, 3}, {3, 2, 1, 0}};
		
		public Pathfinder(int maps, int width, int height)
		{
			m_NumNodes = maps * width * height;
			m_Nodes = new PathInfo[m_NumNodes];
			m_BackupTimeUntilFlames = new float[m_NumNodes];
			m_OpenNodes = new int[m_NumNodes];
			m_NumMaps = maps; m_MapWidth = width; m_MapHeight = height;
			
			Reset();
		}
		
		public PathInfo GetNode(int num) { return m_Nodes[num]; }
		
		public void SetNodeRecentlyTested(int nodenum)
		{
			m_Nodes[nodenum].TimeTestedForBombDrop = @global.m_RealTimePassedSinceLaunched;
		}
		
		public bool QueryNodeRecentlyTested(int nodenum)
		{
			double timepassed = @global.m_RealTimePassedSinceLaunched - m_Nodes[nodenum].TimeTestedForBombDrop;
			
			// A node counts as recently tested for one second of real time after
			// SetNodeRecentlyTested.
			if(timepassed > 1)
				return false;
			return true;
		}
		
		/// <summary>
		/// A trial bomb only changes timeuntilflames, so a backup, plant and restore around a test
		/// leaves the real danger map untouched.
		/// </summary>
		public void BombTest_BackupNodes()
		{
			for(int i = 0; i < m_NumNodes; ++i)
				m_BackupTimeUntilFlames[i] = m_Nodes[i].timeuntilflames;
		}

		public void BombTest_RestoreNodes()
		{
			for(int i = 0; i < m_NumNodes; ++i)
				m_Nodes[i].timeuntilflames = m_BackupTimeUntilFlames[i];
		}

		public void BombTest_PlantBomb(int map, int tx, int ty, int bombrange)
		{
			// Is there already a known explode time for this tile?  If so, we're fine.
			int index = CalculateNodeNumber(map, tx, ty);
			float explodetime = @global.TOTALTIMETOEXPLODE;
			
			// If the tile is already threatened sooner, the new bomb is chained to go off then,
			// and its arms spread that earlier time.
			if(m_Nodes[index].timeuntilflames > explodetime)
				m_Nodes[index].timeuntilflames = explodetime;
			else
				explodetime = m_Nodes[index].timeuntilflames;
			
			//We don't really care about the explode times of nodes behind us if there's
			//a bomb in front of us (that will explode first), so let's handle those cases now
			for(int i = 0; i < 4; ++i)
			{
				int dirx = 0, diry = 0;
				if(i == 0) dirx = 1;
				else if(i == 1) dirx = -1;
				else if(i == 2) diry = 1;
				else if(i == 3) diry = -1;
				
				// Unlike the full danger pass, trial arms use no spread delay and are not followed
				// into gas.
				for(int j = 1; j <= bombrange; ++j)
				{
					int nodex = tx + dirx * j, nodey = ty + diry * j;
					
					index = CalculateNodeNumber(map, nodex, nodey);
					
					// If we hit edge of board
					if(index == -1) break;
					
					// Check to see if we hit any blocks
					ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, nodex, nodey);
					if(type == ObjectType.Block || type == ObjectType.BreakableBlock) break;

					if(m_Nodes[index].timeuntilflames > explodetime)
						m_Nodes[index].timeuntilflames = explodetime;
				}
			}
		}

		/// <summary>
		/// Worth a bomb when the tile scored for blocks, players or powerups, or when a burning
		/// player is about to cross it.
		/// </summary>
		public bool BombTest_WorthDroppingBomb(int nodenum)
		{
			if(m_Nodes[nodenum].score > 0) return true;
			
			if(m_Nodes[nodenum].playerinflames) return true;

			return false;
		}
		
		public bool BombTest_IsAboutToBeRunOverByFlamingPlayer(int nodenum)
		{
			if(m_Nodes[nodenum].playerinflames) return true;
			return false;
		}
		
		/// <summary>
		/// A routine designed to get the nodes looking like they need to look
		/// for a pathfinding.  It's a quicker function than reset, so use it
		/// when appropriate.
		/// </summary>
		protected void QuickReset()
		{
			m_NumOpen = 0;
			for (int i = 0; i < m_NumNodes; ++i)
			{
				m_Nodes[i].parent = -1;
				m_Nodes[i].heappos = -1;
				m_Nodes[i].closed = false;
				m_Nodes[i].open = false;
				// 99199 marks an unreached node: it is above any real step cost, so the first
				// relaxation always wins. h of -1 means not yet computed.
				m_Nodes[i].f = 0; m_Nodes[i].g = 99199; m_Nodes[i].h = -1;
			}
		}
		
		/// <summary>
		/// AnalyzeNode treats -1 as "not scored yet" and skips any other value, so this must run
		/// before scores are recomputed.
		/// </summary>
		public void ResetScore()
		{
			for(int i = 0; i < m_NumNodes; ++i)
			{
				m_Nodes[i].score = -1;
			}
		}
		
		public void Reset()
		{
			m_NumOpen = 0;
			m_BestScore = -1;
			
			//resetting the nodes
			int i = 0;
			for(int y = 0; y < m_NumMaps; ++y)
			{
				for(int j = 0; j < m_MapHeight; ++j)
				{
					for(int x = 0; x < m_MapWidth; ++x)
					{
						m_Nodes[i].parent = -1;
						m_Nodes[i].heappos = -1;
						m_Nodes[i].closed = false;
						m_Nodes[i].open = false;
						m_Nodes[i].f = 0; m_Nodes[i].g = 99199; m_Nodes[i].h = -1;
						m_Nodes[i].map = y; m_Nodes[i].tx = x; m_Nodes[i].ty = j;

						m_Nodes[i].score = -1;
						m_Nodes[i].timeuntilflames = 99999;
						
						m_Nodes[i].timelefttospread = 0;
						
						m_Nodes[i].playerinflames = false;
						
						// Holes get 9 instead of the 99999 "never dangerous" value, so a hole is
						// never picked as a safe place to stop, but it still allows a route
						// through it.
						if(@global.m_ActiveGameInfo.m_GameBoard.IsTileAHole(y, x, j))
							m_Nodes[i].timeuntilflames = 9;


						i++;
					}
				}
			}
			
			
			for(int i2 = 0; i2 < @global.m_ActiveGameInfo.m_GameBoard.m_NumElevatorPairs; ++i2)
			{
				int mapone = @global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i2].mapnumbers[0],
					maptwo = @global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i2].mapnumbers[1];
				for(int j = 0; j < 2; ++j)
				{
					// Only the second lift of a complete pair is used; it marks the same tile on
					// both linked maps with the same non-safe value as holes.
					if(j != 1 || !@global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i2].isapair)
						continue;
					ElevatorObject this_elevator_node = @global.m_ActiveGameInfo.m_GameBoard.m_ElevatorPairs[i2].elevators[j];
					MyAssert.assert(this_elevator_node != null);
					int eltx = this_elevator_node.QueryTileX();
					int elty = this_elevator_node.QueryTileY();
					
					// Bottom elevator
					int this_elevator_node_number = CalculateNodeNumber(mapone, eltx, elty);
					m_Nodes[this_elevator_node_number].timeuntilflames = 9;
					
					// Top elevator, if it's there
					this_elevator_node_number = CalculateNodeNumber(maptwo, eltx, elty);
					m_Nodes[this_elevator_node_number].timeuntilflames = 9;
				 }
			}
			
			
			// Next, go through the board and fix all the problems with 'timeuntilflames'
			//	(1) Fix the tiles that contain bombs, setting the time until flames to the bomb count down time
			//	(2) Fix the tiles that contain flames, setting the time until flames to 0.  Then spread those away from the center
			//        and report back how long it will take for the flames to get to each tile
			//	(4) Fix the time until flames on the four corners of the board
			
			CalculateSafeTimeForAllTiles();
		}
		
		
		/// <summary>
		/// Private function to this class.
		/// This routine finds the safe time for a given square, and to fill the flames out from it.
		/// </summary>
		private void CalculateSafeTimeForAllTiles()
		{
			int i = 0;
			
			int map, tx, ty, nodenum;
			
			// (4) Fix the time until flames on the four corners of the board
			
			if(@global.m_ActiveGameInfo.m_TimeLimit != 0 && @global.m_ActiveGameInfo.m_TimeUntilNextFlood < 3f)
			{
				for(map = 0; map < @global.m_ActiveGameInfo.NUM_MAPS; ++map)
				{
					for(tx = 0; tx < @global.m_ActiveGameInfo.MAP_WIDTH; ++tx)
					{
						for(ty = 0; ty < @global.m_ActiveGameInfo.MAP_HEIGHT; ++ty)
						{
							if(tx != 0 && tx != @global.m_ActiveGameInfo.MAP_WIDTH - 1 && ty != 0 && 
								ty != @global.m_ActiveGameInfo.MAP_HEIGHT - 1)
							   continue;
							
							nodenum = CalculateNodeNumber(map, tx, ty);
							m_Nodes[nodenum].timeuntilflames = @global.m_ActiveGameInfo.m_TimeUntilNextFlood;
						}
					}
				}
				
			}
									
			// (1) Fix the tiles that contain bombs, setting the time until flames to the bomb count down time
			for(i = 0; i < @global.MAX_BLOCKS; ++i)
			{
				BombObject bomb = (BombObject)@global.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.Bomb, i);
				
				if(bomb != null)
				{
					map = bomb.QueryMap(); 
					tx = bomb.QueryTileX(); 
					ty = bomb.QueryTileY();
					nodenum = bomb.QueryNodeNumber();
					float explodetime = bomb.GetTimeToExplosion();
					
					bool bombcenterisdangerous = CalculateDangerForSingleTile(nodenum, map, tx, ty, explodetime, explodetime, false);
					
					// A bomb that has already done damage is treated as blocked at its centre, so
					// its arms are not projected.
					if(bomb.GetDidDamage())
						bombcenterisdangerous = true;
					
					if(!bombcenterisdangerous)
					{
						// Lets loop through the four cardinal directions, 
						// we don't want to add the spread time for the first tile from the bomb
						// but will be adding it for every other tile.
						for(int dir = 0; dir < 4; ++dir)
						{
							// Which direction are we checking?
							// Which tile to the left/right of the bomb?
							int dirx = 0, diry = 0;
							
							if(dir == 0)      dirx = 1;
							else if(dir == 1) dirx = -1;
							else if(dir == 2) diry = 1;
							else if(dir == 3) diry = -1;
							
							// The counter is raised at the top of the body so that `continue` on
							// an off-board tile still advances it.
							for(int checkdist = 0; checkdist < bomb.GetRange(); )
							{
								// No need to loop at 0, because we have already checked this,
								// and we set it to false above.
								
								checkdist++;
								
								// Which tile will we be checking on this loop?
								// Note that the bomb has different range and that getnode
								// will tell us to stop if we are blocked by a block.
								
								int checktilex = tx + dirx * checkdist;
								int checktiley = ty + diry * checkdist;
								
								int checknodenum = CalculateNodeNumber(map, checktilex, checktiley);
								
								// If node is -1, then we hit the edge of the board,
								// so we don't care about it
								
								if(checknodenum == -1) continue;

								
								
								// The first tile out burns exactly at explodetime and each further
								// tile one spread step later. Example: explodetime 2.0, spread
								// 0.1, third tile out gives 2.0 + 2 × 0.1 = 2.2.
								float addtimeforthisnode = explodetime + (checkdist-1)*@global.m_FlameSpreadTime;
								bool tileisdangerous =
									CalculateDangerForSingleTile(checknodenum, map, checktilex, checktiley, explodetime, addtimeforthisnode, false);

								if(tileisdangerous)
									break;
							}
						}
					}
				}
				
				FlameObject flame = (FlameObject)@global.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.Flame, i);
				if(flame != null)
				{
					map = flame.QueryMap();
					tx = flame.QueryTileX();
					ty = flame.QueryTileY();
					nodenum = flame.QueryNodeNumber();
					m_Nodes[nodenum].timeuntilflames = 0;
					
					int life = flame.GetLife();
					
					CalculateDangerForSingleTile(nodenum, map, tx, ty, 0, 0, false);
					
					float addtimeforthisnode = flame.GetTimeUntilSpread();
					
					// The flame is followed along its facing, one tile per remaining life point,
					// each tile one spread step later than the one before. It stops early at a
					// tile that ends spreading.
					while(life > 1)
					{
						int flanim = flame.QueryCurrentAnim();
						if(flanim == 0)
							ty++;
						else if(flanim == 2)
							ty--;
						else if(flanim == 1 && !flame.GetFlipHorizontal())
							tx++;
						else if(flanim == 1 && flame.GetFlipHorizontal())
							tx--;
						
						nodenum = CalculateNodeNumber(map, tx, ty);
						
						// If node is -1, then we hit the edge of the board,
						// so we don't care about it
						
						if(nodenum == -1) break;
						
						bool tileisdangerous =
								CalculateDangerForSingleTile(nodenum, map, tx, ty, addtimeforthisnode, addtimeforthisnode, false);

							
						
						if(tileisdangerous) break;
						
						life--;

						addtimeforthisnode += @global.m_FlameSpreadTime;
							

					}
				}
			}
			
			// (5) Account for players who are now in flames or dead, but may have
			//     traveled the path
			for(i = 0; i < @global.MAX_PLAYERS; ++i)
			{
				if(@global.m_ActiveGameInfo.m_Players[i] == null) continue;
				if(@global.m_ActiveGameInfo.m_Players[i].QueryHealth() > 0.0f) continue;
				if(@global.m_ActiveGameInfo.m_Players[i].m_Dead) continue;
				if(@global.m_ActiveGameInfo.m_Players[i].m_IsAGhost) continue;
				
				int tempmap = @global.m_ActiveGameInfo.m_Players[i].QueryMap();
				int temptx = @global.m_ActiveGameInfo.m_Players[i].QueryTileX();
				int tempty = @global.m_ActiveGameInfo.m_Players[i].QueryTileY();
				
				for(map = 0; map < @global.m_ActiveGameInfo.NUM_MAPS; ++map)
				{
					// Only maps at or below the burning player's map are marked; a map of -1 marks
					// them all.
					if(tempmap != -1 && tempmap < map) continue;
					
					for(int dir = 0; dir < 2; ++dir)
					{
						int dirx = 0, diry = 0;
						if(dir == 0) dirx = 1;
						else if(dir == 1) dirx = -1;


						for(int dist = 0; dist < @global.m_ActiveGameInfo.m_Players[i].QueryNumTilesPlayerCanRunOnFire() + 1; ++dist)
						{

							for(int dir2 = 0; dir2 < 2; ++dir2)
							{
								diry = 0;
								if(dir2 == 0) diry = 1;
								else if(dir2 == 1) diry = -1;

								for(int dist2 = 0; dist2 < @global.m_ActiveGameInfo.m_Players[i].QueryNumTilesPlayerCanRunOnFire() - dist + 1; ++dist2)
								{
									int nodetx = temptx + dirx * dist;
									int nodety = tempty + diry * dist2;

									nodenum = CalculateNodeNumber(map, nodetx, nodety);

									// Are these nodes on fire?
									float timeuntilflammable = (dist + dist2) * 0.2f;

									CalculateDangerForSingleTile(nodenum, map, nodetx, nodety, timeuntilflammable, timeuntilflammable, true);
									
								}
							}
						}
					}
				}
			}
			
		}
		
		
		/// <summary>
		/// Use this in insert/pull-out situations
		/// </summary>
		
		protected bool CalculateDangerForSingleTile(int nodenum, int map, int tx, int ty, float time, float explodetime, bool thisdangerisfromaplayeronfire)
		{
			// Interpretation of the values:
			
			// timeuntilflames < 0  MEANS we stop processing, as this is either a block or breakablebock
			// timeuntilflames == 0 MEANS we stop processing, as this is on fire and never clear
			// timeuntilflames == MAX_TIMEUNTILFLAMES MEANS this tile is not dangerous "at all"
			//    (note it doesn't necessarily mean the SAFEST area, as every open tile
			//    will be set to MAX_TIMEUNTILFLAMES)
			// any other time means this tile is dangerous in that number of seconds
			//
			
			// Check if we are on the board or not, return true if not
			if(!@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, tx, ty))
				return true;
				
			// Check the tile type, is it a block or a breakable block?  If so, return true
			ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			if(type == ObjectType.Block || type == ObjectType.BreakableBlock)
				return true;
			
			
			// Is there gas on this tile?  If so, let's process all of those nodes before anything else
			MyAssert.assert(nodenum != -1);
			int gasnum = @global.m_ActiveGameInfo.m_GameBoard.GetGasIndex(map, tx, ty);
			if(gasnum != -1)
			{
				GasCloudObject gas = (GasCloudObject)@global.m_ActiveGameInfo.m_ObjectManager.GetObject(ObjectType.GasCloud, gasnum);
				SetAllGasNodesToExplodeAtTime(nodenum, explodetime, explodetime, gas.GetTimeUntilSpread(), -1);
			}
			
			if(m_Nodes[nodenum].timeuntilflames > time)
			{
				m_Nodes[nodenum].timeuntilflames = explodetime;
				
				// We want to set this, but we don't want to override
				// a false value, because that suggests a danger from a bomb (due to me
				// not wanting to mess with the code anymore).
				if(thisdangerisfromaplayeronfire && m_Nodes[nodenum].timeuntilflames < 0.5f)
					m_Nodes[nodenum].playerinflames = thisdangerisfromaplayeronfire;
			}
			
			//may screw up stuff n lines below but don't want to touch the danger stuffsies
			if(gasnum != -1)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Floods a gas cloud outward by recursion, giving every reached tile the same explode
		/// time. timelefttospread works as the visited mark: a node is only re-entered when reached
		/// with more spread time left than before. If spreadtimeleft is not above the stored value
		/// (0 after Reset), the call returns at once.
		/// </summary>
		protected void SetAllGasNodesToExplodeAtTime(int nodenum, float explodetime, float spreadtimeleft, float spreadtimefromlastnode, int directionincoming)
		{
			if(m_Nodes[nodenum].timelefttospread < spreadtimeleft)
			{
				m_Nodes[nodenum].timelefttospread = spreadtimeleft;
			}
			else return;
			
			
			if(m_Nodes[nodenum].timeuntilflames > explodetime)
				m_Nodes[nodenum].timeuntilflames = explodetime;
			
			
			for(int i = 0; i < 4; ++i)
			{
				int m = m_Nodes[nodenum].map;
				int x = m_Nodes[nodenum].tx;
				int y = m_Nodes[nodenum].ty;
				
				// directionincoming is the neighbour index used to reach this node (0 = y+1, 1 =
				// y-1, 2 = x+1, 3 = x-1). Each step skips its opposite, so the flood never steps
				// straight back. -1 allows all four.
				if(i == 0 && directionincoming != 1)
					y++;
				else if(i == 1 && directionincoming != 0)
					y--;
				else if(i == 2 && directionincoming != 3)
					x++;
				else if(i == 3 && directionincoming != 2)
					x--;
				else continue;
				
				int nn = CalculateNodeNumber(m, x, y);
				
				if(nn == -1) continue;
				
				ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(m, x, y);
				if(type == ObjectType.BreakableBlock || type == ObjectType.Block)
					continue;
				
				bool isgas = @global.m_ActiveGameInfo.m_GameBoard.IsTileGasFilled(m, x, y);
				// Gas tiles pass the full remaining spread time on. Each clear tile uses up one
				// spread interval, and later ones use GAS_SPREAD_TIME. Example: 1.0 left with 0.4
				// per tile reaches 0.6 and then 0.2, and stops when nothing is left.
				if(!isgas)
				{
					if(spreadtimeleft <= 0) continue;
					float spreadleft = spreadtimeleft - spreadtimefromlastnode;
					
					if(m_Nodes[nn].timelefttospread < spreadleft || m_Nodes[nn].timeuntilflames > explodetime)
						SetAllGasNodesToExplodeAtTime(nn, explodetime, 
							spreadleft, GasCloudObject.GAS_SPREAD_TIME, i);
				}
				else
				{
					if(m_Nodes[nn].timelefttospread < spreadtimeleft || m_Nodes[nn].timeuntilflames > explodetime)
						SetAllGasNodesToExplodeAtTime(nn, explodetime, spreadtimeleft, spreadtimefromlastnode, i);
				}
			}
		}
		
		/// <summary>
		/// This routine calculates the score for each node.  The score is how
		/// much it will help the player to be on this node if he/she plants a bomb
		/// on it.
		/// </summary>
		public int AnalyzeMap(int playernum, int map, int tx, int ty, int power, int greed, int aggression)
		{
			int m, x, y;
			int index = CalculateNodeNumber(map, tx, ty);
			
			m_BestScore = -1;
			
			// Only want to drop bombs where we have bombs to drop
			bool havebombstodrop = false;
			int numbombsondisplay = @global.m_ActiveGameInfo.m_ObjectManager.CountBombsByPlayer(playernum);
			if(numbombsondisplay < @global.m_ActiveGameInfo.m_Players[playernum].m_NumBombs)
				havebombstodrop = true;
			
			// Loop through every tile
			for(m = 0; m < m_NumMaps; ++m)
			{
				for(y = 0; y < m_MapHeight; ++y)
				{
					for(x = 0; x < m_MapWidth; ++x)
					{
						// Calculate node # 
						index = CalculateNodeNumber(m, x, y);
						AnalyzeNode(playernum, index, power, greed, aggression, havebombstodrop);
					}
				}
			}
			
			return m_BestScore;
		}
		
		public void AnalyzeNode(int playernum, int nodenum, int power, int greed, int aggression, bool havebombstodrop)
		{
			// Our score has been calculated already.
			if(m_Nodes[nodenum].score != -1) return;
			
			int map = m_Nodes[nodenum].map;
			int tx = m_Nodes[nodenum].tx;
			int ty = m_Nodes[nodenum].ty;
			
			if(!@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, tx, ty)) return;
			
			ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			// Occupied tiles keep -1, which the score searches never match for a positive target.
			if(type == ObjectType.Block || 
			   type == ObjectType.Bomb || 
			   type == ObjectType.BreakableBlock ||
			   type == ObjectType.FakeBomb)
			{
				m_Nodes[nodenum].score = -1;
				return;
			}
			// A powerup tile starts at greed, and the block and player bonuses below only raise
			// the score.
			if(type == ObjectType.PowerUp) m_Nodes[nodenum].score = greed;
			
			// Check how many blocks we will hit
			int temp_BonusScoreForBlocks = 0;
			for(int dir = 0; dir < 4; ++dir)
			{
				int dirx = 0, diry = 0;
				if(dir == 0) dirx = 1;
				else if(dir == 1) dirx = -1;
				else if(dir == 2) diry = 1;
				else if(dir == 3) diry = -1;
				
				if(!@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, tx + dirx, ty + diry))
					continue;
				type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx + dirx, ty + diry);
				if(type == ObjectType.BreakableBlock) 
					temp_BonusScoreForBlocks++;
				else
					continue;
			}
			
			for(int p = 0; p < @global.MAX_PLAYERS; ++p)
			{
				if(p == playernum) continue;
				if (@global.m_ActiveGameInfo.m_Players[p] == null) continue;
				if (@global.m_ActiveGameInfo.m_Players[p].QueryHealth() <= 0.0f) continue;
				
				if(@global.m_ActiveGameInfo.m_TeamGame && 
						@global.m_ActiveGameInfo.m_Players[p].m_Team == @global.m_ActiveGameInfo.m_Players[playernum].m_Team)
					continue;                                           

				int smap = @global.m_ActiveGameInfo.m_Players[p].QueryMap();
				if (smap != map) continue;
				int ptx = @global.m_ActiveGameInfo.m_Players[p].QueryTileX();
				int pty = @global.m_ActiveGameInfo.m_Players[p].QueryTileY();
				bool pisai = @global.m_ActiveGameInfo.m_Players[p].m_AIOn;				
				
				// Check if this player is close enough to get good points, 
				// but is also in sight
				int playerdist = -1;
				
				// Only rivals in the same row or column count; any other rival leaves playerdist
				// at -1 and is skipped.
				if (ptx == tx) playerdist = System.Math.Abs(pty - ty);
				else if (pty == ty) playerdist = System.Math.Abs(ptx - tx);
				
				// HACK.  AI's TELEPORT!  Arrrrgggg.
				// So we created this evil hack that won't let them die to an instant
				// teleport.
				int scoreforplayeroutofflames = power;
				if(pisai) scoreforplayeroutofflames++;
				
				if(playerdist <= 0 || playerdist > scoreforplayeroutofflames ||
				   !IsPathClearBetweenPoints(smap, ptx, pty, map, tx, ty, true))
					continue;

				// Example: power 3 and a rival 2 away gives 0 after the clamp, so the bonus is the
				// full aggression. An AI rival 4 away gives 1 and scores aggression - 1.
				playerdist -= power;
				if (playerdist < 0)
				{
					playerdist = 0;
				}

				
				int temp_BonusScoreForPlayers = aggression - playerdist;
				
				if (m_Nodes[nodenum].score < temp_BonusScoreForPlayers)
				{
					// Without a bomb to drop, a rival in range still marks the tile with 1, so the
					// tile stays a goal.
					if(havebombstodrop)
						m_Nodes[nodenum].score = temp_BonusScoreForPlayers;
					else
						m_Nodes[nodenum].score = 1; // Lets trace the path to where we will be dropping 
					                               // bombs so they don't get scared away.
				}

			}
			
			//ONE MORE FINAL HACK:
			// We want to get to elevators when they're not fully lowered 
			// so that when we drop bombs by them, we don't get the tip of an 
			// elevator in them.  So let's CLEAR the scores for non-clear elevators

			if (@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(m_Nodes[nodenum].map, m_Nodes[nodenum].tx, m_Nodes[nodenum].ty, false))
			{
				m_Nodes[nodenum].score = 0;
			}
			// Blocks are not as important as players, so we will only change the
			// score if it is not a player
			else if (m_Nodes[nodenum].score < temp_BonusScoreForBlocks)
			{
				m_Nodes[nodenum].score = temp_BonusScoreForBlocks;
			}
			
			if(m_Nodes[nodenum].score > m_BestScore)
				m_BestScore = m_Nodes[nodenum].score;
		}
		
		/// <summary>
		/// AnalyzeNodeOnFire is always called with squarestandingon true here, so occupied tiles
		/// are scored rather than rejected.
		/// </summary>
		public int AnalyzeMapOnFire(int playernum, int map, int tx, int ty, bool ignorehumans)
		{
			// If there are only two AI's online, ignore that.
			if(@global.m_ActiveGameInfo.GetNumAIPlayersNotOnFire() <= 1)
				ignorehumans = false;
			
			int m, x, y;
			int index = CalculateNodeNumber(map, tx, ty);
			
			m_BestScore = -1;
			
			// Loop through every tile
			for(m = 0; m < m_NumMaps; ++m)
			{
				for(y = 0; y < m_MapHeight; ++y)
				{
					for(x = 0; x < m_MapWidth; ++x)
					{
						// Calculate node # 
						index = CalculateNodeNumber(m, x, y);
						AnalyzeNodeOnFire(playernum, index, true, ignorehumans);
					}
				}
			}
			
			return m_BestScore;
		}
		
		public void AnalyzeNodeOnFire(int playernum, int nodenum, bool squarestandingon, bool ignorehumans)
		{
			// Our score has been calculated already.
			if(m_Nodes[nodenum].score != -1) return;
			
			int map = m_Nodes[nodenum].map;
			int tx = m_Nodes[nodenum].tx;
			int ty = m_Nodes[nodenum].ty;
			
			if(!@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(map, tx, ty)) return;
			
			ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			if(!squarestandingon)
			{
				// bbs have already been taken care of by IsTileWalkable
				if(type == ObjectType.Block ||
					type == ObjectType.Bomb || 
					type == ObjectType.BreakableBlock ||
					type == ObjectType.FakeBomb)
				{
					m_Nodes[nodenum].score = -1;
					return;
				}
			}
			
			m_Nodes[nodenum].score = 0;
			
			for(int p = 0; p < @global.MAX_PLAYERS; ++p)
			{
				if(p == playernum) continue;
				if(@global.m_ActiveGameInfo.m_Players[p] == null) continue;
				if(@global.m_ActiveGameInfo.m_Players[p].QueryHealth() <= 0.0f) continue;
				if(ignorehumans && !@global.m_ActiveGameInfo.m_Players[p].m_AIOn) continue;
				
				if(@global.m_ActiveGameInfo.m_TeamGame && 
						@global.m_ActiveGameInfo.m_Players[p].m_Team == @global.m_ActiveGameInfo.m_Players[playernum].m_Team)
					continue;                                           

				int smap = @global.m_ActiveGameInfo.m_Players[p].QueryMap();
				if (smap != map) continue;
				int ptx = @global.m_ActiveGameInfo.m_Players[p].QueryTileX();
				int pty = @global.m_ActiveGameInfo.m_Players[p].QueryTileY();
				
				// Check if this player is close enough to get good points, 
				// but is also in sight
				int playerdist = -1;
				
				if (ptx == tx) playerdist = System.Math.Abs(pty - ty);
				else if (pty == ty) playerdist = System.Math.Abs(ptx - tx);
				
				if(playerdist < 0 || 
				   !IsPathClearBetweenPoints(smap, ptx, pty, map, tx, ty, false))
					continue;

				// A burning player's target is the nearest rival in a clear line. A rival on the
				// same tile gives 999, and each tile of distance takes one off.
				int temp_BonusScoreForPlayers = 999 - playerdist;
				
				
				if (m_Nodes[nodenum].score < temp_BonusScoreForPlayers)
				{
					m_Nodes[nodenum].score = temp_BonusScoreForPlayers;
				}

			}
			
			if(m_Nodes[nodenum].score > m_BestScore)
				m_BestScore = m_Nodes[nodenum].score;
		}
		
		// Assumes smap == dmap and stx is not near dtx and sty is not near dty
		// This will return true also on powerups
		public bool IsPathClearBetweenPoints(int smap, int stx, int sty, int dmap, int dtx, int dty, bool stopcheckingatpowerups)
		{
			int dirx = 0, diry = 0;
			
			if(smap != dmap) return false;
			
			int xmin = stx - dtx;
			
			if(xmin < 0) dirx = 1;
			else if(xmin > 0) dirx = -1;
			else
			{
				xmin = sty - dty;
				if(xmin < 0) diry = 1;
				else if(xmin > 0) diry = -1;
				else return true;
			}
			for (int m = 1; m < System.Math.Abs(xmin); ++m)
			{
				MyAssert.assert(@global.m_ActiveGameInfo.m_GameBoard.IsValidTile(smap, stx + dirx * m, sty + diry * m));
				
				ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(smap, stx + dirx * m, sty + diry * m);
				if(type == ObjectType.BreakableBlock ||
					type == ObjectType.Block ||
					type == ObjectType.Bomb ||
					type == ObjectType.FakeBomb ||
					(stopcheckingatpowerups && type == ObjectType.PowerUp))
				   return false;
			}

			return true;
		}
		
		/// <summary>
		/// Runs a search from the start tile toward endnodenum and returns nothing; the result is
		/// left in the parent links of the nodes, so GetPath must be called before any other search
		/// calls QuickReset.
		/// </summary>
		public void FindPath(int playernum, int smap, int sx, int sy, int emap, int ex, int ey)
		{
			int endnodenum = CalculateNodeNumber(emap, ex, ey);
			
			FindPath(playernum, smap, sx, sy, endnodenum);
		}
		
		public void FindPath(int playernum, int smap, int sx, int sy, int endnodenum)
		{
			QuickReset();
			
			int currentnode = CalculateNodeNumber(smap, sx, sy);
			
			AddToOpen(currentnode);
			m_Nodes[currentnode].g = 0;
			
			do
			{
				AddNeighboursToOpenList(playernum, currentnode, endnodenum, 1, false);
				
				m_Nodes[currentnode].closed = true;
				RemoveFromOpen(currentnode);
				
				// If open size is 0, we haven't found the node
				if(m_NumOpen == 0) 
					return;
				
				currentnode = FindLowestFInOpen();
				
			} while(currentnode != endnodenum);

		}
		
		public int FindNodeWithScore(int playernum, int smap, int sx, int sy, int score, bool ignorethisnode)
		{
			QuickReset();
			
			int currentnode = CalculateNodeNumber(smap, sx, sy);
			
			// The start tile is accepted only if it has the wanted score and is fully free of
			// danger.
			if(!ignorethisnode && m_Nodes[currentnode].score == score && m_Nodes[currentnode].timeuntilflames == MAX_TIMEUNTILFLAMES)
				return currentnode;
			
			AddToOpen(currentnode);
			m_Nodes[currentnode].g = 0;
			
			do
			{
				AddNeighboursToOpenList(playernum, currentnode, -1, 1, false);
				
				m_Nodes[currentnode].closed = true;
				RemoveFromOpen(currentnode);
				
				// If open size is 0, we haven't found the node
				if(m_NumOpen == 0) 
					return -1;
				
				currentnode = FindLowestFInOpen();
				
			} while(@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(m_Nodes[currentnode].map, 
					m_Nodes[currentnode].tx, m_Nodes[currentnode].ty, false)
					|| (m_Nodes[currentnode].timeuntilflames != MAX_TIMEUNTILFLAMES || 
							m_Nodes[currentnode].score != score));

			return currentnode;
		}

		public int FindNodeWithScoreUnsafe(int playernum, int smap, int sx, int sy, int score, bool ignorethisnode)
		{
			QuickReset();
			
			int currentnode = CalculateNodeNumber(smap, sx, sy);
			
			// Don't need to check when we're safe						  
			if(!ignorethisnode && m_Nodes[currentnode].score == score)
				return currentnode;
			
			AddToOpen(currentnode);
			m_Nodes[currentnode].g = 0;
			
			do
			{
				// Uses the on-fire expansion, which ignores flame timing, and a step cost of 1.25
				// instead of 1.
				AddNeighboursToOpenListOnFire(playernum, 
				                              currentnode, 
				                              -1, 
				                              1.25f);
				
				m_Nodes[currentnode].closed = true;
				RemoveFromOpen(currentnode);
				
				// If open size is 0, we haven't found the node
				if(m_NumOpen == 0) 
					return -1;
				
				currentnode = FindLowestFInOpen();
				
			} while(m_Nodes[currentnode].score != score);

			return currentnode;

		}

		public int FindSafeArea(int playernum, int smap, int sx, int sy, bool panic)
		{
			QuickReset();
			
			int currentnode = CalculateNodeNumber(smap, sx, sy);
			
			if(m_Nodes[currentnode].timeuntilflames == MAX_TIMEUNTILFLAMES) return currentnode;
			
			AddToOpen(currentnode);
			m_Nodes[currentnode].g = 0;
			
			do
			{
				
				AddNeighboursToOpenList(playernum, currentnode, -1, 1, panic);

				m_Nodes[currentnode].closed = true;
				RemoveFromOpen(currentnode);
				
				// If open size is 0, we haven't found the node
				if(m_NumOpen == 0) {
					int longesttimenodenum = FindLongestTimeToFlamesInClosedList();
					if(longesttimenodenum != -1 && !panic && 
						m_Nodes[longesttimenodenum].timeuntilflames != MAX_TIMEUNTILFLAMES)
						return -1;
					return longesttimenodenum;
				}
				
				currentnode = FindLowestFInOpen();
				
			}	while(m_Nodes[currentnode].timeuntilflames != MAX_TIMEUNTILFLAMES);

			return currentnode;
		}
		
		/// <summary>
		/// This assumes FindPath just ran and the data may still exist
		/// </summary>
		public int GetPath(int[] path, int emap, int ex, int ey)
		{
			int endnodenum = CalculateNodeNumber(emap, ex, ey);
			
			return GetPath(path, endnodenum);
		}
		
		/// <summary>
		/// Follows parent links from nodenum back to the search start, so path[0] is the end tile
		/// and the last entry is the start. path must hold the whole chain. The return value is the
		/// number of tiles written.
		/// </summary>
		public int GetPath(int[] path, int nodenum)
		{
			MyAssert.assert(nodenum != -1);
			
			int pathcount = 0;
			
			do
			{
				path[pathcount] = nodenum;
				pathcount++;
				
				nodenum = m_Nodes[nodenum].parent;
			} while(nodenum != -1);
			
			return pathcount;
		}
		
		private void AddToOpen(int nodenum)
		{
			if(!m_Nodes[nodenum].open)
			{
				m_OpenNodes[m_NumOpen] = nodenum;
				m_NumOpen++;
				m_Nodes[nodenum].open = true;
			}
		}
		
		/// <summary>
		/// Swaps in the last entry, so open-list order is not kept.
		/// </summary>
		private void RemoveFromOpen(int nodenum)
		{
			for(int i = 0; i < m_NumOpen; ++i)
			{
				if(m_OpenNodes[i] == nodenum)
				{
					m_NumOpen--;
					m_OpenNodes[i] = m_OpenNodes[m_NumOpen];
					return;
				}
			}
		}
		
		private int FindLongestTimeToFlamesInClosedList()
		{
			int i;
			float longesttime = 0;
			int longestnode = -1;
			
			for(i = 0; i < m_NumNodes; ++i)
			{
				float time = m_Nodes[i].timeuntilflames;
				if(!m_Nodes[i].closed || time <= longesttime) continue;
				
				longesttime = time;
				longestnode = i;
			}
			
			return longestnode;
		}
		
		/// <summary>
		/// Linear scan; the first open node with the lowest f wins ties, which is where the m_Order
		/// slot order matters.
		/// </summary>
		private int FindLowestFInOpen()
		{
			int i;
			float lowestf = 10000000;
			int lowestfnode = -1;
			
			for (i = 0; i < m_NumOpen; ++i)
			{
				if (m_Nodes[m_OpenNodes[i]].f < lowestf)
				{
					lowestf = m_Nodes[m_OpenNodes[i]].f;
					lowestfnode = m_OpenNodes[i];
				}
			}
			return lowestfnode;
		}
		
		/// <summary>
		/// Maps are stored one after another, rows within a map. Example: width 15, height 13, map
		/// 1, tile (2,3) gives 195 + 39 + 2 = 236. Off board in any axis gives -1.
		/// </summary>
		public int CalculateNodeNumber(int map, int tx, int ty)
		{
			if(tx < 0 || tx >= @global.m_ActiveGameInfo.MAP_WIDTH)
				return -1;
			if(ty < 0 || ty >= @global.m_ActiveGameInfo.MAP_HEIGHT)
				return -1;
			if(map < 0 || map >= @global.m_ActiveGameInfo.NUM_MAPS)
				return -1;
							
			return map * @global.m_ActiveGameInfo.MAP_WIDTH * @global.m_ActiveGameInfo.MAP_HEIGHT +
				ty * @global.m_ActiveGameInfo.MAP_WIDTH + tx;
		}

		
		/// <summary>
		/// timetogetthere is the step count on arrival. A tile that burns before the player can
		/// reach it is rejected unless panic is set. Panic also allows holes and lifts not ready to
		/// be ridden.
		/// </summary>
		private int CheckIfNodeIsClearAndReturnNodenum(int playernum, int map, int tx, int ty, float timetogetthere, bool panic)
		{
			int nodenum = CalculateNodeNumber(map, tx, ty);
			
			if(nodenum == -1)
			{
				return -1;
			}
			
			// Zero or below means burning now or solid, and is rejected even in panic.
			if(m_Nodes[nodenum].timeuntilflames <= 0)
			{
				return -1;
			}
			
			if(!panic && m_Nodes[nodenum].timeuntilflames < timetogetthere)
			{
				return -1;
			}
			
			if(m_Nodes[nodenum].closed)
			{
				return -1;
			}
			if (!@global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, tx, ty))
			{
				return -1;
			}

            if(!panic && @global.m_ActiveGameInfo.m_GameBoard.IsTileAHole(map, tx, ty))
            {
            	return -1;
            }
            
            // On map 1, a lift tile is refused while its car is on the map below or is moving
            // down.
            if(!panic && @global.m_ActiveGameInfo.m_Players[playernum].QueryMap() == 1 && @global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(map, tx, ty, true))
            {
            	ElevatorObject eo = @global.m_ActiveGameInfo.m_GameBoard.GetElevatorObject(map, tx, ty);
            	if(eo.QueryMap() == map - 1 || eo.GetDirectionMoving() == -1)
            	{
            		return -1;
            	}
            }
            
            
			// Objects on a tile: Block, BreakableBlock, Flame, Bomb, FakeBomb
			ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			if(type == ObjectType.Block || 
			   type == ObjectType.Bomb || 
			   type == ObjectType.BreakableBlock ||
			   type == ObjectType.Flame || 
			   type == ObjectType.FakeBomb)
			{
				return -1;
			}
			
			return nodenum;
		}
		
		private void AddNeighboursToOpenList(int playernum, int nodenum, int endnodenum, float speed, bool panic)
		{
			int i, nodetoadd;
			int map = m_Nodes[nodenum].map;
			int tx = m_Nodes[nodenum].tx;
			int ty = m_Nodes[nodenum].ty;
								
			int np = 0;
			// Every step costs speed, so g is the arrival time in step units used against
			// timeuntilflames.
			float tempoftimeafternode = m_Nodes[nodenum].g + speed;
			
			// The player is supposed to scan all 4 playerorders, it just
			// gets the tiles that should be scanned for and order for this
			// particular tiles
			
			
			// We want to add four routes below, order is important
			// top tile
			m_NodesToAdd[m_Order[playernum, 0]] = CheckIfNodeIsClearAndReturnNodenum(playernum, map, tx, ty-1, tempoftimeafternode, panic);
			// right tile
			m_NodesToAdd[m_Order[playernum, 1]] = CheckIfNodeIsClearAndReturnNodenum(playernum, map, tx+1, ty, tempoftimeafternode, panic);
			// bottom tile
			m_NodesToAdd[m_Order[playernum, 2]] = CheckIfNodeIsClearAndReturnNodenum(playernum, map, tx, ty+1, tempoftimeafternode, panic);
			// left tile
			m_NodesToAdd[m_Order[playernum, 3]] = CheckIfNodeIsClearAndReturnNodenum(playernum, map, tx-1, ty, tempoftimeafternode, panic);
			
			np = 4;  // all indexes less than np should contain valid nodes

            //		Occupies the square
            if (@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(map, tx, ty, false))
            {
                int maptop = @global.m_ActiveGameInfo.m_GameBoard.GetMapLevelOfTopOfElevatorShaft(map, tx, ty);
                ElevatorObject eo = @global.m_ActiveGameInfo.m_GameBoard.GetElevatorObject(map, tx, ty);
                float waittime = eo.QueryTimeBeforeWeStartMoving();
                // At the top of a shaft the route rides down. The wait is added to the arrival
                // time when the car is already here or still rising; a car already going down adds
                // no wait.
                if (maptop == map)
                {
                    tempoftimeafternode = m_Nodes[nodenum].g + speed;
                	if (eo.QueryMap() == maptop || eo.GetDirectionMoving() == 1)
                	{
                		tempoftimeafternode += eo.QueryTimeBeforeWeStartMoving();
                	}
                	else
                	{
                		//Don't wait, start dessending!
                		waittime = 0;
                	}
                	
                	if(m_Nodes[nodenum].timeuntilflames > waittime)
                	{
                		m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenum(playernum, map - 1, tx, ty, tempoftimeafternode, panic);
                		np++;
                	}
                }
                else if (eo.QueryMap() == map || eo.GetDirectionMoving() == -1)
                {
                	tempoftimeafternode = m_Nodes[nodenum].g + speed;
                	tempoftimeafternode += eo.QueryTimeBeforeWeStartMoving();
                	
                    if(m_Nodes[nodenum].timeuntilflames > tempoftimeafternode)
                    {
						m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenum(playernum, map + 1, tx, ty, tempoftimeafternode, panic);
						np++;
                    }
                }
                
            }

			// Is this a hole?
			if(@global.m_ActiveGameInfo.m_GameBoard.IsTileAHole(map, tx, ty))
			{
				// Dropping through a hole costs one step and lands on the same tile one map down.
				tempoftimeafternode = m_Nodes[nodenum].g + speed;
				
				m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenum(playernum, map - 1, tx, ty, tempoftimeafternode, panic);
				np++;
			}
						
			for(i = 0; i < np; ++i)
			{
				nodetoadd = m_NodesToAdd[i];
				
				if (nodetoadd != -1)
				{
					AddToOpen(nodetoadd);
//					 if not visited already OR if the g value for the current node is higher than the path through currentnode.
//					 Note: in current implementation should always be true.
					if (m_Nodes[nodenum].g + speed < m_Nodes[nodetoadd].g)
					{
						m_Nodes[nodetoadd].parent = nodenum;
						m_Nodes[nodetoadd].g = m_Nodes[nodenum].g + speed;
						if (m_Nodes[nodetoadd].h == -1)
						{
							m_Nodes[nodetoadd].h = CalculateH(nodetoadd, endnodenum);
						}
						m_Nodes[nodetoadd].f = m_Nodes[nodetoadd].g + m_Nodes[nodetoadd].h;
					}
				}
			}
		}
		
		/// <summary>
		/// The burning version has no timing, hole or lift-state checks, and accepts flame tiles,
		/// since a burning player cannot be hurt further by fire.
		/// </summary>
		private int CheckIfNodeIsClearAndReturnNodenumOnFire(int map, int tx, int ty, float timetogetthere)
		{
			int nodenum = CalculateNodeNumber(map, tx, ty);
			
			if(nodenum == -1)
			{
				return -1;
			}
			
			if(m_Nodes[nodenum].closed)
			{
				return -1;
			}
			
			if (!@global.m_ActiveGameInfo.m_GameBoard.IsTileWalkable(map, tx, ty))
			{
				return -1;
			}

			// Objects on a tile: Block, BreakableBlock, Bomb, FakeBomb
			ObjectType type = @global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(map, tx, ty);
			if(type == ObjectType.Block || 
			   type == ObjectType.Bomb || 
			   type == ObjectType.BreakableBlock ||
			   type == ObjectType.FakeBomb)
			{
				return -1;
			}
			
			return nodenum;
		}
		
		private void AddNeighboursToOpenListOnFire(int playernum, int nodenum, int endnodenum, float speed)
		{
			int i, nodetoadd;
			int map = m_Nodes[nodenum].map;
			int tx = m_Nodes[nodenum].tx;
			int ty = m_Nodes[nodenum].ty;
								
			int np = 0;
			float tempoftimeafternode = m_Nodes[nodenum].g + speed;
			
			// The player is supposed to scan all 4 playerorders, it just
			// gets the tiles that should be scanned for and order for this
			// particular tiles
			
			
            //		Occupies the square
            if (@global.m_ActiveGameInfo.m_GameBoard.IsElevatorOnTile(map, tx, ty, false))
            {
                int maptop = @global.m_ActiveGameInfo.m_GameBoard.GetMapLevelOfTopOfElevatorShaft(map, tx, ty);
                if (maptop == map)
                {
                    float temp = m_Nodes[nodenum].g + speed;
                    
                    m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenumOnFire(map - 1, tx, ty, temp);
                    np++;
                }
                else
                {
                	// Elevator is moving
                	ElevatorObject eo = @global.m_ActiveGameInfo.m_GameBoard.GetElevatorObject(map, tx, ty);
                    if (eo.QueryMap() == map || eo.GetIsMoving() && eo.GetDirectionMoving() == -1)
                    {
                        float temp = m_Nodes[nodenum].g + speed; 
                        
						m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenumOnFire(map + 1, tx, ty, temp);
						np++;
                    }
                }
            }

			// Is this a hole?
			if(@global.m_ActiveGameInfo.m_GameBoard.IsTileAHole(map, tx, ty))
			{
				float temp = m_Nodes[nodenum].g + speed; 
				
				m_NodesToAdd[np] = CheckIfNodeIsClearAndReturnNodenumOnFire(map - 1, tx, ty, temp);
				np++;
			}
			
			// We want to add four routes below, order is important
			// top tile
			m_NodesToAdd[np + m_Order[playernum, 0]] = CheckIfNodeIsClearAndReturnNodenumOnFire(map, tx, ty-1, tempoftimeafternode);
			// right tile
			m_NodesToAdd[np + m_Order[playernum, 1]] = CheckIfNodeIsClearAndReturnNodenumOnFire(map, tx+1, ty, tempoftimeafternode);
			// bottom tile
			m_NodesToAdd[np + m_Order[playernum, 2]] = CheckIfNodeIsClearAndReturnNodenumOnFire(map, tx, ty+1, tempoftimeafternode);
			// left tile
			m_NodesToAdd[np + m_Order[playernum, 3]] = CheckIfNodeIsClearAndReturnNodenumOnFire(map, tx-1, ty, tempoftimeafternode);
			

			np += 4;  // all indexes less than np should contain valid nodes

			
			for(i = 0; i < np; ++i)
			{
				nodetoadd = m_NodesToAdd[i];
				
				if (nodetoadd != -1)
				{
					AddToOpen(nodetoadd);
//					 if not visited already OR if the g value for the current node is higher than the path through currentnode.
//					 Note: in current implementation should always be true.
					if (m_Nodes[nodenum].g + speed < m_Nodes[nodetoadd].g)
					{
						m_Nodes[nodetoadd].parent = nodenum;
						m_Nodes[nodetoadd].g = m_Nodes[nodenum].g + speed;
						if (m_Nodes[nodetoadd].h == -1)
						{
							m_Nodes[nodetoadd].h = CalculateH(nodetoadd, endnodenum);
						}
						m_Nodes[nodetoadd].f = m_Nodes[nodetoadd].g + m_Nodes[nodetoadd].h;
					}
				}
			}
		}
		
		private int CalculateH(int node1, int node2)
		{
			// Always 0, so f equals g and every search here is a uniform-cost (Dijkstra-style)
			// expansion by step count, not a directed A*.
			return 0;
		}
	}
}
