/*
 * Shows the sessions a search returned and joins the one a player picks. The search's busy screen
 * calls SessionsFound, which adds one menu entry per session. Picking an entry starts an
 * asynchronous join under a second busy screen, and that screen's completion calls SessionJoined.
 * A joined session then goes to the loading screen with LoadGameplayScreen as its finish handler,
 * which adds the gameplay and lobby screens. The session type given to the constructor only picks
 * the title.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    /// <summary>
    /// Lists the sessions a search found; selecting one joins it and loads the lobby.
    /// </summary>
    class SearchResultsScreen : MenuScreen
    {
        NetworkSessionType m_SessionType;
        AvailableNetworkSessionCollection m_AvailableSessions;
        /// <summary>
        /// Stays -1 until an entry is picked; it then records the controller that joined, so the
        /// load and the lobby go to that player.
        /// </summary>
        int m_ControllerThatJoined = -1;

        public SearchResultsScreen(NetworkSessionType sessionType)
        {
            m_SessionType = sessionType;
        }

        /// <summary>
        /// Handler for the busy screen of the search: fills the list, or says nothing was found.
        /// </summary>
        public void SessionsFound(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // A failed search is only logged and leaves the list null, which the check below
                // treats the same as finding no sessions.
                m_AvailableSessions = NetworkSession.EndFind(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                System.Console.WriteLine("Failed to search for session:  " + ex.Message);
            }

            if (m_AvailableSessions == null || m_AvailableSessions.Count == 0)
            {
                // The results screen closes before the notice is added, so an empty or failed
                // search leaves only the message box.
                ExitScreen();
                MessageBoxScreen messageBox = new MessageBoxScreen("No sessions were found.");
                messageBox.m_UsageText = "!\n!$A! OK";
                ScreenManager.AddScreen(messageBox);
                return;
            }

            for (int i = 0; i < m_AvailableSessions.Count; i++)
            {
                // Entry i is added for session i, in list order, so OnSelect_Join can use the
                // selected entry's index directly as an index into the session list.
                AddMenuEntry("Session " + (i + 1), OnSelect_Join);
            }
        }

        void OnSelect_Join(object sender, MenuInputEventArgs e)
        {
            m_ControllerThatJoined = e.controller;
            try
            {
                // selectedEntry is read for the controller that pressed select, so that
                // controller's own highlighted entry picks the session. A NetworkException thrown
                // while the join starts is reported here; one raised during the join comes out of
                // EndJoin in SessionJoined.
                IAsyncResult result = NetworkSession.BeginJoin(m_AvailableSessions[selectedEntry[e.controller]], null, null);
                NetworkBusyScreen joiningSession = new NetworkBusyScreen("Joining the session...", result);
                joiningSession.OperationCompleted += SessionJoined;
                ScreenManager.AddScreen(joiningSession);
            }
            catch (NetworkException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to join session:  " + ex.Message);
            }
        }

        void SessionJoined(object sender, OperationCompletedEventArgs e)
        {
            // Left null on failure, so a failed join shows its message box and loads nothing.
            NetworkSession networkSession = null;
            try
            {
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                LoadingScreen.Load(ScreenManager, LoadGameplayScreen, false, networkSession, m_ControllerThatJoined);
            }
        }

        void LoadGameplayScreen(object sender, FinishedLoadingEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_ExplosiveGas(e.networkSession));
            global.AddLobbyScreen(e.m_Controller);
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            m_Position.Y = ScreenManager.DrawMenuBackground(1.5f, 1.5f, 128);
            m_Position.Y += 100;
            // Any session type other than SystemLink gets the LIVE title.
            string TitleStr = m_SessionType == NetworkSessionType.SystemLink ? "System Link Sessions" : "Xbox LIVE Sessions";
            Vector2 size = ScreenManager.MenuFont.MeasureString(TitleStr);
            // The title is centred across the viewport and drawn 70 pixels above the menu's top,
            // which sits 100 pixels below the edge that the background drawing returns.
            Vector2 pos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - size.X / 2, m_Position.Y - 70);
            DrawStringWithDropShadow(TitleStr, pos, false);
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
