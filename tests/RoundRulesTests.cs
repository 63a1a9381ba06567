/*
 * xUnit tests of round rules, each building a two-floor 15 by 9 level in StartRound that is
 * swapped into slot 0 of the game levels only until the lobby has started a round with both
 * keyboard players. The tests then send game messages (drop a bomb, set on fire, mark a tile) or
 * hold keys, and poll the board with WaitUntil, whose second argument bounds the wait in calls.
 * Tiles are addressed as map, x, y, with map 0 the ground floor and map 1 upstairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// The rules of a round, on an open two-floor level laid out by each test and played by the
    /// two keyboard players (slots 6 and 7).
    /// </summary>
    [Collection("game")]
    public class RoundRulesTests
    {
        readonly GameFixture m_Game;

        public RoundRulesTests(GameFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// Read anew on each use, so it follows whatever GameInfo global holds.
        /// </summary>
        static GameInfo Info { get { return global.m_ActiveGameInfo; } }

        /// <summary>
        /// Starts a round on an empty two-floor level, edited first. The keyboard's first player
        /// takes slot 0 and spawns at (2,4) on the ground floor; its second, added on Manage
        /// Players' second spot, takes slot 2 and spawns at (12,4) upstairs.
        /// </summary>
        void StartRound(Action<UserBuiltLevel> edit)
        {
            // Tiles and extra numbers are indexed [map, x, y].
            UserBuiltLevel level = new UserBuiltLevel { m_Name = "Test", m_BG = 0, m_Maps = 2, m_Width = 15, m_Height = 9 };
            level.m_Tiles = new EditorObject[2, 15, 9];
            level.m_ExtraNumber = new int[2, 15, 9];
            // Each row is {map, x, y} for spawn point number i, stored in m_ExtraNumber; only
            // spawn 0 is on the ground floor.
            int[,] spawns = { { 0, 2, 4 }, { 1, 14, 0 }, { 1, 12, 4 }, { 1, 14, 8 }, { 1, 7, 0 }, { 1, 7, 8 }, { 1, 0, 0 }, { 1, 0, 8 } };
            for (int i = 0; i < 8; i++)
            {
                level.m_Tiles[spawns[i, 0], spawns[i, 1], spawns[i, 2]] = EditorObject.SpawnPoint;
                level.m_ExtraNumber[spawns[i, 0], spawns[i, 1], spawns[i, 2]] = i;
            }
            // The edit runs after the spawns are set, so it can add to or overwrite them.
            edit(level);

            m_Game.ToLobby();
            // The real level 0 is kept so it can be put back once the round is running.
            UserBuiltLevel saved = m_Game.Run(() => global.m_GameLevels[0]);
            m_Game.Run(delegate ()
            {
                global.m_GameLevels[0] = level;
                GameTypes.Setup();
            });
            // Manage Players: the keyboard's second player joins.
            m_Game.Press(Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Escape, Keys.Up, Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => Info.m_RoundStarted && GameFixture.Screen<Screen_InGame_Lobby>() == null));
            // Restored only after the round has started, so the test level is in place while the
            // round begins.
            m_Game.Run(() => global.m_GameLevels[0] = saved);
            Assert.NotNull(Player(6));
            Assert.NotNull(Player(7));
        }

        static PlayerObject Player(int controller)
        {
            // Skips empty slots and gives null when no player has that controller number.
            return Info.m_Players.FirstOrDefault(p => p != null && p.m_ControllerNum == controller);
        }

        void DropBomb(int map, int tx, int ty, int range, float fuse)
        {
            // Sent inside Run; TimeToExplode is the fuse in seconds, going by the four-second note
            // below.
            m_Game.Run(() => new MessageDropBomb { map = map, tx = tx, ty = ty, range = range, TimeToExplode = fuse }.Send());
        }

        /// <summary>Every tile of the ground floor's row 4 that held a flame, over the frames given.</summary>
        HashSet<int> FlamesInRow(int map, int row, int frames)
        {
            // Columns collect over all passes, each a separate Run call, so a flame seen briefly
            // still counts.
            HashSet<int> seen = new HashSet<int>();
            for (int f = 0; f < frames; f++)
            {
                m_Game.Run(delegate ()
                {
                    for (int x = 0; x < Info.MAP_WIDTH; x++)
                        if (Info.m_GameBoard.GetTileObjectType(map, x, row) == ObjectType.Flame)
                            seen.Add(x);
                });
            }
            return seen;
        }

        [Fact]
        public void FlamesReachTheBombsRangeAndStopAtASolidBlock()
        {
            // The bomb at (6,6) with range 5 reaches 7 and 8 to the right but the block at 9 stops
            // it, so 9 and 10 stay clear; to the left it reaches 5 down to 1 and not 0. The bomb
            // at (9,2) with range 3 reaches down only to row 5, so it adds nothing on row 6.
            StartRound(level => level.m_Tiles[0, 9, 6] = EditorObject.SolidBlock);
            DropBomb(0, 9, 2, 3, 1);
            DropBomb(0, 6, 6, 5, 1);
            HashSet<int> row6 = FlamesInRow(0, 6, 150);
            Assert.Contains(7, row6);
            Assert.Contains(8, row6);
            Assert.DoesNotContain(9, row6);
            Assert.DoesNotContain(10, row6);
            Assert.Contains(1, row6);
            Assert.DoesNotContain(0, row6);
        }
    
        [Fact]
        public void TheLastPlayerStandingWinsAndTheLobbyReturns()
        {
            StartRound(level => { });
            // Slot 2 is the second keyboard player upstairs; slot 0 is the first, on the ground
            // floor.
            PlayerObject loser = m_Game.Run(() => Info.m_Players[2]), winner = m_Game.Run(() => Info.m_Players[0]);
            // The loser's own tile is set on fire.
            m_Game.Run(() => new MessageSetOnFire { player = 2, map = loser.QueryMap(), tx = loser.QueryTileX(), ty = loser.QueryTileY() }.Send());

            Assert.True(m_Game.WaitUntil(() => loser.m_IsAGhost, 900));
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null, 600));
            // The remaining player gets exactly one win and the round flag is cleared.
            Assert.Equal(1, winner.m_Wins);
            Assert.Equal(0, loser.m_Wins);
            Assert.False(m_Game.Run(() => Info.m_RoundStarted));
        }
    
        ObjectType Tile(int map, int x, int y)
        {
            return m_Game.Run(() => Info.m_GameBoard.GetTileObjectType(map, x, y));
        }

        [Fact]
        public void AFlameSetsOffAnotherBombAtOnce()
        {
            StartRound(level => { });
            // The first bomb at (5,6) with range 2 reaches (7,6), where the second bomb lies; its
            // vertical flames go down (5,7) and (5,8), not (7,7).
            DropBomb(0, 5, 6, 2, 1);
            DropBomb(0, 7, 6, 1, 4);
            // Only the second bomb's flames reach (7,7); its own fuse is four seconds.
            Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.GetTileObjectType(0, 7, 7) == ObjectType.Flame, 150));
        }

        [Fact]
        public void ABurntCrateLeavesItsPowerUp()
        {
            StartRound(level => { });
            // Coordinates are in pixels at 16 per tile, so 9*16, 6*16 is tile (9,6), which the
            // bomb at (7,6) with range 3 reaches.
            m_Game.Run(() => Info.m_ObjectManager.AddBreakableBlock(9 * 16, 6 * 16, 0, PowerType.Bomb));
            Assert.Equal(ObjectType.BreakableBlock, Tile(0, 9, 6));
            DropBomb(0, 7, 6, 3, 1);
            Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.GetTileObjectType(0, 9, 6) == ObjectType.PowerUp, 300));
        }

        [Fact]
        public void PowerUpsGiveABombMoreRangeAndBeans()
        {
            StartRound(level => { });
            PlayerObject player = m_Game.Run(() => Info.m_Players[0]);
            foreach (PowerType power in new[] { PowerType.Bomb, PowerType.Gas, PowerType.Beans })
            {
                // Each power-up is put on the player's own tile, and the wait ends once that tile
                // no longer holds one.
                m_Game.Run(() => Info.m_ObjectManager.AddPowerUp(player.QueryTileX() * 16, player.QueryTileY() * 16, 0, power));
                Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.GetTileObjectType(0, player.QueryTileX(), player.QueryTileY()) != ObjectType.PowerUp));
            }
            // After bomb, gas and beans the player has two bombs, power 2 and one gas.
            Assert.Equal((2, 2, 1), m_Game.Run(() => (player.m_NumBombs, player.m_Power, player.m_NumGas)));
        }

        [Fact]
        public void BeansReleaseGasThatAFlameIgnites()
        {
            StartRound(level => { });
            m_Game.Run(() => Info.m_Players[0].m_NumGas = 1);
            // S releases the gas on the first player's spawn tile (2,4), using up the single gas.
            m_Game.Press(Keys.S);
            Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.IsTileGasFilled(0, 2, 4)));
            Assert.Equal(0, m_Game.Run(() => Info.m_Players[0].m_NumGas));

            // The bomb's own flames stop at (2,4); only the burning gas reaches beside it.
            DropBomb(0, 2, 6, 2, 1);
            Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.GetTileObjectType(0, 1, 4) == ObjectType.Flame ||
                                              Info.m_GameBoard.GetTileObjectType(0, 3, 4) == ObjectType.Flame, 300));
        }

        [Fact]
        public void AnElevatorLiftsAPlayerAndAHoleDropsOne()
        {
            StartRound(delegate (UserBuiltLevel level)
            {
                // Both elevators carry extra number 1: one beside the first player on the ground
                // floor, one upstairs; the hole at (11,4) is next to the second player at (12,4).
                level.m_Tiles[0, 3, 4] = level.m_Tiles[1, 12, 7] = EditorObject.Elevator;
                level.m_ExtraNumber[0, 3, 4] = level.m_ExtraNumber[1, 12, 7] = 1;
                level.m_Tiles[1, 11, 4] = EditorObject.Hole;
            });
            PlayerObject below = m_Game.Run(() => Info.m_Players[0]), above = m_Game.Run(() => Info.m_Players[2]);
            // Right and J are held together for 20 frames; the test expects the players to swap
            // floors within 300.
            m_Game.Hold(20, Keys.Right, Keys.J);
            Assert.True(m_Game.WaitUntil(() => below.QueryMap() == 1 && above.QueryMap() == 0, 300));
        }

        [Fact]
        public void TheTimeoutFloodsTheEdgesWithBombs()
        {
            StartRound(level => { });
            m_Game.Run(delegate ()
            {
                Info.m_TimeoutType = TimeoutType.Bombs;
                // A zero wait makes the next flood due at once, so edge tiles (0,4) or (7,0) must
                // hold a bomb within 10.
                Info.m_TimeUntilNextFlood = 0;
            });
            Assert.True(m_Game.WaitUntil(() => Info.m_GameBoard.GetTileObjectType(0, 0, 4) == ObjectType.Bomb ||
                                              Info.m_GameBoard.GetTileObjectType(0, 7, 0) == ObjectType.Bomb, 10));
        }

        [Fact]
        public void AMarkedTileBlocksTheWayAndUnmarks()
        {
            StartRound(level => { });
            // (3,4) is the tile just right of the first player's spawn at (2,4).
            m_Game.Run(() => new MessageMarkAsMine { map = 0, tx = 3, ty = 4, mark = true }.Send());
            Assert.True(m_Game.Run(() => Info.m_GameBoard.IsTileMarkedAsMine(0, 3, 4)));
            m_Game.Hold(30, Keys.Right);
            // With the mark set, 30 frames of Right leave the player at x 2.
            Assert.Equal(2, m_Game.Run(() => Info.m_Players[0].QueryTileX()));

            m_Game.Run(() => new MessageMarkAsMine { map = 0, tx = 3, ty = 4, mark = false }.Send());
            m_Game.Hold(30, Keys.Right);
            // Once unmarked, the same 30 frames take the player past x 2.
            Assert.True(m_Game.Run(() => Info.m_Players[0].QueryTileX()) > 2);
        }
    
        [Fact]
        public void HoldingTheBombButtonWithGasTrailsOnPoursATrailThenDropsTheBomb()
        {
            StartRound(level => { });
            m_Game.Run(() => Info.m_FluidModeOn = true);
            m_Game.Hold(40, Keys.A, Keys.Right);
            // Power 1 gives three fluid tiles, of which all but two are poured.
            Assert.True(m_Game.Run(() => Info.m_GameBoard.IsTileFluidFilled(0, 2, 4)));
            Assert.False(m_Game.Run(() => Info.m_GameBoard.IsTileFluidFilled(0, 4, 4)));
            // The bomb counts as dropped once player 0 has one bomb on the board.
            Assert.True(m_Game.WaitUntil(() => Info.m_ObjectManager.CountBombsByPlayer(0) == 1));
        }

        [Fact]
        public void TabTogglesTheNameTags()
        {
            StartRound(level => { });
            bool shown = m_Game.Run(() => global.m_ShowNames);
            m_Game.Press(Keys.Tab);
            Assert.NotEqual(shown, m_Game.Run(() => global.m_ShowNames));
        }
    }
}
