using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    /// <summary>
    /// Transition screen: closes every other screen, waits until it is the only one shown, then
    /// removes itself and calls the callback that builds the next screen.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;

        EventHandler<FinishedLoadingEventArgs> loadNextScreen;
        FinishedLoadingEventArgs m_FinishedLoadingEventArgs;

        LoadingScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
        }

        public static void Load(ScreenManager screenManager, EventHandler<FinishedLoadingEventArgs> loadNextScreen, bool loadingIsSlow, NetworkSession networkSession, int controller)
        {
            // Every existing screen is told to exit before this one is added, so the loading
            // screen ends up alone once their off transitions finish.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen();

            loadingScreen.loadingIsSlow = loadingIsSlow;
            loadingScreen.loadNextScreen = loadNextScreen;
            // The session and controller are kept so they can be handed to the callback when
            // loading completes.
            loadingScreen.m_FinishedLoadingEventArgs = new FinishedLoadingEventArgs(networkSession, controller);

            screenManager.AddScreen(loadingScreen);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                // Removal comes before the callback so screens added by the callback are not left
                // behind a loading screen.
                ScreenManager.RemoveScreen(this);
                loadNextScreen(this, m_FinishedLoadingEventArgs);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough to just test
            // ScreenState == ScreenState.Active: when the screen is transitioning on
            // it may be active but not yet visible. By waiting until we have been
            // drawn, we ensure that the loading screen has really and truly appeared.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // Draw the background
            ScreenManager.SpriteBatch.Begin();
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            ScreenManager.SpriteBatch.Draw(Program.game.m_BackgroundTexture, fullscreen, Color.White);
            ScreenManager.SpriteBatch.End();

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = ScreenManager.MenuFont.MeasureString("Loading...");
                // Centres the text; the shadow offset of (2, 2) is applied only when drawing.
                Vector2 textPosition = (screenSize - textSize) / 2;

                Color color = new Color(255, 255, 255, 255);
                Color colorBlack = new Color(0, 0, 0, 255);

                // Scaling both colours by the transition alpha fades the text in with the screen.
                color *= TransitionAlpha / 255f;
                colorBlack *= TransitionAlpha / 255f;
                
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.DrawString(ScreenManager.MenuFont, "Loading...", textPosition + new Vector2(2, 2), color, colorBlack);
                ScreenManager.SpriteBatch.End();
            }
        }
    }
}
