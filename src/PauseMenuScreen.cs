/*
 * Pause popup in which choosing any entry opens a confirmation box. The question shown and the
 * action taken on accept follow the same checks: host role, whether a round or game has started,
 * and replay mode. Cancelling either the pause screen or the box closes the pause screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
        {
            m_ForceOnSelectEntryCall = true;
            IsPopup = true;
        }

        /// <summary>
        /// entryIndex is not read, so every entry leads to the same box.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, int controller)
        {
            String Question = "Are you sure you want to quit?";
            // A host in a live round is asked to end the round; a started game otherwise offers
            // the main menu; in replay mode or before a game starts, the question stays the quit
            // prompt.
            if ((global.m_ActiveGameInfo.m_HostMachine))
            {
                if ((global.m_ActiveGameInfo.m_RoundStarted) && !global.m_ActiveGameInfo.m_InReplayMode)
                    Question = "Are you sure you want to end this round?";
                else if ((global.m_ActiveGameInfo.m_GameStarted) && !global.m_ActiveGameInfo.m_InReplayMode)
                    Question = "Return to the main menu?";
            }
            else
            {
                if ((global.m_ActiveGameInfo.m_GameStarted) && !global.m_ActiveGameInfo.m_InReplayMode)
                    Question = "Return to the main menu?";
            }
            MessageBoxScreen MessageBox = new MessageBoxScreen(Question);
            MessageBox.Accepted += QuitMessageBoxAccepted;
            MessageBox.Cancelled += QuitMessageBoxCancelled;
            ScreenManager.AddScreen(MessageBox);

        }
        protected override void OnCancel()
        {
            ExitScreen();
        }
        void QuitMessageBoxCancelled(object sender, EventArgs e)
        {
            ExitScreen();
        }
        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // A host in a live non-replay round broadcasts round end flagged as a quit from menus;
            // a started game loads the main menu; anything else, replay mode included, exits the
            // game.
            if ((global.m_ActiveGameInfo.m_HostMachine) && (global.m_ActiveGameInfo.m_RoundStarted) && (!global.m_ActiveGameInfo.m_InReplayMode))
            {
                MessageRoundEnded message = new MessageRoundEnded();
                message.hostquitfrommenus = true;
                message.Send();
                message.SAFE_REDUCEREFANDDELETE(message);
                

            }
            else if ((global.m_ActiveGameInfo.m_GameStarted) && (!global.m_ActiveGameInfo.m_InReplayMode))
            {
                LoadingScreen.Load(ScreenManager, new EventHandler<FinishedLoadingEventArgs>(this.LoadMainMenuScreen), false, null, -1);
            }
            else
                ScreenManager.ExitGame();

        }
        /// <summary>
        /// Callback for LoadingScreen.Load; it adds the background screen and then the main menu.
        /// </summary>
        public void LoadMainMenuScreen(object sender, FinishedLoadingEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Background());
            ScreenManager.AddScreen(new Screen_MainMenu());
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }

}
