/*
 * Provides a two-choice popup and the game class. The popup closes on the first controller that
 * confirms or cancels. The game class hosts the screen manager, a timed on-screen message queue,
 * presence updates and the storage-device save and load flow. Setting m_SaveGameRequested or
 * m_LoadGameRequested starts that flow: each Update opens the device selector when no device is
 * held, waits for it to finish, then runs the save or load. Failures and primary-profile sign-in
 * or sign-out raise MessageBoxScreen popups. Their Accepted and Cancelled handlers reset the
 * request flags, the held device or the save controller, or send the game back to the title
 * screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CymeVan
{
    public class MessageBoxEventArgs : EventArgs
    {
        /// <summary>
        /// Index 0 to 3 of the controller whose press closed the box. It stays -1 when the args are
        /// built but never filled in by HandleInput.
        /// </summary>
        public int controller; // which controller accepted or cancelled

        public MessageBoxEventArgs()
        {
            controller = -1;
        }
    }

    /// <summary>
    /// A popup drawn over the screens below it. Callers subscribe to Accepted or Cancelled before
    /// adding it to the screen manager, and the chosen handler runs once before the screen exits.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        public event EventHandler<MessageBoxEventArgs> Accepted;
        public event EventHandler<MessageBoxEventArgs> Cancelled;

        /// <summary>
        /// Body text. It is drawn with m_UsageText appended directly after it, so the usage text
        /// carries its own leading separator.
        /// </summary>
        public string m_Message;
        public string m_UsageText;

        public MessageBoxScreen(string message)
        {
            m_Message = message;
            // Default prompt. Callers overwrite this field before the screen is drawn when they
            // need other button labels.
            m_UsageText = "!\n!$A! Yes             !$B! No";

            IsPopup = true;

            // Zero transition times make the box appear and vanish at once.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        public override void LoadContent()
        {
        }

        /// <summary>
        /// Controllers are scanned in order 0 to 3, and the first one with a select or cancel press
        /// wins. For a single controller, select is checked before cancel, so pressing both counts
        /// as acceptance. Only one event is raised per box, because the screen exits and returns
        /// right after it.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            MessageBoxEventArgs args = new MessageBoxEventArgs();

            for (int x = 0; x < 4; x++)
            {
                // The same args object is reused across the loop, so its controller field holds
                // the index of the controller that fired.
                args.controller = x;
                if (input.MenuSelect[x])
                {
                    // With no subscriber the press still closes the box. The sign-in box has no
                    // Accepted handler, so confirming it simply dismisses it.
                    if (Accepted != null)
                        Accepted(this, args);

                    ExitScreen();
                    return;
                }
                else if (input.MenuCancel[x])
                {
                    if (Cancelled != null)
                        Cancelled(this, args);

                    ExitScreen();
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(128);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = ScreenManager.MenuFont.MeasureString(m_Message + m_UsageText);
            // Centering example: on a 1280x720 viewport with text measuring 400x100, textPosition
            // is (440, 310).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            // With the example above, the background is (408, 294, 464, 132): 32 extra pixels on
            // the left and right, 16 on the top and bottom.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                              (int)textPosition.Y - vPad,
                                                              (int)textSize.X + hPad * 2,
                                                              (int)textSize.Y + vPad * 2);


            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, 255);
            Color colorTop = new Color(0, 0, 0, 255);

            // Both colors are scaled by the same alpha, so the background and text fade together.
            color *= TransitionAlpha / 255f;
            colorTop *= TransitionAlpha / 255f;


            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            ScreenManager.SpriteBatch.Draw(ScreenManager.gradientTexture, backgroundRectangle, color);

            // Ending the batch here submits the background before the text call below draws over
            // it.
            ScreenManager.SpriteBatch.End();

            // Draw the message box text.
            ScreenManager.DrawTextWithSymbols(textPosition, m_Message + m_UsageText, ScreenManager.MenuFont, color, colorTop);
        }
    }
    /// <summary>
    /// Class that handles the storage of global textures, as well as data saving to various devices.
    /// </summary>
    public class ExplosiveGasGame : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager m_Graphics;
        public ContentManager m_Content;
        public ScreenManager screenManager;
        public VibrationManager m_VibrationManager;

        public Texture2D m_FluidTexture;
        /// <summary>
        /// Eight slots for player textures.
        /// </summary>
        public Texture2D[] m_PlayerTextures = new Texture2D[8];
        public Texture2D m_NumberFlagsTexture;
        public Texture2D m_MinefieldIconsTexture;
        public Texture2D m_MenuSelector;
        public Texture2D m_Texture_Hole;
        public Texture2D m_BackgroundTexture;
        public Texture2D m_TitleTexture;
        public Texture2D m_LobbyMenuArrows;

        public Texture2D BGTop, BGBottom;
        public Texture2D BGMinefield_23_17;
        public Texture2D BGMinefield_FinishLine;
        public Texture2D OverlayTop, OverlayBottom;

		public Texture2D ControllerPic;

		/// <summary>
		/// Number of strings queued in m_Strings. Slot 0 is the one shown on screen.
		/// </summary>
		private int m_NumStrings;
        /// <summary>
        /// Seconds the front string has been shown. It is reset when that string is dropped, or
        /// when a string is added to an empty queue.
        /// </summary>
        private double m_LastStringShownTime;
        private string[] m_Strings = new string[MAXMESSAGES];
        /// <summary>
        /// Display time in seconds for each queued message. The static MAXMESSAGES is set before
        /// any instance exists, so m_Strings gets 20 slots.
        /// </summary>
        static int MESSAGEDURATION = 1;
        static int MAXMESSAGES=20;

        /// <summary>
        /// Mode restored on unpause, captured when Paused is set.
        /// </summary>
        private GamerPresenceMode m_PreviousGamerPresenceMode;
        private GamerPresenceMode m_CurrentGamerPresenceMode;

        public bool m_SaveGameRequested = false;
        public bool m_LoadGameRequested = false;
        /// <summary>
        /// True from the frame a selector is opened, or a held device is reused, until that request
        /// is handled. It stops a second selector from opening.
        /// </summary>
        private bool m_FindDeviceGuideRequested = false;
        private IAsyncResult m_FindDeviceResult;

        public ExplosiveGasGame()
        {
            m_Graphics = new GraphicsDeviceManager(this);
            
            // Create the screen dimensions.
            m_Graphics.PreferredBackBufferWidth = 1280;
            m_Graphics.PreferredBackBufferHeight = 720;

            @global.SCREEN_OFFSET_Y = 0;
            // Centers the play area horizontally. With SCALE 2 the area is 512 wide, and
            // PLAYAREA_X is 640 - 256 = 384.
            @global.PLAYAREA_X = (m_Graphics.PreferredBackBufferWidth / 2) - (int)((256f * @global.SCALE) / 2);

            // Create the gamer service components.
            Components.Add(new GamerServicesComponent(this));
            // Create the needed screen manager.
            screenManager = new ScreenManager(this);

            // Set up presence notifications.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(Notification_SignIn);
            // Both handlers act only for the controller stored as the main-menu controller.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(Notification_SignOut);
            m_VibrationManager = new VibrationManager();

            // The screen manager is registered as a component, so the framework updates and draws
            // it inside base.Update and base.Draw.
            Components.Add(screenManager);
        }

        /// <summary>
        /// Gamertag has signed in. Ask whether to continue with saving disabled or to
        /// return to title screen.
        /// </summary>
        void Notification_SignIn(object sender, SignedInEventArgs e)
        {
            if (e.Gamer.PlayerIndex == (PlayerIndex)@global.m_ControllerForMainMenu)
            {
                MessageBoxScreen newScreen = new MessageBoxScreen("Primary player has signed in a profile.");
                newScreen.m_UsageText = "!\n!$A! Continue with saving disabled" +
                                                    "  !$B! Return to title screen";

                // Only Cancelled returns to the title. Accepting just closes the box and play goes
                // on.
                newScreen.Cancelled += MBResult_ReturnToTitle;
                screenManager.AddScreen(newScreen);
                // Dropping the held device means a later save or load request goes through the
                // selector again, provided a save controller is still set.
                @global.m_StorageDevice = null;
            }
        }
        /// <summary>
        /// Asks to return to title screen
        /// </summary>
        void Notification_SignOut(object sender, SignedOutEventArgs e)
        {
            if (e.Gamer.PlayerIndex == (PlayerIndex)@global.m_ControllerForMainMenu)
            {
                // Save data is cleared before the box appears, and both buttons lead back to the
                // title screen.
                @global.ReturnToPressStartAndClearSaveData();

                MessageBoxScreen newScreen = new MessageBoxScreen("Primary player has signed out.!\n!You will now be returned to the title screen.");
                newScreen.m_UsageText = "!\n!$A! Ok";

                newScreen.Accepted += MBResult_ReturnToTitle;
                newScreen.Cancelled += MBResult_ReturnToTitle;
                screenManager.AddScreen(newScreen);
                @global.m_StorageDevice = null;
            }
        }
        /// <summary>
        /// Results from Message boxes
        /// </summary>
        void MBResult_SelectAnotherDeviceToSave(object sender, MessageBoxEventArgs e)
        {
            // Setting the flag while no device is held makes a later Update open the selector
            // again for the save controller.
            m_SaveGameRequested = true;
            @global.m_StorageDevice = null;
        }

        /// <summary>
        /// Results from Message boxes
        /// </summary>
        void MBResult_SelectAnotherDeviceToLoad(object sender, MessageBoxEventArgs e)
        {
            // Same retry path as the save handler, but the load runs once a device is chosen.
            m_LoadGameRequested = true;
            @global.m_StorageDevice = null;
        }

        /// <summary>
        /// Results from Message boxes
        /// </summary>
        void MBResult_DisableSaving(object sender, MessageBoxEventArgs e)
        {
            // The request flags are already false by now. With no device and no save controller,
            // a later request opens no selector: saving stays off until a controller is set again.
            @global.m_StorageDevice = null;
            @global.m_ControllerForSaveGame = -1;
        }

        /// <summary>
        /// Results from Message boxes
        /// </summary>
        void MBResult_ReturnToTitle(object sender, MessageBoxEventArgs e)
        {
            // Shows the loading screen, which calls LoadPressStartScreen when it finishes to add
            // the title screens.
            LoadingScreen.Load(screenManager, LoadPressStartScreen, false, null, -1);
        }

        public void LoadPressStartScreen(object sender, FinishedLoadingEventArgs e)
        {
            // The background screen is added before the press-start screen.
            screenManager.AddScreen(new Screen_Background());
            screenManager.AddScreen(new Screen_PressStart());
        }

        protected override void Initialize()
        {
            // In XNA, base.Initialize initializes the components and calls LoadContent, so the
            // screen manager is ready before the first screen is added.
            base.Initialize();
            screenManager.AddScreen(new Screen_InitialLoad());
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {

            // Created only once, so a repeated LoadContent call keeps the existing manager and the
            // assets it holds.
            if (m_Content == null)
                m_Content = new ContentManager(screenManager.Game.Services);
        }

        protected override void UnloadContent()
        {
            m_Content.Unload();
        }


        /// <summary>
        /// Update the game - includes music playing and checks to see if storage for saving should be disabled
        /// </summary>

        protected override void Update(GameTime gameTime)
        {
            // Total run time is published globally each frame before sound and vibration update.
            @global.m_RealTimePassedSinceLaunched = gameTime.TotalGameTime.TotalSeconds;
            SoundPlayer.Update();
            m_VibrationManager.Update(gameTime);

            // Update the presence for each gamer signed in.
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
            {
                // Presence is reapplied to every signed-in gamer each frame. Changes from
                // SetPresenceMode or PresenceModeUnpause therefore take effect on the next Update.
                Gamer.SignedInGamers[i].Presence.PresenceMode = m_CurrentGamerPresenceMode;
            }

            // Trial mode skips the whole save and load flow. Request flags stay set but are not
            // acted on.
            if (!Guide.IsTrialMode)
            {
                // A value of -1 means saving is off. Requests are held but not processed.
                if (@global.m_ControllerForSaveGame != -1)
                {
                    // Checking for save and/or load requests
                    if (m_SaveGameRequested || m_LoadGameRequested)
                    {
                        // A selector opens only while the Guide is hidden and no earlier request
                        // is in progress, so each request opens at most one.
                        if (!Guide.IsVisible && !m_FindDeviceGuideRequested)
                        {
                            m_FindDeviceGuideRequested = true;

                            if (@global.m_StorageDevice == null)
                            {
                                try
                                {
                                    // The call is asynchronous. Later frames poll the result
                                    // through m_FindDeviceResult.
                                    m_FindDeviceResult = StorageDevice.BeginShowSelector(
                                                                                (PlayerIndex)@global.m_ControllerForSaveGame, null, null);
								}
							    catch
							    {
								    // Clearing both fields lets a following frame try again,
								    // because the request flags stay set.
								    m_FindDeviceGuideRequested = false;
								    m_FindDeviceResult = null;
							    }
						    }
                        }
					}

                    // to reset flags back so far
                    if (m_FindDeviceGuideRequested)
                    {
                        // Handling waits until the selector finishes, or proceeds when a device is
                        // already held.
                        if (m_FindDeviceResult.IsCompleted || @global.m_StorageDevice != null)
                        {
                            if (@global.m_StorageDevice == null)
                            {
                                // EndShowSelector yields null when the player closes the selector
                                // without choosing a device.
                                @global.m_StorageDevice = StorageDevice.EndShowSelector(m_FindDeviceResult);
                            }

                            if (@global.m_StorageDevice == null)
                            {
                                // With no device chosen, saving is switched off and both pending
                                // requests are dropped.
                                @global.m_ControllerForSaveGame = -1;
                                m_SaveGameRequested = false;
                                m_LoadGameRequested = false;
                            }

                            if (@global.m_StorageDevice != null)
                            {
                                SampleGameSave gameSave = new SampleGameSave();
                            
                                // If both flags are set, the save runs before the load in the same
                                // pass, on the same device.
                                if (m_SaveGameRequested)
                                {
                                    // Save
                                    m_SaveGameRequested = false;

                                    // On failure, a popup lets the player retry on another device
                                    // or turn saving off.
                                    if (!gameSave.SaveGame(@global.m_StorageDevice))
                                    {
                                        MessageBoxScreen newScreen = new MessageBoxScreen("The was a problem saving the game."
                                                                         + "!\n!Selecting another device will overwrite any saved game found on it.");
                                        newScreen.m_UsageText = "!\n!$A! Select another device" +
                                                                "   !$B! Continue with saving disabled";

                                        newScreen.Accepted += MBResult_SelectAnotherDeviceToSave;
                                        newScreen.Cancelled += MBResult_DisableSaving;
                                        screenManager.AddScreen(newScreen);
                                    }
                                }

                                if (m_LoadGameRequested)
                                {
                                    // Load
                                    m_LoadGameRequested = false;

                                    // A failed load offers the same two choices, with Accepted
                                    // wired to the load retry.
                                    if (!gameSave.LoadGame(@global.m_StorageDevice))
                                    {
                                        MessageBoxScreen newScreen = new MessageBoxScreen("The was a problem loading from the device.");
                                        newScreen.m_UsageText = "!\n!$A! Select another device" +
                                                                "   !$B! Continue with saving disabled";

                                        newScreen.Accepted += MBResult_SelectAnotherDeviceToLoad;
                                        newScreen.Cancelled += MBResult_DisableSaving;
                                        screenManager.AddScreen(newScreen);
                                    }
                                }
                            }

                            // Reset whatever the outcome, so the next request can open a selector.
                            m_FindDeviceGuideRequested = false;
                        }
                    }
				}
			}

            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the game prep screens
        /// </summary>

        protected override void Draw(GameTime gameTime)
        {
            // The base draw runs first, so the message line is drawn over every screen.
            base.Draw(gameTime);
			screenManager.SpriteBatch.Begin();

			float scale = @global.SCALE;
            Vector2 messagePosition = new Vector2();
            // Example with SCALE 2: the message sits 40 pixels right of and 20 pixels below the
            // play-area origin.
            messagePosition.X = 20*scale;
            messagePosition.Y = 10*scale;
            messagePosition.X += @global.PLAYAREA_X;
            messagePosition.Y += @global.PLAYAREA_Y;

            // Leaving the lobby or game discards any queued messages.
            if (!@global.AreWeInLobbyOrGame()) m_NumStrings = 0;

            if (m_NumStrings > 0)
            {
                m_LastStringShownTime += gameTime.ElapsedGameTime.TotalSeconds;

                // Example: three strings queued together each show for just over one second, so
                // the queue empties after about three seconds. Time is counted only in frames
                // where Draw runs.
                if (m_LastStringShownTime > MESSAGEDURATION)
                {
                    // remove the string
                    for (int i = 0; i < MAXMESSAGES - 1; i++)
                        m_Strings[i] = m_Strings[i + 1];
                    // The shift moves every slot down by one. The last slot keeps its old value,
                    // but it lies beyond m_NumStrings and is not read.
                    m_NumStrings--;
                    m_LastStringShownTime = 0.0;
                }

                // Checked again because the removal may have emptied the queue.
                if (m_NumStrings > 0)
                    screenManager.DrawString(m_Strings[0], messagePosition, Color.Black, Color.White);
            }
            screenManager.SpriteBatch.End();
        }

        #region string data
        public void AddMessageString(string str)
        {
            // Restarting the timer on an empty queue gives a new first message its full duration,
            // rather than time left over from before.
            if (m_NumStrings == 0)
                m_LastStringShownTime = 0.0;

            // Once 20 strings are queued, further strings are dropped.
            if (m_NumStrings < MAXMESSAGES)
            {
                m_Strings[m_NumStrings] = str;
                m_NumStrings++;
            }
        }
        #endregion

        public void PresenceModeUnpause()
        {
            // Restores the mode saved by the last SetPresenceMode call with Paused.
            m_CurrentGamerPresenceMode = m_PreviousGamerPresenceMode;
        }

        public void SetPresenceMode(GamerPresenceMode mode)
        {
            // Toggling Pause while in game.
            if (mode == GamerPresenceMode.Paused)
            {
                // Only a pause records the current mode, so unpausing returns to whatever was
                // active before it.
                m_PreviousGamerPresenceMode = m_CurrentGamerPresenceMode;
            }
            m_CurrentGamerPresenceMode = mode;
        }
    }
}
