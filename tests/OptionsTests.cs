/*
 * xUnit tests that drive the running game through the shared fixture, moving between menus with
 * Choose and Press and reading or setting game state inside Run. The menu tests check the music
 * volume, screen scale, vibration, the help pages and the quit question, and the sound tests check
 * the once-a-frame rule and the Minefield voice rule. Several tests put back the global values
 * they change, so later tests in the "game" collection don't inherit them.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// Options from the main menu, its settings screens, the quit question and the sound rules.
    /// </summary>
    [Collection("game")]
    public class OptionsTests
    {
        readonly GameFixture m_Game;

        public OptionsTests(GameFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// Starts from the main menu so the test doesn't depend on the screen an earlier test left
        /// open, and fails right away if Options did not open.
        /// </summary>
        void ToOptions()
        {
            m_Game.ToMainMenu();
            m_Game.Choose("Options");
            Assert.NotNull(m_Game.Find<Screen_Options>());
        }

        /// <summary>
        /// Reads element 0 of the category's private _volume array by reflection, so the test
        /// checks the value held by the audio category itself and not only SoundPlayer's field.
        /// </summary>
        static float Volume(AudioCategory category)
        {
            return ((float[])typeof(AudioCategory).GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(category))[0];
        }

        [Fact]
        public void MusicVolumeStepsByATenthWithinZeroAndTwoOnItsCategory()
        {
            ToOptions();
            m_Game.Choose("Audio Settings");
            // From 1.5, one Right press gives 1.6 and five more would reach 2.1, so the expected 2
            // shows the top clamp; then 21 Left presses would go 0.1 below zero, so the expected 0
            // shows the bottom clamp.
            m_Game.Run(() => SoundPlayer.m_Volume_Music = 1.5f);
            m_Game.Press(Keys.Right);
            // Compared to three decimals because 1.5 + 0.1 in float is not exactly 1.6.
            Assert.Equal(1.6f, m_Game.Run(() => SoundPlayer.m_Volume_Music), 3);
            for (int i = 0; i < 5; i++)
                m_Game.Press(Keys.Right);
            Assert.Equal(2f, m_Game.Run(() => Volume(SoundPlayer.Category_Music)));
            for (int i = 0; i < 21; i++)
                m_Game.Press(Keys.Left);
            Assert.Equal(0f, m_Game.Run(() => Volume(SoundPlayer.Category_Music)));
            Assert.Equal("Music:   0", m_Game.Run(() => GameFixture.Screen<Screen_Options_Volume>().MenuEntries[0]));
            // Puts the music volume back to 1 for later tests.
            m_Game.Run(() => SoundPlayer.m_Volume_Music = 1);
        }

        [Fact]
        public void ScreenScaleStaysWithinItsRange()
        {
            ToOptions();
            m_Game.Choose("Display Settings");
            for (int i = 0; i < 12; i++)
                m_Game.Press(Keys.Left);
            // Twelve presses each way end on 0.90 and 1.00, the bounds this test expects.
            Assert.Equal(0.90f, m_Game.Run(() => global.SAVEDSCALE), 3);
            for (int i = 0; i < 12; i++)
                m_Game.Press(Keys.Right);
            Assert.Equal(1.00f, m_Game.Run(() => global.SAVEDSCALE), 3);
        }

        [Fact]
        public void VibrationTogglesAndLeavingAsksForASaveOnlyWhenPaidFor()
        {
            ToOptions();
            // The entry's label shows the current state, so it is read first to know which label
            // to choose.
            bool on = m_Game.Run(() => Program.game.m_VibrationManager.m_VibrationEnabled[global.m_KeyboardControllerNumber]);
            m_Game.Choose(on ? "Vibration: On" : "Vibration: Off");
            Assert.NotEqual(on, m_Game.Run(() => Program.game.m_VibrationManager.m_VibrationEnabled[global.m_KeyboardControllerNumber]));

            // Still in trial mode, leaving Options must not ask for a save.
            m_Game.Press(Keys.Escape);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_Options>() == null));
            Assert.False(m_Game.Run(() => Program.game.m_SaveGameRequested));
            m_Game.Choose("Options");
            // Trial mode is turned off after Options reopens, so only the second Escape is made
            // outside trial mode.
            m_Game.Run(() => Guide.IsTrialMode = false);
            m_Game.Press(Keys.Escape);
            Assert.True(m_Game.Run(() => Program.game.m_SaveGameRequested));
            // Restores trial mode and clears the pending save so no later test sees it.
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = true;
                Program.game.m_SaveGameRequested = false;
            });
        }

        [Fact]
        public void ControlsHowToPlayAndCreditsDrawEachOfTheirPages()
        {
            ToOptions();
            foreach (string entry in new[] { "Controls", "How to Play", "Credits" })
            {
                m_Game.Choose(entry);
                // Each of three pages gets three frames to draw before Down moves on.
                for (int page = 0; page < 3; page++)
                {
                    m_Game.Frames(3);
                    m_Game.Press(Keys.Down);
                }
                // Taken before Escape, so the later check proves the entry opened a screen of its
                // own above Options.
                GameScreen top = m_Game.Run(() => Program.game.screenManager.GetScreens().Last());
                m_Game.Press(Keys.Escape);
                Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_Options>() == Program.game.screenManager.GetScreens().Last()));
                Assert.IsNotType<Screen_Options>(top);
            }
        }

        [Fact]
        public void OutsideAGameTheQuitQuestionIsToQuit()
        {
            m_Game.ToMainMenu();
            // Added straight over the main menu, with no round running.
            m_Game.Run(() => Program.game.screenManager.AddScreen(new PauseMenuScreen()));
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<MessageBoxScreen>() != null));
            Assert.Equal("Are you sure you want to quit?", m_Game.Find<MessageBoxScreen>().m_Message);
            m_Game.Press(Keys.Escape);
            Assert.Null(m_Game.Find<PauseMenuScreen>());
        }

        [Fact]
        public void EachSoundPlaysOnceAFrame()
        {
            m_Game.Run(delegate ()
            {
                // The reset clears this frame's record, so the first Death plays, a second in the
                // same frame gives null, and after another reset it plays again.
                SoundPlayer.ResetSoundsPlayedThisFrame();
                Assert.NotNull(SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Death));
                Assert.Null(SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Death));
                SoundPlayer.ResetSoundsPlayedThisFrame();
                Assert.NotNull(SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Death));
            });
        }

        [Fact]
        public void TheWinVoiceAlwaysPlaysButMinefieldMutesVoices()
        {
            m_Game.Run(delegate ()
            {
                // The game type is global, so it is kept and restored at the end.
                GameType type = global.m_ActiveGameInfo.m_GameType;
                global.m_ActiveGameInfo.m_GameType = GameType.Classic;
                SoundPlayer.ResetSoundsPlayedThisFrame();
                Assert.Equal("Win_Voice", SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Win).Name);

                global.m_ActiveGameInfo.m_GameType = GameType.Minefield;
                SoundPlayer.ResetSoundsPlayedThisFrame();
                Assert.Null(SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Win));
                // Each of 200 plays follows a frame reset, so the once-a-frame rule never gives
                // null and every result must be the cue named Death.
                for (int i = 0; i < 200; i++)
                {
                    SoundPlayer.ResetSoundsPlayedThisFrame();
                    Assert.Equal("Death", SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Death).Name);
                }
                global.m_ActiveGameInfo.m_GameType = type;
            });
        }
    }
}
