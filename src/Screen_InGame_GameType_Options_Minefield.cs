/*
 * Options menu for minefield games. Its one entry, the mine count, steps the shared global mine
 * count by 10 and wraps between 10 and 120. After every change SetupGameParameters refreshes the
 * label and reruns GameTypes.Setup, and each call also sets the current game type's map number to
 * 2. m_MapNameIndex is set only here at -1, so the map label branch is skipped.
 */
using System;
using Microsoft.Xna.Framework;

namespace CymeVan
{
    class Screen_InGame_GameType_Options_Minefield : MenuScreen
    {
        /// <summary>
        /// Exit countdown in milliseconds; 0 means no exit is pending, and Update calls ExitScreen
        /// once it reaches zero or below.
        /// </summary>
        int m_TimeBeforeWeExitScreen = 0;
        int m_MapNameIndex = -1;
        int m_NumMinesIndex = -1;

        public Screen_InGame_GameType_Options_Minefield() : base()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            m_Position.X = 500;
            m_Position.Y = 200;

            // The returned entry index is stored so SetupGameParameters can rewrite the label.
            m_NumMinesIndex = AddMenuEntry("Mines: ", null, NumMinesPressedLeft, NumMinesPressedRight);

            SetupGameParameters();
        }

        public override void LoadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (m_TimeBeforeWeExitScreen > 0)
            {
                m_TimeBeforeWeExitScreen -= gameTime.ElapsedGameTime.Milliseconds;
                if (m_TimeBeforeWeExitScreen <= 0)
                    ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Cycles downward and skips map 1: 0 goes to -1 and wraps to 2, and 2 goes to 1 and
        /// becomes 0.
        /// </summary>
        void ChangeMapPressedLeft(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]--;
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] < 0)
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2;
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] == 1)
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 0;
            SetupGameParameters();
        }

        /// <summary>
        /// Cycles upward and skips map 1: 0 goes to 1 and becomes 2, and 2 goes to 3 and wraps to
        /// 0.
        /// </summary>
        void ChangeMapPressedRight(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]++;
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] > 2)
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 0;
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] == 1)
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2;
            SetupGameParameters();
        }

        void NumMinesPressedLeft(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_NumMines -= 10;
            // Wraps from the bottom: 10 - 10 = 0 becomes 120.
            if (global.m_ActiveGameInfo.m_NumMines < 10)
                global.m_ActiveGameInfo.m_NumMines = 120;
            SetupGameParameters();
        }

        void NumMinesPressedRight(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_NumMines += 10;
            // Wraps from the top: 120 + 10 = 130 becomes 10.
            if (global.m_ActiveGameInfo.m_NumMines > 120)
                global.m_ActiveGameInfo.m_NumMines = 10;
            SetupGameParameters();
        }

        private void SetupGameParameters()
        {
            global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2;

            if (m_MapNameIndex != -1)
            {
                if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] == 0)
                    MenuEntries[m_MapNameIndex] = "Map: Two Floors";
                if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] == 1)
                    global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 0;
                if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] == 2)
                    MenuEntries[m_MapNameIndex] = "Map: Large";
            }

            // Produces a label such as "Mines: 50".
            MenuEntries[m_NumMinesIndex] = "Mines: " + global.m_ActiveGameInfo.m_NumMines;

            GameTypes.Setup();
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The menu entries start 150 pixels below the Y value returned by DrawMenuBackground.
            m_Position.Y = ScreenManager.DrawMenuBackground(1.8f, 3.5f, 128);
            m_Position.Y += 150;

            Vector2 pos;
            string text = "Minefield Game Options";
            // The title is centred horizontally at a fixed Y of 100.
            pos = new Vector2(
                        ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.GameFont.MeasureString(text).X / 2,
                        100);
            ScreenManager.DrawString(ScreenManager.GameFont, text, pos, Color.White, Color.Black);
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }
    }
}
