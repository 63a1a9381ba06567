/*
 * Draws two menu screens: a credits page and an animated backdrop that sits behind the other
 * menus. The credits screen lays out heading, label and name lines by stepping a running vertical
 * offset. Its sprite animations pick frames from the shared real-time clock in GameConstants. The
 * background screen builds a game board and a ReplayMain in LoadContent, and steps the replay each
 * Update with a clamped time delta. Each Draw paints a full-screen texture, the object manager's
 * sprites, an info box and the title, all faded by TransitionAlpha, and then sets up the avatar
 * renderer created at load.
 */
using GameConstants = CymeVan.global;
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    /// <summary>
    /// Static credits page: selecting an entry does nothing, and cancelling closes the screen.
    /// </summary>
    class Screen_Credits : MenuScreen
    {
        public Screen_Credits()
        {
        }

        protected override void OnSelectEntry(int entryIndex, int controller)
        {
        }

        protected override void OnCancel()
        {
            // Cancel is the only way out of this screen, because OnSelectEntry has an empty body.
            ExitScreen();
        }

        public override void LoadContent()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Stores the value returned by DrawMenuBackground, plus 450, in the inherited
            // m_Position.Y before the menu's own drawing runs in base.Draw below.
            m_Position.Y = ScreenManager.DrawMenuBackground(3.6f, 3.6f, 245);
            m_Position.Y += 450;

            // The background is drawn in its own plain batch, which is closed here.
            // MySpriteBatchBegin then opens the batch that all the credit text and sprites share,
            // and that batch is closed just before base.Draw.
            spriteBatch.End();
            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend);

            float FRAME_TIME = 0.0833333f;
            int creditType = 0;

            switch (creditType)
            {
                case 0:
                {
                    // Credits

                    int LEFTMARGIN = 400;
                    // Layout grid: labels sit at x = 400 and names at x = 700 (LEFTMARGIN +
                    // POSTNAME). TOPEXTRA grows by 25 from a label to its name and by 50 to the
                    // next block, so the heading is at y = 50 and the first label at y = 100.
                    int TOPMARGIN = 50;
                    int LEFTEXTRA = 0;
                    int TOPEXTRA = 0;
                    int POSTNAME = 300;

                    // Reuses the one global StringBuilder, so each text line is cleared with
                    // Length = 0 before its append; skipping that would join the previous line's
                    // text onto the next.
                    StringBuilder text = GameConstants.m_StringBuilder;
                    Vector2 oPos;

                    int oFrame;

                    text.Length = 0;
                    text.Append("Credits");
                    // The heading is shifted 200 right of the label column and uses a gray second
                    // colour, where every later line uses black.
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + 200, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Gray, false);
                    TOPEXTRA += 50;

                    FRAME_TIME = 1f / 6f;
                    // The frame index cycles through 0..5 once per second. For example, at 2.45 s
                    // the remainder of 2.45 mod 1.0 is 0.45, and 0.45 / (1/6) = 2.7, which
                    // truncates to frame 2.
                    oFrame = ((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 6f) / FRAME_TIME));
                    // The sprite's y is TOPEXTRA - 16, so it lines up with the label drawn next,
                    // about 16 pixels above it.
                    ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA + 470, TOPMARGIN + TOPEXTRA - 16, EditorObject.RunningGuyRight, 4, oFrame, Program.game.m_PlayerTextures[4]);


                    text.Length = 0;
                    text.Append("Code:");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 25;

                    text.Length = 0;
                    text.Append("Alex Carter");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 50;

                    FRAME_TIME = 1f / 6f;
                    // A four-frame cycle of about 0.667 s, giving frames 0..3. At 1.0 s the
                    // remainder is 0.333, and 0.333 / 0.1667 gives frame 2.
                    oFrame = ((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 4f) / FRAME_TIME));
                    ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA - 80, TOPMARGIN + TOPEXTRA - 16, EditorObject.RunningGuyRight, 5, oFrame, Program.game.m_PlayerTextures[2]);
                
                    text.Length = 0;
                    text.Append("Art:");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 25;

                    text.Length = 0;
                    text.Append("Sam Rivers");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 50;

                    FRAME_TIME = 1f / 6f;
                    oFrame = ((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 4f) / FRAME_TIME));
                    ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA + 475, TOPMARGIN + TOPEXTRA - 16, EditorObject.RunningGuyRight, 8, oFrame, Program.game.m_PlayerTextures[7]);
                
                    text.Length = 0;
                    text.Append("Music, Sound, Voice:");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 25;

                    text.Length = 0;
                    text.Append("Jordan Blake");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 50;

                    // Bomb animation
                    FRAME_TIME = 1f / 12f;
                    // Two frames at 1/12 s each, so the bomb toggles between frames 0 and 1 six
                    // times a second.
                    oFrame = ((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 2f) / FRAME_TIME));
                    ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA - 62, TOPMARGIN + TOPEXTRA, EditorObject.Bomb, 3, oFrame);

                    text.Length = 0;
                    text.Append("Box Art:");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 25;

                    text.Length = 0;
                    text.Append("Casey Morgan");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 50;

                    FRAME_TIME = 1f / 6f;
                    oFrame = ((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 6f) / FRAME_TIME));
                    ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA + 470, TOPMARGIN + TOPEXTRA, EditorObject.RunningGuyRight, 10, oFrame, Program.game.m_PlayerTextures[2]);
                
                    text.Length = 0;
                    text.Append("Additional Art:");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 25;

                    text.Length = 0;
                    text.Append("Taylor Reed");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    // The second name in this block steps only 25, staying in the same name
                    // column. The 100-pixel step after it leaves a wider gap before the final
                    // line.
                    TOPEXTRA += 25;
                
                    text.Length = 0;
                    text.Append("Robin Hale");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA + POSTNAME, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 100;

                    text.Length = 0;
                    text.Append("Visit us at www.gamestudio.example");
                    oPos = new Vector2(LEFTMARGIN + LEFTEXTRA, TOPMARGIN + TOPEXTRA);
                    ScreenManager.DrawTextWithSymbols(oPos, text, ScreenManager.GameFont, Color.White, Color.Black, false);
                    TOPEXTRA += 15;
                
                    FRAME_TIME = 1f / 6f;
                    // Produces frames 6, 7, 8 and 9 over 0.667 s. Remapping 9 to 7 below turns
                    // that into the sequence 6, 7, 8, 7, so the cycle swings back rather than
                    // jumping.
                    oFrame = 6+((int)(GameConstants.m_RealTimePassedSinceLaunched % (FRAME_TIME * 4f) / FRAME_TIME));
                    if(oFrame==9)
                        oFrame=7;
                    // Eight sprites 56 pixels apart, each drawn with texture i. m_PlayerTextures
                    // must therefore hold at least eight entries, and the credits sprites above
                    // also read entries 2, 4 and 7.
                    for (int i = 0; i < 8; i++)
                    {
                        ScreenManager.DrawSpriteAtXY(LEFTMARGIN + LEFTEXTRA + i * 56, TOPMARGIN + TOPEXTRA, EditorObject.RunningGuyRight, 2, oFrame, Program.game.m_PlayerTextures[i]);
                    }

                }
                break;
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class Screen_Background : GameScreen, IDisposable
    {
        #region Fields

        // data types
        ReplayMain m_ReplayGame;
        /// <summary>
        /// Total game seconds at the previous Update. LoadContent sets it to -1000 so that the
        /// first delta is caught by the clamp in Update.
        /// </summary>
        float m_LastUpdateTime;
        /// <summary>
        /// Total game seconds at the previous Draw. It is not set in LoadContent, so the first
        /// Draw's delta equals the whole elapsed game time.
        /// </summary>
        float m_LastDrawTime;


        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public Screen_Background()
        {
            // A 0.2-second fade both ways; TransitionAlpha in Draw follows these transitions.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        // Load graphics content for the game
        public override void LoadContent()
        {
            // The global board offsets are assigned before InitGameBoard runs, and the ReplayMain
            // is created and initialised only after the board exists.
            m_LastUpdateTime = -1000;
            GameConstants.LEVEL2_Z = 180;
            GameConstants.PLAYAREA_X = -100;
            GameConstants.BOARD_OFFSET_Y = 39;
            GameConstants.MAP0_OFFSET_Y = 180;
            GameConstants.m_ActiveGameInfo.Init();
            GameConstants.m_ActiveGameInfo.InitGameBoard(GameType.Classic, 2, (570-510), 17-8);
            m_ReplayGame = new ReplayMain();
            m_ReplayGame.Init();

            base.LoadContent();

            // Slot 0 of the ScreenManager avatar arrays gets a random appearance, a renderer built
            // from it and a looping idle animation. Update and Draw use slot 0 directly, so all
            // three must be set here before either one runs.
            ScreenManager.m_AvatarDescriptions[0] = Microsoft.Xna.Framework.GamerServices.AvatarDescription.CreateRandom();
            ScreenManager.m_AvatarRenderers[0] = new Microsoft.Xna.Framework.GamerServices.AvatarRenderer(ScreenManager.m_AvatarDescriptions[0]);
            ScreenManager.m_AvatarAnimations[0] = new Microsoft.Xna.Framework.GamerServices.AvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.FemaleIdleCheckNails);
        }

        // Unloads the content for the current game.
        public override void UnloadContent()
        {
            // The two sound categories are stopped only when the sound player reports it is
            // initialised; otherwise only the base unload runs.
            if (SoundPlayer.m_Initialized)
            {
                SoundPlayer.Category_SoundEffects.Stop(AudioStopOptions.AsAuthored);
                SoundPlayer.Category_Voice.Stop(AudioStopOptions.AsAuthored);
            }

            base.UnloadContent();
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the background screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen, so the base update always sees this screen as
            // uncovered, even with menus on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Advances the avatar animation by the elapsed frame time with looping on.
            ScreenManager.m_AvatarAnimations[0].Update(gameTime.ElapsedGameTime, true);

            // UPDATE
            float oFloatTime = (float)gameTime.TotalGameTime.TotalSeconds;
            float oDeltaTime = oFloatTime - m_LastUpdateTime;
            m_LastUpdateTime = oFloatTime;
            // Any delta of 1000 s or more counts as a restart. The first Update at, say, 5 s gives
            // 5 - (-1000) = 1005, which becomes 0, so the replay does not jump forward.
            if (oDeltaTime >= 1000.0f)
            {
                oDeltaTime = 0f;
            }
            m_ReplayGame.Loop(oDeltaTime );
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport oViewport = ScreenManager.GraphicsDevice.Viewport;

            Rectangle fullscreen = new Rectangle(0, 0, oViewport.Width, oViewport.Height);

            Byte fade = TransitionAlpha;

            Color color = new Color(fade, fade, fade);
            // Applies the fade a second time on top of color. At fade 128, color's RGB is 128,
            // while scaleColor is scaled by about 0.5 again, so the info box and title fade faster
            // than the background does.
            Color scaleColor = color * (fade / 255.0f);

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.Draw(Program.game.m_BackgroundTexture, fullscreen, color);
            ScreenManager.SpriteBatch.End();

            float oDeltaTime;

            oDeltaTime = (float)gameTime.TotalGameTime.TotalSeconds - m_LastDrawTime;
            m_LastDrawTime = (float)gameTime.TotalGameTime.TotalSeconds;


            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);
            // Runs inside the BackToFront batch, so any sprites it submits are depth-sorted
            // together with the info box and title drawn next.
            GameConstants.m_ActiveGameInfo.m_ObjectManager.UpdateObjectSprites(oDeltaTime);

            // info box and title
            Vector2 oPosition;
            Vector2 oOrigin = new Vector2(0f, 0f);
            float oScale = 2.1f;
            Texture2D oInfoBox = ScreenManager.HighResInfoBox;
            // Centres the box horizontally. At a scale of 2.1, x = viewport width / 2 - texture
            // width × 1.05.
            oPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - oInfoBox.Width * oScale / 2f, 0f);
            // Layer depth 1 puts the box at the back in BackToFront sorting, so the title at depth
            // 0 appears over it.
            ScreenManager.SpriteBatch.Draw(oInfoBox, oPosition.ToInt(), null, scaleColor, 0f, oOrigin, oScale, SpriteEffects.None, 1f);
            oScale = 1.6f;
            // The title uses the same centring at a scale of 1.6, nudged 5 pixels left and placed
            // 25 pixels down.
            oPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - Program.game.m_TitleTexture.Width * oScale / 2f - 5f, 25f);
            ScreenManager.SpriteBatch.Draw(Program.game.m_TitleTexture, oPosition.ToInt(), null, scaleColor, 0f, oOrigin, oScale, SpriteEffects.None, 0f);
            ScreenManager.SpriteBatch.End();

            // avatar
            Matrix oWorld = Matrix.CreateRotationY(MathHelper.ToRadians(180f)) * Matrix.CreateTranslation(new Vector3(0f, 0f, 0f));
            ScreenManager.m_AvatarRenderers[0].World = oWorld;
            ScreenManager.m_AvatarRenderers[0].Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), oViewport.AspectRatio, 0.01f, 200f);
            // The camera sits 10 units back at height 1 and looks level at the point (0, 1, 0).
            ScreenManager.m_AvatarRenderers[0].View = Matrix.CreateLookAt(new Vector3(0f, 1f, 10f), new Vector3(0f, 1f, 0f), Vector3.Up);
            // Only the depth buffer is reset, to 1.0; the colour already drawn this frame is left
            // untouched.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.White, 1f, 0);
        }

        #endregion

        #region Dispose

        ~Screen_Background()
        {
            // When the finalizer runs, it passes false, so the managed-only branch in
            // Dispose(bool) is skipped.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Once disposal has run, this stops the finalizer from calling Dispose(false) a second
            // time.
            GC.SuppressFinalize(this);
        }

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
