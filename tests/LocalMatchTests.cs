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

        /// <summary>Main menu, Play Game: the lobby with the keyboard player on slot 6.</summary>
        void ToLobby()
        {
            m_Game.ToMainMenu();
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
        }

        /// <summary>Start Game, accepting the offer of AIs.</summary>
        void StartWithAIs()
        {
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<MessageBoxScreen>() != null));
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => Info.m_RoundStarted && GameFixture.Screen<Screen_InGame_Lobby>() == null));
        }

        [Fact]
        public void PlayGameFillsTheRoundWithAIsAndTheKeyboardPlayerWalksAndBombs()
        {
            ToLobby();
            PlayerObject human = Assert.Single(Players());
            Assert.Equal(6, human.m_ControllerNum);

            StartWithAIs();
            Assert.Equal(8, Players().Length);
            Assert.Equal(7, Players().Count(p => p.m_ControllerNum == -1));

            int x = m_Game.Run(() => human.QueryPosX()), y = m_Game.Run(() => human.QueryPosY());
            m_Game.Hold(20, Keys.Right);
            m_Game.Hold(20, Keys.Down);
            Assert.True(m_Game.Run(() => human.QueryPosX() + human.QueryPosY()) > x + y);

            m_Game.Press(Keys.A);
            Assert.True(m_Game.WaitUntil(() => Info.m_ObjectManager.CountBombsByPlayer(human.QueryPlayerNum()) == 1));
        }
    }
}
