using Xunit;

namespace CymeVan.Tests
{
    [Collection("game")]
    public class GameStartTests
    {
        readonly GameFixture m_Game;

        public GameStartTests(GameFixture game)
        {
            m_Game = game;
        }

        [Fact]
        public void StartReachesPressStartOverTheDemo()
        {
            Assert.NotNull(m_Game.Find<Screen_PressStart>());
            Assert.NotNull(m_Game.Find<Screen_Background>());
            Assert.True(m_Game.Run(() => global.m_ActiveGameInfo.m_InReplayMode));
        }
    }
}
