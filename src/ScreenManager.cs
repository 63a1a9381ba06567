/*
 * Runs a stack of game screens as one drawable component. Update walks the stack from the top
 * down, deciding which screen receives input and which screens are covered, while Draw paints
 * every non-hidden screen from the bottom up. The component also owns the shared sprite batch,
 * fonts and textures loaded in LoadContent. It offers drawing helpers that screens call inside an
 * open batch: outlined text, text with inline controller glyphs, menu backgrounds, full-screen
 * fades and editor tile sprites. Several string helpers copy their text into the single shared
 * global StringBuilder before drawing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Text;

namespace CymeVan
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        private IGraphicsDeviceService graphicsDeviceService;
        private ContentManager m_Content;

        /// <summary>
        /// The screen stack, ordered bottom to top, so the last element is the topmost screen;
        /// Update, Draw, IsScreenOnTop and RemoveAllScreensUpToLevel all rely on this order.
        /// </summary>
        private List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Per-frame working copy of the stack that Update pops from. It is a field and is cleared
        /// each frame rather than reallocated, and RemoveScreen also removes from it so a screen
        /// removed mid-frame is not updated afterwards.
        /// </summary>
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        /// <summary>
        /// Per-frame snapshot for Draw, so a screen that adds or removes screens while drawing does
        /// not change the list being enumerated.
        /// </summary>
        private List<GameScreen> screensToDraw = new List<GameScreen>();
        /// <summary>
        /// Single input snapshot, refreshed once per Update and handed only to the screen that gets
        /// focus that frame.
        /// </summary>
        private InputState input = new InputState();
        SpriteBatch spriteBatch;
        SpriteFont m_MenuFont;
        SpriteFont m_GameFont;
        SpriteFont m_GameFontSmall;
        SpriteFont m_ToolTipFont;
        SpriteFont m_FontController;
        SpriteFont m_FontButtons;

        public Texture2D blankTexture;
        /// <summary>
        /// Stays an all-zero rectangle until LoadContent fills it from the viewport.
        /// </summary>
        Rectangle titleSafeArea;
        
        Color MenuBGColour = new Color(128,128,128,192);
        public Texture2D gradientTexture;
        public Texture2D HighResInfoBox;

        public AvatarRenderer[] m_AvatarRenderers = new AvatarRenderer[8];
        public AvatarDescription[] m_AvatarDescriptions = new AvatarDescription[8];
        public AvatarAnimation[] m_AvatarAnimations = new AvatarAnimation[8];

        bool traceEnabled;
        public Game Game
        {
            get { return base.Game; }
        }
        public GraphicsDevice GraphicsDevice
        {
            get { return base.GraphicsDevice; }
        }
        public ContentManager Content
        {
            get { return m_Content; }
        }
        public SpriteBatch SpriteBatch
        {
            get {return spriteBatch;}
        }
        
        // we will have a plethora of sprite batch methods that wrap
        // the main sprite batch
        public void MySpriteBatchBegin(SpriteSortMode sortmode, SpriteBlendMode blendmode)
        {
            MySpriteBatchBegin(sortmode, blendmode, false);
        }
        /// <summary>
        /// Translates the legacy SpriteBlendMode into a BlendState and begins the shared batch. Any
        /// mode other than Additive or AlphaBlend, such as None, falls through to Opaque.
        /// </summary>
        public void MySpriteBatchBegin(SpriteSortMode sortmode, SpriteBlendMode blendmode, bool pointfilteron)
        {
            BlendState blendstate = BlendState.Opaque; //default is opaque
            if (blendmode == SpriteBlendMode.Additive)
                blendstate = BlendState.Additive;
            if (blendmode == SpriteBlendMode.AlphaBlend)
                blendstate = BlendState.AlphaBlend;
            // Point filtering passes PointClamp so scaled pixel art stays sharp; the null
            // depth-stencil and rasterizer arguments make the batch use its defaults for those
            // states.
            if (pointfilteron)
            {
                SpriteBatch.Begin(sortmode, blendstate //Blendstate
                    ,SamplerState.PointClamp //Sampler State
                    , null //Depthstencil state
                    , null); //Rasterizer state
            }
            else
            {
                SpriteBatch.Begin(sortmode, blendstate);
            }
        }
        public void ExitGame()
        {
            Game.Exit();
        }
        /// <summary>
        /// Draws with GameFontSmall. Because the text goes through the shared global builder, a
        /// caller must not pass text that it is still building in that same builder.
        /// </summary>
        public void DrawString(string stringtoprint, Vector2 position, Color strcolour, Color shadowcolour)
        {
            // Clearing by setting Length to 0 reuses the builder's buffer instead of allocating a
            // new string builder for each call.
            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append(stringtoprint);
            DrawString(GameFontSmall, global.m_StringBuilder, position, strcolour, shadowcolour);
        }
        public void DrawString(SpriteFont font, string stringtoprint, Vector2 position, Color strcolour, Color shadowcolour)
        {
            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append(stringtoprint);
            DrawString(font, global.m_StringBuilder, position, strcolour, shadowcolour);
        }
        public void DrawString(SpriteFont font, StringBuilder stringtoprint, Vector2 position, Color strcolour, Color shadowcolour)
        {
            DrawString(font, stringtoprint, position, strcolour, shadowcolour, 1/*scale*/);
        }
        /// <summary>
        /// Fakes an outline by drawing the text eight times in the shadow colour, once at each
        /// one-pixel neighbour offset, then once more in the main colour at the exact position. A
        /// batch must already be open.
        /// </summary>
        public void DrawString(SpriteFont font, StringBuilder stringtoprint, Vector2 position, Color strcolour, Color shadowcolour, float scale)
        {
            Vector2 origin = new Vector2(0, 0);
            // Each pass picks one of the eight compass offsets; for example, i = 2 gives (+1, -1)
            // and i = 6 gives (-1, 0), so together the passes cover every neighbour except the
            // centre.
            for (int i = 0; i < 8; i++)
            {
                int shadowoffset = 1;
                Vector2 shadowoffsetvec = new Vector2(shadowoffset, shadowoffset);
                if (i == 0)
                {
                    shadowoffsetvec.X = shadowoffset; shadowoffsetvec.Y = shadowoffset;
                }
                if (i == 1)
                {
                    shadowoffsetvec.X = shadowoffset; shadowoffsetvec.Y = 0;
                }
                if (i == 2)
                {
                    shadowoffsetvec.X = shadowoffset; shadowoffsetvec.Y = -shadowoffset;
                }
                if (i == 3)
                {
                    shadowoffsetvec.X = 0; shadowoffsetvec.Y = shadowoffset;
                }
                if (i == 4)
                {
                    shadowoffsetvec.X = 0; shadowoffsetvec.Y = -shadowoffset;
                }
                if (i == 5)
                {
                    shadowoffsetvec.X = -shadowoffset; shadowoffsetvec.Y = shadowoffset;
                }
                if (i == 6)
                {
                    shadowoffsetvec.X = -shadowoffset; shadowoffsetvec.Y = 0;
                }
                if (i == 7)
                {
                    shadowoffsetvec.X = -shadowoffset; shadowoffsetvec.Y = -shadowoffset;
                }
                // Shadow copies use layer depth 0.1 and the main text uses 0, so under BackToFront
                // sorting the main text ends up in front. Under deferred sorting, draw order alone
                // puts it on top.
                SpriteBatch.DrawString(font, stringtoprint, position + shadowoffsetvec, shadowcolour, 0, origin, scale, SpriteEffects.None, .1f);
                
            }
            SpriteBatch.DrawString(font, stringtoprint, position, strcolour, 0, origin, scale, SpriteEffects.None, 0f);
        }
        public SpriteFont MenuFont
        {
            get { return m_MenuFont; }
        }
        public SpriteFont GameFont
        {
            get { return m_GameFont; }
        }
        public SpriteFont GameFontSmall
        {
            get { return m_GameFontSmall; }
        }
        public SpriteFont ToolTipFont
        {
            get { return m_ToolTipFont; }
        }
        public SpriteFont FontController
        {
            get { return m_FontController; }
        }
        public SpriteFont FontButtons
        {
            get { return m_FontButtons; }
        }
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }
        /// <summary>
        /// Filled in LoadContent as the middle 90 percent of the viewport; reading it earlier
        /// returns an empty rectangle.
        /// </summary>
        public Rectangle TitleSafeArea
        {
            get { return titleSafeArea; }
        }
        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game) : base(game)
        {
            // The content root is empty, so every asset name loaded here carries its full relative
            // path, such as "Data/Menus/menufont".
            m_Content = new ContentManager(game.Services, "");
            graphicsDeviceService = game.Services.GetService(typeof(IGraphicsDeviceService))
                                                       as IGraphicsDeviceService;
            // The manager requires a graphics device service already registered in the game's
            // services, so the graphics device manager must be created before this component.
            if (graphicsDeviceService == null)
            {
                throw new InvalidOperationException("No graphics device service.");
            }
            
        }

        
        /// <summary>
        /// Allows each screen to load its content.
        /// </summary>
        protected override void LoadContent()
        {
            // Shared fonts and textures are loaded before the screens' own LoadContent calls, so
            // screens can use them while loading.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            m_MenuFont = m_Content.Load<SpriteFont>("Data/Menus/menufont");
            m_GameFont = m_Content.Load<SpriteFont>("Data/Menus/gamefont");
            m_GameFontSmall = m_Content.Load<SpriteFont>("Data/Menus/gamefontsmall");
            // Tooltips use the same asset as GameFont; the content manager caches assets by name,
            // so both fields refer to one loaded font.
            m_ToolTipFont = m_Content.Load<SpriteFont>("Data/Menus/gamefont");
            m_FontController = m_Content.Load<SpriteFont>("Data/ControllerFont/xboxControllerSpriteFont");
            m_FontButtons = m_Content.Load<SpriteFont>("Data/ControllerFont/xboxButtonsSpriteFont");
            blankTexture = m_Content.Load<Texture2D>("Data/Menus/blank");
            gradientTexture = m_Content.Load<Texture2D>("Data/Menus/gradient");
            HighResInfoBox = m_Content.Load<Texture2D>("Data/Art/HighResInfoBox");
          

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                // Only screens added before the device existed get their content here; AddScreen
                // loads content for screens added later.
                screen.LoadContent();
            }

            // A 5 percent margin is applied on each side. For a 1280×720 viewport at the origin,
            // this gives X = 64, Y = 36, Width = 1152 and Height = 648, each floored to a whole
            // pixel.
            titleSafeArea.X = (int)Math.Floor(GraphicsDevice.Viewport.X + GraphicsDevice.Viewport.Width * 0.05f);
            titleSafeArea.Y = (int)Math.Floor(GraphicsDevice.Viewport.Y + GraphicsDevice.Viewport.Height * 0.05f);
            titleSafeArea.Width = (int)Math.Floor(GraphicsDevice.Viewport.Width * .9f);
            titleSafeArea.Height = (int)Math.Floor(GraphicsDevice.Viewport.Height * .9f);

            // Sound setup, the start of music and the loading of built-in levels all happen once,
            // after graphics content is ready.
            SoundPlayer.Initialize();
            SoundPlayer.PlaySound(SoundPlayer.WelmeLiaSound.Music);
            SampleGameSave ssg = new SampleGameSave();
            ssg.LoadBuiltInLevels();
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unloading the shared content manager first releases the fonts and textures above;
            // the screens then release their own content.
            m_Content.Unload();
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // The stack is copied so that screens can add or remove screens during their Update
            // without disturbing this walk.
            screensToUpdate.Clear();
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // Let each screen update.
            bool otherScreenHasFocus = !Game.IsActive;
            // Becomes true once an active full-screen screen has been seen. Every screen below it
            // is then told that it is covered.
            bool coveredByOtherScreen = false;

            GameScreen screenfromlist;
            // Screens are taken from the end, so the walk runs top to bottom. Each screen is
            // updated even when covered or unfocused, which lets it run its transitions.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the list.
                screenfromlist = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);
                
                // Update the screen.
                screenfromlist.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens that are transitioning on or fully active can take focus or cover
                // those below them; screens that are hidden or transitioning off pass both
                // through.
                if ((screenfromlist.ScreenState == ScreenState.TransitionOn) ||
                    (screenfromlist.ScreenState == ScreenState.Active))
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // Input goes to the first such screen from the top, and only when the game
                        // window itself is active, because focus starts as true when the game is
                        // inactive.
                        screenfromlist.HandleInput(input);

                        // Setting focus here stops every lower screen from also handling the same
                        // input this frame.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screenfromlist.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            // Collects the type name of each screen in stack order, from the bottom up.
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

        }


        /// <summary>
        /// Checks whether a screen is on top of the others.
        /// </summary>
        public bool IsScreenOnTop(GameScreen screen)
        {
            // Compares references with the last element, so at least one screen must be on the
            // stack; an empty list makes the index -1 and the list throws.
            if( screens[screens.Count - 1] == screen)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            screensToDraw.Clear();

            foreach (GameScreen screen in screens)
                screensToDraw.Add(screen);

            // Screens are drawn from the bottom of the stack up, so later screens, such as popups,
            // paint over earlier ones.
            foreach (GameScreen screen in screensToDraw)
            {
                // Hidden screens are skipped; screens that are transitioning still draw, so they
                // can fade in or out.
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }


        /// <summary>
        /// Draws a filled rectangle in the given colour.
        /// </summary>
        public void DrawRectangle(Rectangle rectangle, Color color)
        {
            // Opens and closes its own batch, so it must be called outside any Begin/End pair on
            // the shared batch.
            SpriteBatch.Begin();
            SpriteBatch.Draw(blankTexture, rectangle, color);
            SpriteBatch.End();
        }


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public GameScreen AddScreen(GameScreen screen)
        {
            // The back-reference is set before LoadContent so that the screen can reach the shared
            // fonts, textures and batch while loading.
            screen.ScreenManager = this;

            // If we have a graphics device, tell the screen to load content.
            if ((graphicsDeviceService != null) &&
                (graphicsDeviceService.GraphicsDevice != null))
            {
                // Content is loaded right away only when a device exists; otherwise the loop in
                // this component's LoadContent loads it later.
                screen.LoadContent();
            }

            // Appending places the new screen on top of the stack, where it will receive input on
            // the next Update if it is active.
            screens.Add(screen);
            return screen;
        }


        /// <summary>
        /// Removes a screen from the screen manager.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if ((graphicsDeviceService != null) &&
                (graphicsDeviceService.GraphicsDevice != null))
            {
                // Content is unloaded before removal. This also happens when the screen is not in
                // the stack, because the list removals below do nothing in that case.
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Removing from the per-frame list too means a screen removed during another screen's
            // Update is not updated later in the same frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Returns a copy of the screen list.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Returns an array copy, so callers can iterate it while adding or removing screens.
            return screens.ToArray();
        }


        /// <summary>
        /// Removes every screen above the given level in the stack.
        /// </summary>
        public void RemoveAllScreensUpToLevel(int level)
        {
            // Removes from the top down, keeping indices 0 through level. With five screens and
            // level 1, indices 4, 3 and 2 are removed; level -1 clears the stack, and level
            // Count-1 or above removes nothing.
            for (int i = screens.Count - 1; i > level; i--)
            {
                RemoveScreen(screens[i]);
            }
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // Uses its own Begin/End, so it must not be called inside an open batch.
            spriteBatch.Begin();

            Color color = new Color(0, 0, 0, 255);
            // The colour is scaled as a premultiplied value. With alpha 128, black at full opacity
            // becomes about 50 percent opaque black, and alpha 0 draws nothing visible.
            color *= ((float)alpha) / (float)(255);

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             color);

            spriteBatch.End();
        }

        public float DrawMenuBackground(float w, float h)
        {
            // A default alpha of 245 gives a nearly opaque background, with a factor of about
            // 0.96.
            return DrawMenuBackground(w, h, 245);
        }

         public float DrawMenuBackground(float w, float h, byte TransitionAlpha)
        {
            return DrawMenuBackground(w, h, TransitionAlpha, 0, 0);
        }


        /// <summary>
        /// This helper draws the translucent menu background used behind most menu
        /// screens.
        /// </summary>
        public float DrawMenuBackground(float w, float h, byte TransitionAlpha, float offsetx, float offsety)
        {
            Texture2D texture = gradientTexture;
            Vector2 scale;
            Vector2 origin = new Vector2(0f, 0f);
            // The width and height factors are turned into a stretch of the gradient texture. For
            // example, w = 1 stretches it horizontally by 241/8, about 30.1, and h = 1 stretches
            // it vertically by 22.5.
            scale = new Vector2(w * 241f / 8f, h * 180f / 8f);
            
            // Centres the stretched texture horizontally in the viewport and vertically around a
            // fixed y of 360, then applies the optional offsets.
            Vector2 pos = new Vector2(GraphicsDevice.Viewport.Width / 2 - texture.Width * scale.X / 2+offsetx, 360 - texture.Height * scale.Y / 2+offsety);

            Color amybe = MenuBGColour;
            amybe = new Color(255, 255, 255, 255);
            // The white tint is scaled by TransitionAlpha/255, so the background fades with the
            // screen's transition.
            amybe *= ((float)TransitionAlpha) / (float)(255);

            SpriteBatch.Draw(texture, pos.ToInt(), null, amybe, 0f, origin, scale,
                SpriteEffects.None, 0);
                // Returns the top edge of the drawn background, so callers can lay out content
                // starting from it.
                return pos.Y;
        }

        public void DrawTextWithSymbols(Vector2 position, string text, SpriteFont font, Color color, Color shadowcolor)
        {
            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append(text);
            DrawTextWithSymbols(position, global.m_StringBuilder, font, color, shadowcolor);
        }
        public void DrawTextWithSymbols(Vector2 position, StringBuilder sbtext, SpriteFont font, Color color, Color shadowcolor)
        {
            DrawTextWithSymbols(position, sbtext, font, color, shadowcolor, true);
        }

        /// <summary>
        /// Draws text in which tokens between '!' characters are plain text, a '$' glyph name or a
        /// newline. For example, "!\n!$A! Ok" splits into "", "\n", "$A" and " Ok".
        /// </summary>
        public void DrawTextWithSymbols(Vector2 position, StringBuilder sbtext, SpriteFont font, Color color, Color shadowcolor, bool DoSBBeginEnd)
        {
            // The height of 'W' serves both as the line height for newlines and as the target
            // height for each glyph.
            Vector2 textdims = font.MeasureString("W");
            Vector2 actualposition = position;
            Vector2 firstpos = position;
            // Pass false only when a batch is already open; true wraps the drawing in an
            // AlphaBlend, BackToFront batch.
            if (DoSBBeginEnd) { MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend); }
            
            // The pieces are split out before the loop, so the DrawString calls below, which reuse
            // the shared builder, do not alter the pieces being drawn.
            string[] textarray = ((Object)sbtext).ToString().Split('!');

            foreach (string s in textarray)
            {
                // Each named token selects a character in either the controller font or the
                // buttons font. An unrecognised '$' token keeps an empty character in the
                // controller font.
                if (s.StartsWith("$"))
                {
                    string symbollet = "";
                    SpriteFont usefont = FontController;
                    float yadjust = 0;
                    if (s == "$LSTICK")
                    {
                        symbollet = " ";
                    }
                    else if (s == "$DPAD")
                    {
                        symbollet = "!";
                    }
                    else if (s == "$RSTICK")
                    {
                        symbollet = "\"";
                    }
                    else if (s == "$BACK")
                    {
                        usefont = FontButtons;
                        symbollet = " ";
                    }
                    else if (s == "$GUIDE")
                    {
                        symbollet = "$";
                    }
                    else if (s == "$START")
                    {
                        usefont = FontButtons;
                        symbollet = "!";
                    }
                    else if (s == "$X")
                    {
                        usefont = FontButtons;
                        symbollet = "\"";
                    }
                    else if (s == "$A")
                    {
                        usefont = FontButtons;
                        symbollet = "#";
                    }
                    else if (s == "$Y")
                    {
                        usefont = FontButtons;
                        symbollet = "$";
                    }
                    else if (s == "$B")
                    {
                        usefont = FontButtons;
                        symbollet = "%";
                    }
                    else if (s == "$LB")
                    {
                        yadjust = 140;
                        symbollet = "*";
                    }
                    else if (s == "$LT")
                    {
                        yadjust = 140;
                        symbollet = "+";
                    }
                    else if (s == "$RT")
                    {
                        yadjust = 140;
                        symbollet = ",";
                    }
                    else if (s == "$RB")
                    {
                        yadjust = 140;
                        symbollet = "-";
                    }
                    // For the shoulder and trigger tokens, the glyph height is forced to 140
                    // instead of being measured, so those glyphs get a scale of line height
                    // divided by 140.
                    Vector2 symboldims = usefont.MeasureString(symbollet);
                    if (yadjust != 0) symboldims.Y = yadjust;
                    // Scales each glyph so that its height matches one text line. If the measured
                    // height is zero, for example for an empty glyph, the scale becomes 0 rather
                    // than dividing by zero.
                    float scale = symboldims.Y == 0 ? 0 : textdims.Y / symboldims.Y;
                    symboldims *= scale;
                    Vector2 origin = new Vector2(0, 0);
                    SpriteBatch.DrawString(usefont, symbollet, actualposition, Color.White, 0, origin, scale, SpriteEffects.None, 0);
                    // Moves the cursor right by the glyph's scaled width, so the following text
                    // starts right after the symbol.
                    actualposition.X += symboldims.X;
                }
                else if (s.StartsWith("\n"))
                {
                    // Any characters after the leading newline in the same piece are not drawn,
                    // which is why a newline is written as its own "!\n!" token.
                    actualposition.X = firstpos.X;
                    actualposition.Y += textdims.Y;
                }
                else
                {
                    // An empty piece, such as the one before a leading '!', draws nothing and
                    // advances the cursor by zero width.
                    DrawString(font, s, actualposition, color, shadowcolor);
                    Vector2 worddims = font.MeasureString(s);
                    actualposition.X += worddims.X;
                }
            }

            if (DoSBBeginEnd) { SpriteBatch.End(); }
        }
        /// <summary>
        /// The controller argument is both the index used to look up the signed-in gamer and the
        /// PlayerIndex the marketplace is shown for.
        /// </summary>
        public void AttemptToBuyGame(int controller)
        {
            SignedInGamer triggeringgamer = global.FindSignedInGamerOnController(controller);
            // The marketplace opens only for a signed-in gamer whose privileges allow purchases;
            // every other case shows the message box instead.
            if ((triggeringgamer != null) && (triggeringgamer.Privileges.AllowPurchaseContent))
            {
                try
                {
                    Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace((PlayerIndex)controller);
                }
                catch { };
            }
            else
            {
                MessageBoxScreen mbs = new MessageBoxScreen("You must be signed into!\n!Xbox Live to purchase content.");
                // The usage text uses the same '!' and '$' token form that DrawTextWithSymbols
                // reads, with $A naming the A-button glyph.
                mbs.m_UsageText = "!\n!$A! Ok";
                AddScreen(mbs);
            }
        }

        private int GetScreenX(int map, float x, float y)
        {
            return global.BOARD_OFFSET_X + global.PLAYAREA_X + (int)(global.TILE_WIDTH * global.DSSCALE * x);
        }
        private int GetScreenY(int map, float x, float y)
        {
            return (int)(global.BOARD_OFFSET_Y * global.DSSCALE) + global.PLAYAREA_Y + (int)(global.LEVEL2_Z * global.DSSCALE * (global.m_ActiveGameInfo.NUM_MAPS - map - 1)) + (int)(global.TILE_HEIGHT * global.DSSCALE * y) - 32;
        }
        /// <summary>
        /// Method to draw a sprite at an x and y on the screen with the correct sprite, offsets and all
        /// </summary>
        /// <param name="x">x coordinate to draw </param>
        /// <param name="y">y coordinate to draw </param>
        /// <param name="tiletype">Editor object that describes what sprite to draw </param>
        public void DrawSpriteAtXY(int x, int y, EditorObject tiletype)
        {
            // The default depth is y/720, so sprites lower on screen sort differently from higher
            // ones; for example, y = 360 gives 0.5. An override value of -1 means no override.
            DrawSpriteAtXY(x, y, tiletype, -1, -1, null, ((float)y) / 720f);
        }
        /// <summary>
        /// Method to draw a sprite at an x and y on the screen with the correct sprite, offsets and all
        /// </summary>
        /// <param name="x">x coordinate to draw </param>
        /// <param name="y">y coordinate to draw </param>
        /// <param name="tiletype">Editor object that describes what sprite to draw </param>
        /// <param name="animoverride">animation or Y spritesheet to force </param>
        /// <param name="frameoverride">frame or X spritesheet to force </param>
        public void DrawSpriteAtXY(int x, int y, EditorObject tiletype, int animoverride, int frameoverride)
        {
            DrawSpriteAtXY(x, y, tiletype, animoverride, frameoverride, null, ((float)y) / 720f);
        }
        /// <summary>
        /// Method to draw a sprite at an x and y on the screen with the correct sprite, offsets and all
        /// </summary>
        /// <param name="x">x coordinate to draw </param>
        /// <param name="y">y coordinate to draw </param>
        /// <param name="tiletype">Editor object that describes what sprite to draw </param>
        /// <param name="animoverride">animation or Y spritesheet to force </param>
        /// <param name="frameoverride">frame or X spritesheet to force </param>
        /// <param name="texoverride">texture to draw instead of the standard texture</param>
        public void DrawSpriteAtXY(int x, int y, EditorObject tiletype, int animoverride, int frameoverride, Texture2D texoverride)
        {
            DrawSpriteAtXY(x, y, tiletype, animoverride, frameoverride, texoverride, ((float)y) / 720f);
        }
        /// <summary>
        /// Method to draw a sprite at an x and y on the screen with the correct sprite, offsets and all
        /// </summary>
        /// <param name="x">x coordinate to draw </param>
        /// <param name="y">y coordinate to draw </param>
        /// <param name="tiletype">Editor object that describes what sprite to draw </param>
        /// <param name="animoverride">animation or Y spritesheet to force </param>
        /// <param name="frameoverride">frame or X spritesheet to force </param>
        /// <param name="texoverride">texture to draw instead of the standard texture</param>
        /// <param name="sortorder">depth to hardware sort to</param>
        public void DrawSpriteAtXY(int x, int y, EditorObject tiletype, int animoverride, int frameoverride, Texture2D texoverride , float sortorder)
        {
            Vector2 origin = new Vector2(0, 0);
            // The destination starts as one tile scaled by DSSCALE at (x, y); some branches below
            // resize or move it.
            Rectangle hudposition = new Rectangle(x, y, (int)(global.TILE_WIDTH * global.DSSCALE), (int)(global.TILE_HEIGHT * global.DSSCALE));
            Rectangle sourcerect;
            SpriteEffects spritefx = SpriteEffects.None;
            TilesInfo ti;
            // These defaults are used as they stand only by tile types that reach the final branch
            // without setting ti, such as NONE.
            ti = CFlamesTI.TI;
            Texture2D texture = CPowerUpBeansTI.TI.Texture;
            bool usedefaultoffset = true;
            int frameoffset = 0;
            if (tiletype == EditorObject.Hole)
            {
                // Holes are drawn two pixels lower than the tile origin.
                hudposition.Y+= 2;
                texture = Program.game.m_Texture_Hole;
                sourcerect = new Rectangle(0, 0, 32, 32);
            }
            else if (tiletype == EditorObject.SpawnPoint)
            {
                // A spawn point draws two layers at the same depth: a flag from the number-flags
                // sheet first, then a 64×64 player frame shifted 6 pixels left and 6 down.
                texture = Program.game.m_NumberFlagsTexture;
                sourcerect = new Rectangle(0, (frameoffset + 1) * (8 * 2), 16, 16);
                SpriteBatch.Draw(texture, hudposition, sourcerect, Color.White, 0, origin, spritefx, sortorder);
                texture = Program.game.m_PlayerTextures[0];
                sourcerect = new Rectangle(0, 196, 64, 64);
                hudposition.X -= 6;
                hudposition.Y += 6;
            }
            else if (tiletype == EditorObject.Elevator)
            {
                // The elevator body is drawn here first; the flag set up next is drawn by the
                // shared draw call at the end.
                texture = CElevatorTI.TI.Texture;
                hudposition.Y += 2;
                sourcerect = new Rectangle(0, 0 * 32, 32, 32);
                SpriteBatch.Draw(texture, hudposition, sourcerect, Color.White, 0, origin, spritefx, sortorder);
                if (frameoffset < 8)
                {
                    texture = Program.game.m_NumberFlagsTexture;
                    sourcerect = new Rectangle(0, (frameoffset + 1) * (8 * 2), 16, 16);
                }
                else
                {
                    usedefaultoffset = false;
                    global.m_StringBuilder.Length = 0;
                    int tempoffset = frameoffset + 1;
                    global.m_StringBuilder.Append((char)((tempoffset / 10) + 48));
                    global.m_StringBuilder.Append((char)((tempoffset % 10) + 48));
                    Vector2 textdata = this.MenuFont.MeasureString(global.m_StringBuilder);
                    this.SpriteBatch.DrawString(ToolTipFont, global.m_StringBuilder, new Vector2((float)(hudposition.Left + 32) - textdata.X + 6f, (float)(hudposition.Top + 32) - textdata.Y + 4f), Color.Black, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0);
                }
            }
            else if (tiletype == EditorObject.Fluid)
            {
                texture = Program.game.m_FluidTexture;
                sourcerect = new Rectangle(0, 0 * 32, 32, 32);
            }
            else if (((int)tiletype >= (int)EditorObject.Gas_CenterUp) && ((int)tiletype <= (int)EditorObject.Gas_EdgeUnknown))
            {
                // Each gas type takes the row of its offset from Gas_CenterUp, and the frame
                // override selects the column. For example, offset 2 with frame 3 reads the 32×32
                // cell at (96, 64); with no override, column 0 is used.
                int disoffset = ((int)tiletype - (int)EditorObject.Gas_CenterUp);
                int animframe = frameoverride;
                if (frameoverride == -1)
                {
                    animframe = 0;
                }
                sourcerect = new Rectangle(animframe * 32, disoffset * 32, 32, 32);
                texture = Program.game.m_MinefieldIconsTexture;
            }
            else if (tiletype == EditorObject.MineMarker)
            {
                sourcerect = new Rectangle(0 *32,10*32, 32, 32);
                texture = Program.game.m_MinefieldIconsTexture;
            }
            else if (tiletype == EditorObject.FinishLine)
            {
                texture = Program.game.BGMinefield_FinishLine;
                sourcerect = new Rectangle(0, 0, 31, 4*32);
                // The finish line reads a 31×128 strip and draws it into a box of 16 by 64 scaled
                // by DSSCALE, instead of one tile.
                hudposition = new Rectangle(x, y, (int)(16 * global.DSSCALE), (int)(64 * global.DSSCALE));
            }
            else
            {
                int xcell = 0;
                int ycell = 0;
                if (tiletype == EditorObject.SolidBlock)
                {
                    ti = CBlockTI.TI;
                }
                else if (tiletype == EditorObject.DestroyedBlock)
                {
                    ti = CBlockTI.TI;
                    xcell = 16;
                }
                else if (tiletype == EditorObject.Crate)
                {
                    ti = CBreakableBlockTI.TI;
                }
                else if (tiletype == EditorObject.Gas)
                {
                    ti = CGasCloudTI.TI;
                    xcell = 1;
                }
                else if (tiletype == EditorObject.Powerup_Gas)
                {
                    ti = CPowerUpGasTI.TI;
                }
                else if (tiletype == EditorObject.Powerup_Bomb)
                {
                    ti = CPowerUpBombTI.TI;
                }
                else if (tiletype == EditorObject.Powerup_Beans)
                {
                    ti = CPowerUpBeansTI.TI;
                }
                else if (tiletype == EditorObject.Bomb)
                {
                    ti = CBombTI.TI;
                }
                else if (tiletype == EditorObject.FlameRight)
                {
                    ti = CFlamesTI.TI;
                    ycell = 1;
                    xcell = 1;
                }
                else if (tiletype == EditorObject.RunningGuyRight)
                {
                    ti = CPlayerTI.TI;
                    ycell = 7;
                }
                // Only this branch honours the animation, frame and texture overrides; the special
                // tile types above ignore them.
                texture = ti.Texture;
                if (animoverride != -1)
                {
                    ycell = animoverride;
                }
                if (frameoverride != -1)
                {
                    xcell = frameoverride;
                }
                if (texoverride != null)
                {
                    texture = texoverride;
                }
                // The source cell is the cell index times the original cell size times DSSCALE.
                // For example, OrigWidth 16, DSSCALE 2 and xcell 1 give x = 32 and width = 32.
                sourcerect = new Rectangle((int)(ti.OrigWidth[0] * xcell * global.DSSCALE), (int)(ti.OrigHeight[0] * ycell * global.DSSCALE), (int)(ti.OrigWidth[0] * global.DSSCALE), (int)(ti.OrigHeight[0] * global.DSSCALE));
                // The destination is twice the original cell size, independent of DSSCALE.
                hudposition = new Rectangle(hudposition.X, hudposition.Y, ti.OrigWidth[0] * 2, ti.OrigHeight[0] * 2);
            }

            // NONE still runs through the selection above but draws nothing; the elevator's
            // numeric-label path clears usedefaultoffset, which skips this final draw.
            if (tiletype != EditorObject.NONE)
            {
                if (usedefaultoffset)
                {
                    // draw the sprite
                    SpriteBatch.Draw(texture, hudposition, sourcerect, Color.White, 0, origin, spritefx, sortorder);
                }
            }
        }

    }
        #endregion
}
