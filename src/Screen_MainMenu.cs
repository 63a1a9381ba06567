/*
 * Builds the top-level menu and routes each choice to another screen: local play and the level
 * editor go through LoadingScreen, online play first checks trial mode and sign-in, and Exit asks
 * for confirmation. The Buy Game entry exists only in trial mode, and its index is kept so that
 * Update can relabel and disable it once trial mode ends.
 */
using game = CymeVan.global;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

namespace CymeVan
{
    class Screen_MainMenu : MenuScreen
    {
        public Screen_MainMenu()
        {
            AddMenuEntry("Play Game", OnSelect_PlayGame);
            AddMenuEntry("Play Online", OnSelect_PlayOnline);
            AddMenuEntry("Level Editor", OnSelect_LevelEditor);
			AddMenuEntry("Options", OnSelect_Options);

            // m_BuyGameIndex stays -1 when the entry is not added, which keeps Update from
            // touching any entry.
            if (Guide.IsTrialMode)
                m_BuyGameIndex = AddMenuEntry("Buy Game", OnSelect_BuyGame);

            AddMenuEntry("Exit", OnSelect_ExitGame);

			Program.game.SetPresenceMode(GamerPresenceMode.AtMenu);
        }

        public override void LoadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// This is checked every frame, so the entry changes as soon as trial mode ends;
			// repeating the relabel does no harm.
			if (!Guide.IsTrialMode && m_BuyGameIndex != -1)
			{
				MenuEntries[m_BuyGameIndex] = "Thank you!";
				IsDisabled[m_BuyGameIndex] = true;
			}
		}

        //////////////////////////////////////////////////////////////////////
        // MenuEntry Delegates
        //////////////////////////////////////////////////////////////////////
        protected void OnSelect_PlayGame(object sender, MenuInputEventArgs e)
        {
			LoadingScreen.Load(ScreenManager, LoadGameplayScreen, false, null, e.controller);
		}

		protected void MessageBox_PurchaseGame_Accepted(object sender, MessageBoxEventArgs e)
		{
			ScreenManager.AttemptToBuyGame(e.controller);
		}

		protected void OnSelect_PlayOnline(object sender, MenuInputEventArgs e)
		{
			if (Guide.IsTrialMode) {
				// In trial mode the message box's Cancelled event, not Accepted, starts the
				// purchase.
				MessageBoxScreen buy = new MessageBoxScreen("Online play not available in trial mode.");
				buy.m_UsageText = "!\n!$A! Ok     !$B!Purchase Game";
				buy.Cancelled += MessageBox_PurchaseGame_Accepted;
				ScreenManager.AddScreen(buy);
			}
			else {
				SignedInGamer gamer = game.FindSignedInGamerOnController(e.controller);
				// Only the gamer signed in on the controller that made the choice is checked.
				if (gamer != null) {						
					ScreenManager.AddScreen(new ScreenLiveMainMenu());	// Go right to online but
				}																// only if you are signed in
				else {
					MessageBoxScreen msg = new MessageBoxScreen("You must sign in to play network games.");
					msg.m_UsageText = "!\n!$A! Ok";
					ScreenManager.AddScreen(msg);
				}
			}
		}

        protected void OnSelect_LevelEditor(object sender, MenuInputEventArgs e)
        {
			LoadingScreen.Load(ScreenManager, LoadLevelEditorScreen, false, null, e.controller);
        }

		protected void OnSelect_Options(object sender, MenuInputEventArgs e)
		{
			Screen_Options options = (Screen_Options)ScreenManager.AddScreen(new Screen_Options());
			// The options screen's quit entry is removed when it is opened from here, and
			// m_QuitIndex is set to -1 so that index is not used again.
			options.RemoveMenuEntry(options.m_QuitIndex);
			options.m_QuitIndex = -1;
		}

        protected void OnSelect_BuyGame(object sender, MenuInputEventArgs e)
        {
			// Once the entry has been disabled after purchase, selecting it does nothing.
			if (!IsDisabled[m_BuyGameIndex]) {
				ScreenManager.AttemptToBuyGame(e.controller);
			}
		}

        protected void OnSelect_ExitGame(object sender, MenuInputEventArgs e)
        {
			ExitGame();
		}

		override protected void OnCancel()
		{
			// Backing out of this menu pushes the press-start screen.
			ScreenManager.AddScreen(new Screen_PressStart());
		}

        protected void ExitGame()
        {
            MessageBoxScreen q = new MessageBoxScreen("Are you sure you want to exit?");
            q.Accepted += ExitMessageBoxAccepted;
            ScreenManager.AddScreen(q);
        }

        /// <summary>
        /// Runs only if the player accepts the confirmation box opened by ExitGame.
        /// </summary>
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.ExitGame();
        }

        void LoadGameplayScreen(object sender, FinishedLoadingEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_ExplosiveGas(e.networkSession));
            game.AddLobbyScreen(e.m_Controller);         // Only go to the lobby screen after the gameplay screen has been created
        }

		void LoadLevelEditorScreen(object sender, FinishedLoadingEventArgs e)
		{
			ScreenManager.AddScreen(new Screen_LevelEditor());
		}

        public override void Draw(GameTime gameTime)
        {
			base.Draw(gameTime);
        }

		int m_BuyGameIndex = -1;
    }
}
