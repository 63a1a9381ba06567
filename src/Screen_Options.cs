/*
 * Shows the options menu, whose entries open sub-screens, toggle vibration per controller, resume
 * play or open the quit screen. Resume and cancel do not close the menu at once: they remove the
 * entry callbacks and start a 250 ms countdown that Update runs down before calling ExitScreen,
 * and Draw stops drawing the menu while it runs. ExitScreen resumes the paused sound categories
 * and presence.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    class Screen_Options : MenuScreen
    {
        /// <summary>
        /// Rows returned by AddMenuEntry are stored because the optional Resume row shifts every
        /// later row down by one, so a fixed number would relabel the wrong entry.
        /// </summary>
        public int m_VibrationIndex = -1;
        public int m_QuitIndex = -1;
        /// <summary>
        /// Milliseconds left before the delayed exit; 0 means no exit is pending, and Update and
        /// Draw both test for a value above 0.
        /// </summary>
        int m_TimeBeforeWeExitScreen;

        public Screen_Options()
        {
            this.m_Position.X = 510;
            if (global.m_ActiveGameInfo.m_GameStarted &&
                !global.m_ActiveGameInfo.m_InReplayMode)
            {
                AddMenuEntry("Resume Game", OnSelect_Resume);
            }
            AddMenuEntry("Display Settings", OnSelect_DisplaySettings);
            AddMenuEntry("Audio Settings", OnSelect_AudioSettings);
            m_VibrationIndex = AddMenuEntry("Vibration On/Off", OnSelect_VibrationToggle);
            AddMenuEntry("Controls", OnSelect_Controls);
            AddMenuEntry("How to Play", OnSelect_HowToPlay);
            AddMenuEntry("Credits", OnSelect_Credits);
            m_QuitIndex = AddMenuEntry("Quit to Dashboard", OnSelect_Quit);
            TransitionOnTime = TimeSpan.FromSeconds(0.2f);
            TransitionOffTime = TimeSpan.FromSeconds(0.2f);

            // The initial vibration label reads the state of this controller, so it must already
            // hold a real controller index.
            MyAssert.assert(global.m_ControllerForMainMenu != -1);

            if (Program.game.m_VibrationManager.m_VibrationEnabled[global.m_ControllerForMainMenu])
            {
                MenuEntries[m_VibrationIndex] = "Vibration: On";
            }
            else
            {
                MenuEntries[m_VibrationIndex] = "Vibration: Off";
            }
        }

        protected void OnSelect_Resume(object sender, EventArgs e)
        {
            LockInputAndExitScreenInABit();
        }

        protected void OnSelect_DisplaySettings(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Options_Display());
        }

        protected void OnSelect_AudioSettings(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Options_Volume());
        }

        /// <summary>
        /// Uses the controller that made the selection, which can differ from the main-menu
        /// controller used for the initial label; switching on also fires a vibration so the change
        /// is felt at once.
        /// </summary>
        protected void OnSelect_VibrationToggle(object sender, MenuInputEventArgs e)
        {
            if (Program.game.m_VibrationManager.m_VibrationEnabled[e.controller])
            {
                Program.game.m_VibrationManager.DisableVibrations(e.controller);
                MenuEntries[m_VibrationIndex] = "Vibration: Off";
            }
            else
            {
                Program.game.m_VibrationManager.EnableVibrations(e.controller);
                Program.game.m_VibrationManager.AddVibration(e.controller, 0.2f, 1, 1);
                MenuEntries[m_VibrationIndex] = "Vibration: On";
            }
        }

        protected void OnSelect_Controls(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen());
        }

        protected void OnSelect_HowToPlay(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new Screen_HowToPlay());
        }

        protected void OnSelect_Credits(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Credits());
        }

        protected void OnSelect_Quit(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PauseMenuScreen());
        }

        protected override void OnCancel()
        {
            // Save each time we escape out of menu... sloppy, but, it works nicely and doesnt require
            // a strange if/else chain of events to save the game upon exit or to quit to dashboard etc.
            if (!Guide.IsTrialMode)
            {

                Program.game.m_SaveGameRequested = true;
            }

            LockInputAndExitScreenInABit();
        }

        /// <summary>
        /// Clears the debug pause flag and resumes sound effects and voice but not music; the
        /// categories are touched only when SoundPlayer initialized, since only a successful
        /// Initialize obtains them.
        /// </summary>
        public override void ExitScreen()
        {
            KeyInput.DEBUG_ISPAUSED = false;

            if (SoundPlayer.m_Initialized)
            {
                SoundPlayer.Category_SoundEffects.Resume();
                SoundPlayer.Category_Voice.Resume();
            }

            Program.game.PresenceModeUnpause();

            // Call base.
            base.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // ElapsedGameTime.Milliseconds is the millisecond part of the frame time, so at about
            // 16 ms a frame the 250 ms delay lasts roughly 16 frames; once the count drops to 0 or
            // below this test fails, so ExitScreen runs once.
            if (m_TimeBeforeWeExitScreen > 0)
            {
                m_TimeBeforeWeExitScreen -= gameTime.ElapsedGameTime.Milliseconds;
                if (m_TimeBeforeWeExitScreen <= 0)
                {
                    ExitScreen();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Hides the menu during the exit delay so it vanishes as soon as an entry is chosen.
            if (m_TimeBeforeWeExitScreen > 0)
            {
                return;
            }

            // Start off by drawing our menu background
            ScreenManager.SpriteBatch.Begin();
            {
                // The text starts 30 units below the value the background drawing returns,
                // recomputed each frame before base.Draw lays out the entries.
                m_Position.Y = ScreenManager.DrawMenuBackground(1.5f, 1.75f, 150);
                m_Position.Y += 30;
            }
            ScreenManager.SpriteBatch.End();

            // Now call the base to draw the text.
            base.Draw(gameTime);
        }

        public void LockInputAndExitScreenInABit()
        {
            // Dropping the callbacks keeps further selections from firing during the delay.
            this.DeleteAllCallbacks();
            m_TimeBeforeWeExitScreen = 250;
        }
    }
}
