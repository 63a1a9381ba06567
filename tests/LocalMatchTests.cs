/*
 * Plays local rounds as the keyboard player through the shared fixture. StartWithAIs answers the
 * box that offers AIs, then waits until the round has begun and the lobby is gone. The tests then
 * move the human, watch the AIs, set a player on fire by message, pause, and play a Minefield
 * round to its finish. Game state is read only inside Run, on the game thread.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// A local match driven through the keyboard: Play Game, the lobby and the round.
    /// </summary>
    [Collection("game")]
    public class LocalMatchTests
    {
        readonly GameFixture m_Game;

        public LocalMatchTests(GameFixture game)
        {
            m_Game = game;
        }

        static GameInfo Info { get { return global.m_ActiveGameInfo; } }

        PlayerObject[] Players()
        {
            return m_Game.Run(() => Info.m_Players.Where(p => p != null).ToArray());
        }

        /// <summary>Start Game, accepting the offer of AIs.</summary>
        void StartWithAIs()
        {
            // The first Enter opens the box; the second accepts the AIs.
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<MessageBoxScreen>() != null));
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => Info.m_RoundStarted && GameFixture.Screen<Screen_InGame_Lobby>() == null));
        }

        [Fact]
        public void PlayGameFillsTheRoundWithAIsAndTheKeyboardPlayerWalksAndBombs()
        {
            m_Game.ToLobby();
            PlayerObject human = Assert.Single(Players());
            Assert.Equal(6, human.m_ControllerNum);

            StartWithAIs();
            // The one human and seven AIs, which carry controller -1, fill all eight slots.
            Assert.Equal(8, Players().Length);
            Assert.Equal(7, Players().Count(p => p.m_ControllerNum == -1));

            int x = m_Game.Run(() => human.QueryPosX()), y = m_Game.Run(() => human.QueryPosY());
            m_Game.Hold(20, Keys.Right);
            m_Game.Hold(20, Keys.Down);
            // Twenty frames of Right and twenty of Down must raise x + y.
            Assert.True(m_Game.Run(() => human.QueryPosX() + human.QueryPosY()) > x + y);

            m_Game.Press(Keys.A);
            Assert.True(m_Game.WaitUntil(() => Info.m_ObjectManager.CountBombsByPlayer(human.QueryPlayerNum()) == 1));
        }
    
        void SetOnFire(PlayerObject player)
        {
            // The fire goes on the player's own map and tile.
            m_Game.Run(() => new MessageSetOnFire { player = player.QueryPlayerNum(), map = player.QueryMap(), tx = player.QueryTileX(), ty = player.QueryTileY() }.Send());
        }

        [Fact]
        public void AIsWalkAndDropBombs()
        {
            m_Game.ToLobby();
            StartWithAIs();
            PlayerObject[] ais = Players().Where(p => p.m_ControllerNum == -1).ToArray();
            // Each position becomes one number, x + 1000 y, so (5,3) gives 3005, and start and now
            // can be compared AI by AI.
            int[] start = m_Game.Run(() => ais.Select(p => p.QueryPosX() + 1000 * p.QueryPosY()).ToArray());
            bool bombed = false;
            // Allows up to 300 frames for any AI to have a bomb down.
            for (int frame = 0; frame < 300 && !bombed; frame++)
                bombed = m_Game.Run(() => ais.Any(p => Info.m_ObjectManager.CountBombsByPlayer(p.QueryPlayerNum()) > 0));
            Assert.True(bombed);
            int[] now = m_Game.Run(() => ais.Select(p => p.QueryPosX() + 1000 * p.QueryPosY()).ToArray());
            // At least four of the seven AIs must have moved.
            Assert.True(now.Where((position, i) => position != start[i]).Count() >= 4);
        }

        [Fact]
        public void YEndsARoundThatOnlyAIsAreLeftIn()
        {
            m_Game.ToLobby();
            StartWithAIs();
            PlayerObject human = Players()[0];
            SetOnFire(human);
            // Allows up to 900 frames, more than the default of 600.
            Assert.True(m_Game.WaitUntil(() => human.m_IsAGhost, 900));

            m_Game.Press(Keys.Y);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
            // Ending the round with Y gives nobody a win.
            Assert.All(Players(), p => Assert.Equal(0, p.m_Wins));
        }

        [Fact]
        public void EscapePausesTheRoundAndEndGameEndsIt()
        {
            m_Game.ToLobby();
            StartWithAIs();
            m_Game.Press(Keys.Escape);
            Screen_Options options = m_Game.Find<Screen_Options>();
            Assert.NotNull(options);
            Assert.True(KeyInput.DEBUG_ISPAUSED);
            Assert.Equal("End Game", m_Game.Run(() => options.MenuEntries.Last()));

            // Up then Enter picks the last entry, End Game, which asks for confirmation.
            m_Game.Press(Keys.Up, Keys.Enter);
            Assert.Equal("Are you sure you want to end this round?", m_Game.Find<MessageBoxScreen>().m_Message);
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
        }

        [Fact]
        public void AMinefieldRoundIsWonByReachingTheRightEdge()
        {
            m_Game.ToLobby();
            // Three Downs reach the game type; Right picks Minefield, which uses map 2.
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Right);
            Assert.Equal(GameType.Minefield, m_Game.Run(() => Info.m_GameType));
            Assert.Equal(2, m_Game.Run(() => Info.m_MapNumber[(int)GameType.Minefield]));

            // Three Ups return to entry 0; a single Enter starts this round.
            m_Game.Press(Keys.Up, Keys.Up, Keys.Up, Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => Info.m_RoundStarted));
            Assert.Equal(23, m_Game.Run(() => Info.MAP_WIDTH));
            // A tile can be picked twice, so there may be fewer mines than asked for.
            Assert.InRange(m_Game.Run(() => CountMines()), 1, m_Game.Run(() => Info.m_NumMines));

            // Clear the keyboard player's row and walk it to the finish.
            PlayerObject human = Players()[0];
            m_Game.Run(delegate ()
            {
                // Clears every mine on the human's row of map 0, so walking right cannot hit one.
                for (int x = 0; x < Info.MAP_WIDTH; x++)
                    Info.m_GameBoard.SetTileMine(0, x, human.QueryTileY(), false);
            });
            // Best times are kept per ten mines, so 20 mines use slot 20 / 10 - 1 = 1. Unsetting
            // that slot means only the finish can write a time into it.
            m_Game.Run(() => global.m_SaveInfo.m_BestTimes[Info.m_NumMines / 10 - 1] = SaveInfo.UNSET_TIME);
            // 400 frames of Right carry the player to the right edge of the 23-tile map.
            m_Game.Hold(400, Keys.Right);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
            Assert.Equal(1, human.m_Wins);
            Assert.True(m_Game.Run(() => global.m_SaveInfo.m_BestTimes[Info.m_NumMines / 10 - 1]) < SaveInfo.UNSET_TIME);
        }

        static int CountMines()
        {
            int mines = 0;
            // Counts map 0 only, over every MAP_WIDTH by MAP_HEIGHT tile; it reads GameInfo, so it
            // must be called inside Run.
            for (int x = 0; x < Info.MAP_WIDTH; x++)
                for (int y = 0; y < Info.MAP_HEIGHT; y++)
                    mines += Info.m_GameBoard.IsTileMined(0, x, y) ? 1 : 0;
            return mines;
        }
    }
}
