using System;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CymeVan.Tests
{
    public class GameStartTests
    {
        /// <summary>
        /// Starts the program as its Main does and waits for the title's Press Start screen.
        /// Only one Game can run in a test process.
        /// </summary>
        [Fact]
        public void StartReachesPressStartOverTheDemo()
        {
            bool pressStart = false, demo = false;
            Thread watcher = new Thread(delegate ()
            {
                for (int i = 0; i < 300 && !pressStart; i++)
                {
                    Thread.Sleep(100);
                    try
                    {
                        GameScreen[] screens = Program.game.screenManager.GetScreens();
                        pressStart = screens.Any(s => s is Screen_PressStart);
                        demo = screens.Any(s => s is Screen_Background) && global.m_ActiveGameInfo.m_InReplayMode;
                    }
                    catch (Exception)
                    {
                        // the game is still starting
                    }
                }
                Program.game.Exit();
            });
            watcher.Start();

            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            watcher.Join();

            Assert.True(pressStart);
            Assert.True(demo);
        }
    }
}
