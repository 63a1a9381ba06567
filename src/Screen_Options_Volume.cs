/*
 * Lets the player step the music, effects and voice volumes up and down. Each handler changes a
 * SoundPlayer level by 0.1 within 0 to 2, applies it to the matching category and rewrites the
 * labels, which show the level times 50.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    class Screen_Options_Volume : MenuScreen
    {
        public Screen_Options_Volume()
        {
            m_Position.X = 510;

            // The placeholder labels are replaced straight away by UpdateMenuItemLabels, and the
            // increase handler is passed twice for each entry.
            AddMenuEntry("Music placeholder", onMusicIncrease, onMusicDecrease, onMusicIncrease);
            AddMenuEntry("Sound placeholder", onSoundEffectsIncrease, onSoundEffectsDecrease, onSoundEffectsIncrease);
            AddMenuEntry("Voice placeholder", onVoiceIncrease, onVoiceDecrease, onVoiceIncrease);

            UpdateMenuItemLabels();
        }

        //////////////////////////////////////////////////////////////////////
        // MenuEntry Delegates
        //////////////////////////////////////////////////////////////////////
        public void UpdateMenuItemLabels()
        {
            // Labels are tied to entry order 0, 1, 2; a level of 1.0 shows as 50 and the 2.0
            // maximum as 100, with each step moving the shown value by 5, and rounding hides float
            // drift from repeated 0.1 steps.
            MenuEntries[0] = "Music:   " + Math.Round(SoundPlayer.m_Volume_Music * 50);
            MenuEntries[1] = "Effects: " + Math.Round(SoundPlayer.m_Volume_SoundEffects * 50);
            MenuEntries[2] = "Voice:   " + Math.Round(SoundPlayer.m_Volume_Voice * 50);
        }

		protected void OnBackSelect(object sender, EventArgs e)
		{
			ExitScreen();
		}

        protected void onMusicIncrease(object sender, EventArgs e)
        {
            // The clamp keeps the level in 0 to 2, so stepping past either end stops there; for
            // example, 1.95 + 0.1 gives 2.0.
            SoundPlayer.m_Volume_Music = MathHelper.Clamp(SoundPlayer.m_Volume_Music + 0.1f, 0.0f, 2.0f);
            // The new level is applied to the music category and only then shown in the label.
            SoundPlayer.Category_Music.SetVolume(SoundPlayer.m_Volume_Music);
            UpdateMenuItemLabels();
        }

        protected void onMusicDecrease(object sender, EventArgs e)
        {
            SoundPlayer.m_Volume_Music = MathHelper.Clamp(SoundPlayer.m_Volume_Music - 0.1f, 0.0f, 2.0f);
            SoundPlayer.Category_Music.SetVolume(SoundPlayer.m_Volume_Music);
            UpdateMenuItemLabels();

        }

        protected void onSoundEffectsIncrease(object sender, EventArgs e)
        {
            SoundPlayer.m_Volume_SoundEffects = MathHelper.Clamp(SoundPlayer.m_Volume_SoundEffects + 0.1f, 0.0f, 2.0f);
            SoundPlayer.Category_SoundEffects.SetVolume(SoundPlayer.m_Volume_SoundEffects);
            UpdateMenuItemLabels();
        }

        protected void onSoundEffectsDecrease(object sender, EventArgs e)
        {
            SoundPlayer.m_Volume_SoundEffects = MathHelper.Clamp(SoundPlayer.m_Volume_SoundEffects - 0.1f, 0.0f, 2.0f);
            SoundPlayer.Category_SoundEffects.SetVolume(SoundPlayer.m_Volume_SoundEffects);
            UpdateMenuItemLabels();
        }

        protected void onVoiceIncrease(object sender, EventArgs e)
        {
            SoundPlayer.m_Volume_Voice = MathHelper.Clamp(SoundPlayer.m_Volume_Voice + 0.1f, 0.0f, 2.0f);
            SoundPlayer.Category_Voice.SetVolume(SoundPlayer.m_Volume_Voice);
            UpdateMenuItemLabels();
        }

        protected void onVoiceDecrease(object sender, EventArgs e)
        {
            SoundPlayer.m_Volume_Voice = MathHelper.Clamp(SoundPlayer.m_Volume_Voice - 0.1f, 0.0f, 2.0f);
            SoundPlayer.Category_Voice.SetVolume(SoundPlayer.m_Volume_Voice);
            UpdateMenuItemLabels();
        }

		override protected void OnCancel()
		{
			ExitScreen();
		}

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The menu's vertical position follows the background: it starts 100 below the value
            // DrawMenuBackground returns, and the title is centred horizontally 70 above that.
            m_Position.Y = ScreenManager.DrawMenuBackground(1.5f, 1.5f, 128);
            m_Position.Y += 100;
            string title = "Audio Settings";
            Vector2 size = ScreenManager.MenuFont.MeasureString(title);
            Vector2 pos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - size.X / 2, m_Position.Y - 70);
            DrawStringWithDropShadow(title, pos, false);
            // base.Draw runs after End and after m_Position.Y has been updated for this frame.
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
