/*
 * Title screen with a single Press Start entry. Building it resets save-related global state and
 * clears the storage device. Pressing Start stores that controller as the main-menu controller
 * and, if it has a signed-in gamer, opens the main menu at once; otherwise the menu opens only
 * after a warning box is accepted. Opening the main menu records the save controller, or -1
 * without a profile, and outside trial mode sets the request to load save data.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;



namespace CymeVan
{
    class Screen_PressStart : MenuScreen
    {
        public Screen_PressStart()
            : base()
        {
            AddMenuEntry("Press Start", OnSelect_PressStart);
            Program.game.SetPresenceMode((GamerPresenceMode)46);
            global.ReturnToPressStartAndClearSaveData();

            global.m_ControllerForSaveGame = -1;

            global.m_StorageDevice = null;
        }

        public override void LoadContent()
        {
        }

        private void OnSelect_PressStart(object sender, MenuInputEventArgs e)
        {
            global.m_ControllerForMainMenu = e.controller;
            SignedInGamer gamer = global.FindSignedInGamerOnController(e.controller);
            if (gamer == null)
            {
                MessageBoxScreen MessageBox = new MessageBoxScreen("No profile is logged in, saving will be disabled.!\n!Do you want to continue?");
                MessageBox.Accepted += MessageBox_NoProfile_Accepted;
                ScreenManager.AddScreen(MessageBox);
            }
            else
                StartMainMenu(e.controller);
            
        }

        void MessageBox_NoProfile_Accepted(object sender, MessageBoxEventArgs e)
        {
            // The controller comes from the box's event args, and StartMainMenu looks up the gamer
            // for it again.
            StartMainMenu(e.controller);
        }
        void StartMainMenu(int controller)
        {
            SignedInGamer g = global.FindSignedInGamerOnController(controller);

            if (g == null)
                global.m_ControllerForSaveGame = -1;
            else
                global.m_ControllerForSaveGame = controller;
            if (!Guide.IsTrialMode)
                Program.game.m_LoadGameRequested = true; //start getting load level data
            ScreenManager.AddScreen(new Screen_MainMenu());
                                

        }
        


        /// <summary>
        /// Empty override, so cancel input has no effect on this screen.
        /// </summary>
        protected override void OnCancel()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
