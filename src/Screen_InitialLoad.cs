/*
 * Loading screen that spreads texture loading over frames. Each Draw paints the background loaded
 * in LoadContent and a "Loading..." label, then calls LoadOneAsset. LoadOneAsset loads the first
 * still-null texture from a fixed list into the tile-info classes and game fields. Once every
 * tested texture is set, it adds Screen_Background and Screen_PressStart and subscribes the invite
 * handler, with m_Once keeping that to a single run.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    class Screen_InitialLoad : MenuScreen, IDisposable
    {
        public Screen_InitialLoad()
            : base(Protocol.s_MainMenuText)
        {
        }


        /// <summary>
        /// Set when loading is finished, so the handoff in LoadOneAsset runs once even though Draw
        /// keeps calling it every frame.
        /// </summary>
        private bool m_Once;


        /// <summary>
        /// Must run before the first Draw, which draws m_BackgroundTexture every frame;
        /// LoadOneAsset never loads this texture.
        /// </summary>
        public override void LoadContent()
        {
            //load the bg picture
            Program.game.m_BackgroundTexture = ScreenManager.Content.Load<Texture2D>("Data/Menus/MainMenuBG");

        }


        #region Menu Control
        /// <summary>
        /// Responds to user menu selection, using the keyboard, gamepad or touch screen.
        /// </summary>
        /// <param name="entryIndex">Menu entry index that the user has selected.</param>
        protected override void OnSelectEntry(int entryIndex, int controller)
        {
            
        }


        /// <summary>
        /// Responds to user backout, using the keyboard, gamepad or touch screen.
        /// </summary>
        protected override void OnCancel()
        {
        }


        #endregion

        
        public override void Draw(GameTime gameTime)
        {
            // Draw the background again
            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Immediate, SpriteBlendMode.AlphaBlend);
            // Opaque white leaves the texture's colors unchanged.
            Color color = new Color(255, 255, 255, 255);
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            SpriteFont font = ScreenManager.MenuFont;
            //texture, destination rectangle, color
            Rectangle rect = new Rectangle(0, 0, vp.Width, vp.Height);
            // Stretches the background over the whole viewport, whatever its size or aspect.
            ScreenManager.SpriteBatch.Draw(Program.game.m_BackgroundTexture, rect, color);

            // The measured label size anchors the label's bottom-right corner 100 pixels in from
            // the viewport's bottom-right corner.
            Vector2 size = font.MeasureString("Loading...");
            Vector2 loadposition = new Vector2();
            // For a 1280 by 720 viewport and a 120 by 30 label, X = 1280 - 120 - 100 = 1060 and Y
            // = 720 - 30 - 100 = 590.
            loadposition.X = vp.Width - size.X - 100;
            loadposition.Y = vp.Height - size.Y - 100;
            DrawStringWithDropShadow("Loading...", loadposition, false);

            ScreenManager.SpriteBatch.End();
            // Called after End, so this frame's background and label are drawn before the load
            // blocks. One asset per Draw keeps the screen redrawn between loads.
            LoadOneAsset();

            base.Draw(gameTime);
        }

        void DisplayCentered(Texture2D tex)
        {
            
        }

        //load one texture at a time, until done
        void LoadOneAsset()
        {
            // Textures load through Program.game.m_Content, while the background in LoadContent
            // went through ScreenManager.Content.
            ContentManager content = Program.game.m_Content;

            // The null tests are the only progress marker: each call takes the first branch whose
            // target is still null, so the order of branches is the load order. A new asset needs
            // its own branch before the final else, or the chain reaches the handoff without it.
            // Any field later set back to null is loaded again on the next call.
            if (CBlockTI.TI.Texture == null)
            {
                CBlockTI.TI.Texture = content.Load<Texture2D>("Data/Art/LeftLitPillar");
                DisplayCentered(CBlockTI.TI.Texture);
            }
            else if (CBlock2TI.TI.Texture == null)
            {
                CBlock2TI.TI.Texture = content.Load<Texture2D>("Data/Art/LeftMidLitPillar");
                DisplayCentered(CBlock2TI.TI.Texture);
            }
            else if (CBlock3TI.TI.Texture == null)
            {
                CBlock3TI.TI.Texture = content.Load<Texture2D>("Data/Art/MidLitPillar");
                DisplayCentered(CBlock3TI.TI.Texture);
            }
            else if (CBombTI.TI.Texture == null)
            {
                CBombTI.TI.Texture = content.Load<Texture2D>("Data/Art/HoochBomb");
                DisplayCentered(CBombTI.TI.Texture);
            }
            else if (CBombExplodeTI.TI.Texture == null)
            {
                CBombExplodeTI.TI.Texture = content.Load<Texture2D>("Data/Art/HoochExplo");
                DisplayCentered(CBombExplodeTI.TI.Texture);
            }
            else if (CBoxBurnTI.TI.Texture == null)
            {
                CBoxBurnTI.TI.Texture = content.Load<Texture2D>("Data/Art/BoxBurn");
                DisplayCentered(CBoxBurnTI.TI.Texture);
            }
            else if (CBreakableBlockTI.TI.Texture == null)
            {
                CBreakableBlockTI.TI.Texture = content.Load<Texture2D>("Data/Art/CardboardBox");
                DisplayCentered(CBreakableBlockTI.TI.Texture);
            }
            else if (CBreakableBlock2TI.TI.Texture == null)
            {
                CBreakableBlock2TI.TI.Texture = content.Load<Texture2D>("Data/Art/Crate");
                DisplayCentered(CBreakableBlock2TI.TI.Texture);
            }
            else if (CElevatorTI.TI.Texture == null)
            {
                CElevatorTI.TI.Texture = content.Load<Texture2D>("Data/Art/ElevatorPlatform");
                DisplayCentered(CElevatorTI.TI.Texture);
            }
       
            else if (CElevatorHidersBottomTI.TI.Texture == null)
            {
                CElevatorHidersBottomTI.TI.Texture = content.Load<Texture2D>("Data/Art/ElevatorHidersBottom");
                DisplayCentered(CElevatorHidersBottomTI.TI.Texture);
            }
            else if (CElevatorHidersTopTI.TI.Texture == null)
            {
                CElevatorHidersTopTI.TI.Texture = content.Load<Texture2D>("Data/Art/ElevatorHiders16");
                DisplayCentered(CElevatorHidersTopTI.TI.Texture);
            }
      
            else if (CFlamesTI.TI.Texture == null)
            {
                CFlamesTI.TI.Texture = content.Load<Texture2D>("Data/Art/Flames");
                DisplayCentered(CFlamesTI.TI.Texture);
            }
            else if (CGasCloudTI.TI.Texture == null)
            {
                CGasCloudTI.TI.Texture = content.Load<Texture2D>("Data/Art/FartSmoke");
                DisplayCentered(CGasCloudTI.TI.Texture);
            }
            else if (CPlayerTI.TI.Texture == null)
            {
                // CPlayerTI and m_PlayerTextures[0] request the same asset name. ContentManager
                // returns its cached instance for a repeated name, so both refer to one texture.
                CPlayerTI.TI.Texture = content.Load<Texture2D>("Data/Art/PlayerRearranged1");
                DisplayCentered(CPlayerTI.TI.Texture);
            }
            else if (Program.game.m_PlayerTextures[0] == null)
            {
                Program.game.m_PlayerTextures[0] = content.Load<Texture2D>("Data/Art/PlayerRearranged1");
                DisplayCentered(Program.game.m_PlayerTextures[0]);
            }
            else if (Program.game.m_PlayerTextures[1] == null)
            {
                Program.game.m_PlayerTextures[1] = content.Load<Texture2D>("Data/Art/PlayerRearranged2");
                DisplayCentered(Program.game.m_PlayerTextures[1]);
            }
            else if (Program.game.m_PlayerTextures[2] == null)
            {
                Program.game.m_PlayerTextures[2] = content.Load<Texture2D>("Data/Art/PlayerRearranged3");
                DisplayCentered(Program.game.m_PlayerTextures[2]);
            }
            else if (Program.game.m_PlayerTextures[3] == null)
            {
                Program.game.m_PlayerTextures[3] = content.Load<Texture2D>("Data/Art/PlayerRearranged4");
                DisplayCentered(Program.game.m_PlayerTextures[3]);
            }
            else if (Program.game.m_PlayerTextures[4] == null)
            {
                Program.game.m_PlayerTextures[4] = content.Load<Texture2D>("Data/Art/PlayerRearranged5");
                DisplayCentered(Program.game.m_PlayerTextures[4]);
            }
            else if (Program.game.m_PlayerTextures[5] == null)
            {
                Program.game.m_PlayerTextures[5] = content.Load<Texture2D>("Data/Art/PlayerRearranged6");
                DisplayCentered(Program.game.m_PlayerTextures[5]);
            }
            else if (Program.game.m_PlayerTextures[6] == null)
            {
                Program.game.m_PlayerTextures[6] = content.Load<Texture2D>("Data/Art/PlayerRearranged7");
                DisplayCentered(Program.game.m_PlayerTextures[6]);
            }                            
            else if (Program.game.m_PlayerTextures[7] == null)
            {
                Program.game.m_PlayerTextures[7] = content.Load<Texture2D>("Data/Art/PlayerRearranged8");
                DisplayCentered(Program.game.m_PlayerTextures[7]);
            }
            
            else if (CPowerUpBeansTI.TI.Texture == null)
            {
                CPowerUpBeansTI.TI.Texture = content.Load<Texture2D>("Data/Art/Beans");
                DisplayCentered(CPowerUpBeansTI.TI.Texture);
            }
            else if (CPowerUpBombTI.TI.Texture == null)
            {
                CPowerUpBombTI.TI.Texture = content.Load<Texture2D>("Data/Art/TwoFour");
                DisplayCentered(CPowerUpBombTI.TI.Texture);
            }                       
            else if (CPowerUpGasTI.TI.Texture == null)
            {
                CPowerUpGasTI.TI.Texture = content.Load<Texture2D>("Data/Art/GasCanister");
                DisplayCentered(CPowerUpGasTI.TI.Texture);
            }
            else if (Program.game.m_FluidTexture == null)
            {
                Program.game.m_FluidTexture = content.Load<Texture2D>("Data/Art/Fluid");
                DisplayCentered(Program.game.m_FluidTexture);
            }
            else if (Program.game.m_NumberFlagsTexture == null)
            {
                Program.game.m_NumberFlagsTexture = content.Load<Texture2D>("Data/Art/NumberFlags");
                DisplayCentered(Program.game.m_NumberFlagsTexture);
            }
            else if (Program.game.m_MinefieldIconsTexture == null)
            {
                Program.game.m_MinefieldIconsTexture = content.Load<Texture2D>("Data/Art/MinefieldIcons");
                DisplayCentered(Program.game.m_MinefieldIconsTexture);
            }
            else if (Program.game.m_MenuSelector == null)
            {
                Program.game.m_MenuSelector = content.Load<Texture2D>("Data/Art/GuideTwoTone");
                DisplayCentered(Program.game.m_MenuSelector);
            }
            else if (Program.game.m_Texture_Hole == null)
            {
                // This branch is the last null test. The nine textures loaded after m_Texture_Hole
                // have no test of their own, so they load together in this one call, making this
                // frame's step longer than the others.
                Program.game.m_Texture_Hole = content.Load<Texture2D>("Data/Art/Hole2");
                DisplayCentered(Program.game.m_Texture_Hole);

                Program.game.BGTop = content.Load<Texture2D>("Data/Art/TopScreenBG");
                Program.game.BGBottom = content.Load<Texture2D>("Data/Art/BottomScreenBG");
                Program.game.BGMinefield_23_17 = content.Load<Texture2D>("Data/Art/BG_Minefield_23_17");
                Program.game.BGMinefield_FinishLine = content.Load<Texture2D>("Data/Art/BG_Minefield_FinishLine");

                Program.game.OverlayTop = content.Load<Texture2D>("Data/Art/TopScreenOverlay");
                Program.game.OverlayBottom = content.Load<Texture2D>("Data/Art/BottomScreenOverlay");

                Program.game.ControllerPic = content.Load<Texture2D>("Data/Art/con_front_ortho");

                Program.game.m_TitleTexture = content.Load<Texture2D>("Data/Art/TitleBG");

                Program.game.m_LobbyMenuArrows = content.Load<Texture2D>("Data/Menus/Arrow");
            }
            else
            {
                // After loading finishes, every further Draw lands here. Without the flag, each
                // frame would add two more screens and subscribe the handler again, so it would
                // run several times per accepted invite.
                if (!m_Once)
                {
                    //when loading is done, come to this
                    m_Once = true;

                    // Added in this order, background first, then the press-start screen.
                    ScreenManager.AddScreen(new Screen_Background());
                    ScreenManager.AddScreen(new Screen_PressStart());
                    // InviteAccepted is a static event, so the handler on global.m_ActiveGameInfo
                    // stays subscribed after this screen is gone.
                    NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(global.m_ActiveGameInfo.OnInviteAccepted);
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Runs only if Dispose() was never called, and passes false so no other managed objects
        /// are touched during finalization.
        /// </summary>
        ~Screen_InitialLoad()
        {
            Dispose(false);
        }


        /// <summary>
        /// Disposes with disposing true, then stops the finalizer from running a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Unregister this class's Finalizer to prevent it from being called
            // AFTER Dispose has been called the first time by user code
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// A true value means the call came from Dispose(); a false value means it came from the
        /// finalizer, where other managed objects may already be finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this)
                {
                }
            }

        }

        #endregion
    }
}
