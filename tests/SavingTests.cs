/*
 * xUnit tests of saving and loading that point the game's storage at a temporary folder through
 * the CYMEVAN_STORAGE variable. The constructor sets that variable and clears the storage device
 * and controller fields; each test sets a request flag and waits for the game to clear it or show
 * an error. Dispose turns trial mode back on, clears both request flags and deletes the folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// Saving and loading as ExplosiveGasGame.Update serves them, with a profile on controller 1
    /// and the storage device in a folder of the test's own.
    /// </summary>
    [Collection("game")]
    public class SavingTests : IDisposable
    {
        readonly GameFixture m_Game;
        /// <summary>
        /// xUnit builds a new instance per test, so the Guid gives each test its own folder.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "cymevan-" + Guid.NewGuid());

        public SavingTests(GameFixture game)
        {
            m_Game = game;
            // Set before any request, so every save or load in this test uses this folder.
            Environment.SetEnvironmentVariable("CYMEVAN_STORAGE", m_Folder);
            m_Game.Run(delegate ()
            {
                global.m_StorageDevice = null;
                global.m_ControllerForMainMenu = 0;
                global.m_ControllerForSaveGame = 0;
            });
        }

        public void Dispose()
        {
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = true;
                Program.game.m_SaveGameRequested = Program.game.m_LoadGameRequested = false;
                global.m_ControllerForSaveGame = -1;
                global.m_StorageDevice = null;
            });
            // The folder exists only if something was written; it is deleted with its contents.
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        string SaveFile
        {
            get { return Path.Combine(m_Folder, "Explosive Gas Options and User Levels", "savegame.bin"); }
        }

        [Fact]
        public void SaveThenLoadRoundTripsVolumesScaleAndUserLevels()
        {
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = false;
                SoundPlayer.m_Volume_Music = 0.4f;
                global.SAVEDSCALE = 0.93f;
                // User level 0 takes game level 2, so the loaded tiles can be checked against a
                // known level.
                global.m_UserLevels[0] = global.m_GameLevels[2];
                global.m_UserLevels[0].m_Name = "Mine";
                global.m_NumUserLevels = 1;
                Program.game.m_SaveGameRequested = true;
            });
            // The flag is cleared once the save has been handled, and only then is the file
            // checked.
            Assert.True(m_Game.WaitUntil(() => !Program.game.m_SaveGameRequested));
            Assert.True(File.Exists(SaveFile));

            // Each value is changed away from the saved one, so a successful load is visible.
            m_Game.Run(delegate ()
            {
                SoundPlayer.m_Volume_Music = 1;
                global.SAVEDSCALE = 1;
                global.m_UserLevels[0] = new UserBuiltLevel();
                global.m_NumUserLevels = 0;
                Program.game.m_LoadGameRequested = true;
            });
            Assert.True(m_Game.WaitUntil(() => !Program.game.m_LoadGameRequested));

            m_Game.Run(delegate ()
            {
                Assert.Equal(0.4f, SoundPlayer.m_Volume_Music);
                Assert.Equal(0.93f, global.SAVEDSCALE);
                Assert.Equal(1, global.m_NumUserLevels);
                Assert.Equal("Mine", global.m_UserLevels[0].m_Name);
                // Assert.Equal compares the tile arrays element by element.
                Assert.Equal(global.m_GameLevels[2].m_Tiles, global.m_UserLevels[0].m_Tiles);
            });
        }

        [Fact]
        public void NothingIsWrittenInTrialMode()
        {
            // Trial mode is not turned off here, so the save request must not write a file.
            m_Game.Run(() => Program.game.m_SaveGameRequested = true);
            // Thirty empty Run calls give the game time to act on the request.
            for (int frame = 0; frame < 30; frame++)
                m_Game.Run(delegate () { });
            Assert.False(File.Exists(SaveFile));
        }

        [Fact]
        public void ABrokenSaveFileGivesTheLoadErrorBox()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            // A five-byte file is not a full save, so the load fails.
            File.WriteAllBytes(SaveFile, new byte[] { 5, 0, 0, 0, 1 });
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = false;
                Program.game.m_LoadGameRequested = true;
            });
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<MessageBoxScreen>() != null));
            Assert.Equal("The was a problem loading from the device.", m_Game.Find<MessageBoxScreen>().m_Message);
            // The error box is removed so it doesn't sit over later tests' screens.
            m_Game.Run(() => Program.game.screenManager.RemoveScreen(GameFixture.Screen<MessageBoxScreen>()));
        }
    }
}
