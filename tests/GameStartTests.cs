/*
 * Checks what the shared fixture recorded when Press Start first showed: the exact screen stack,
 * and that the demo replay was running under it.
 */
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
            Assert.Equal(new[] { typeof(Screen_InitialLoad), typeof(Screen_Background), typeof(Screen_PressStart) }, m_Game.StartScreens);
            Assert.True(m_Game.StartedInReplay);
        }
    }
}
