#region File Description
//-----------------------------------------------------------------------------
// Screen_Options_Display.cs
//-----------------------------------------------------------------------------
//MyExtensions
using System;

//XNA
using Microsoft.Xna.Framework;            //Matrix, Vector2
using Microsoft.Xna.Framework.Input;      //KeyboardState, Keys

using Microsoft.Xna.Framework.Graphics;   // SpriteBatch

#endregion

namespace CymeVan
{
    /// <summary>
    /// The screen for managing the game options
    /// </summary>
    class Screen_Options_Display : MenuScreen
    {
        /// <summary>
        /// The constructor adds only the scale entry. m_FlagIndex stays -1 unless it is set from
        /// outside, and UpdateMenuText then skips the flag label.
        /// </summary>
        public int m_ScaleIndex = -1;
        public int m_FlagIndex = -1;

        public Screen_Options_Display()
        {
            m_Position.X = 510;   //Overriding default

            m_ScaleIndex = AddMenuEntry("Screen Scale",   null, new EventHandler<MenuInputEventArgs>(OnLeft_Scale), new EventHandler<MenuInputEventArgs>(OnRight_Scale));
            UpdateMenuText();
        }

        protected void OnBackSelect(object sender, EventArgs e)
        {
            ExitScreen();
        }

        protected void OnLeft_Scale(object sender, EventArgs e)
        {
            // The saved scale steps by 0.01 within 0.9 to 1.0. The live SCALE follows it only
            // outside replay mode.
            global.SAVEDSCALE -= 0.01f;

            if (global.SAVEDSCALE < 0.9f)
                global.SAVEDSCALE = 0.9f;

            if (!global.m_ActiveGameInfo.m_InReplayMode)
                global.SCALE = global.SAVEDSCALE;

            UpdateMenuText();
        }

        protected void OnRight_Scale(object sender, EventArgs e)
        {
            global.SAVEDSCALE += 0.01f;

            if (global.SAVEDSCALE > 1.0f)
                global.SAVEDSCALE = 1.0f;

            if (!global.m_ActiveGameInfo.m_InReplayMode)
                global.SCALE = global.SAVEDSCALE;

            UpdateMenuText();
        }

        protected void OnToggle_FlagSize(object sender, EventArgs e)
        {
            // An exact float comparison toggles between 1.2 and 1.8; any other value becomes 1.2.
            if (global.FLAGSCALE == 1.2f)
                global.FLAGSCALE = 1.8f;
            else
                global.FLAGSCALE = 1.2f;

            UpdateMenuText();
        }

        protected void UpdateMenuText()
        {
            // Adding 0.005 before truncating rounds to the nearest percent. For example, 0.9299999
            // gives 0.9349999 × 100, which shows as 93.
            MenuEntries[m_ScaleIndex] = "Screen Scale: " + (int)((global.SAVEDSCALE + 0.005) * 100);

            if (m_FlagIndex != -1)
            {
                if (global.FLAGSCALE == 1.2f)
                    MenuEntries[m_FlagIndex] = "Flag Size: Normal";
                else
                    MenuEntries[m_FlagIndex] = "Flag Size: Large";
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // m_Position.Y ends up 100 pixels below the value DrawMenuBackground returns, and the
            // title is drawn 70 pixels above that point.
            m_Position.Y = ScreenManager.DrawMenuBackground(1.5f, 1.5f, 128);

            //Draw Title
            m_Position.Y += 100;
            string TitleStr = "Display Settings";
            Vector2 size = ScreenManager.MenuFont.MeasureString(TitleStr);
            Vector2 pos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - size.X / 2, m_Position.Y - 70);
            DrawStringWithDropShadow(TitleStr, pos, false);

            ScreenManager.SpriteBatch.End();

            // The title batch is ended before base.Draw runs.
            base.Draw(gameTime);
        }
    }
}
