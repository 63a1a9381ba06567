/*
 * Provides an on-screen tile editor for user-built levels, where each local controller moves its
 * own cursor, picks an object type and paints it onto one shared m_Level grid of maps × width ×
 * height. LoadContent starts either a blank layout or stored user level 0, and the first Update
 * pushes the Screen_LevelEditor_Options screen. HandleInput stays idle until that has happened and
 * whenever another screen is on top. Otherwise it turns cursor moves and button edges into tile
 * writes, checked by IsObjectPlacementAllowed, and spawn points and elevators get numbers from the
 * FindNextFree scans. Draw renders the backgrounds, every non-clear tile through
 * DrawSpriteAtLocation, the fading cursors and the help and per-controller panels, while the
 * public InitMap, import and export methods reset m_Level or copy it to and from
 * global.m_UserLevels.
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
using System.Xml.Serialization;

namespace CymeVan
{
    /// <summary>
    /// Per-controller state lives in parallel arrays indexed by controller number (cursor, selected
    /// object, idle time, pending elevator number), while m_Level holds the single grid that every
    /// controller edits.
    /// </summary>
    class Screen_LevelEditor : GameScreen
    {
        ContentManager m_Content;

        /// <summary>
        /// Selects the layout: 0 gives two stacked floors of 15×9, any other value one floor of
        /// 23×17 (see InitMap); Draw also picks its background art and overlays from it.
        /// </summary>
        int m_BGNumber;
        BoardTile[] m_Cursor;
        /// <summary>
        /// Seconds since each controller last moved or pressed a button; Draw uses it to fade that
        /// controller's cursor out between 3 s and 4 s of idleness.
        /// </summary>
        float[] m_TimeSinceLastUse;
        /// <summary>
        /// Number of the elevator pair whose first tile a controller placed when pressing A, or -1
        /// when none is pending; releasing A stamps the second tile with the same number.
        /// </summary>
        int[] m_ElevatorNumberBeingPlaced;
        /// <summary>
        /// Object type each controller paints with A; LB and RB cycle it and InitMap resets it to
        /// DestroyedBlock.
        /// </summary>
        EditorObject[] m_CurrentObject;
        /// <summary>
        /// Slot in global.m_UserLevels that this level belongs to; it is handed to the options
        /// screen each time that screen is opened.
        /// </summary>
        public int m_UserLevelIndex;
        public UserBuiltLevel m_Level;

        public int GetBGNumber() { return m_BGNumber; }

        /// <summary>
        /// Set until the first Update opens the options screen; HandleInput ignores all input while
        /// it is true.
        /// </summary>
        bool m_ForceShowOptions = true;
        /// <summary>
        /// Scratch flags reused by FindNextFreeSpawnNumber and FindNextFreeElevatorNumber so each
        /// scan needs no new allocation; elevator numbers only run to half of MAX_ELEVATORS because
        /// each number names a pair of tiles.
        /// </summary>
        bool[] m_SpawnNumbersFound = new bool[global.MAX_PLAYERS];
        bool[] m_ElevatorNumbersUsed = new bool[global.MAX_ELEVATORS / 2];

        /// <summary>
        /// 1×1 white texture created in LoadContent and stretched over each cursor rectangle;
        /// UnloadContent disposes it.
        /// </summary>
        Texture2D m_WhitePixelTexture;


        public Screen_LevelEditor()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            // These arrays are sized for local controllers only; InitMap fills in their starting
            // values.
            m_CurrentObject = new EditorObject[global.MAX_LOCAL_PLAYERS];
            m_Cursor = new BoardTile[global.MAX_LOCAL_PLAYERS];
            m_TimeSinceLastUse = new float[global.MAX_LOCAL_PLAYERS];
            m_ElevatorNumberBeingPlaced = new int[global.MAX_LOCAL_PLAYERS];

            // Restores the scale kept in SAVEDSCALE before the layout maths in LoadContent and
            // Draw reads global.SCALE.
            global.SCALE = global.SAVEDSCALE;
        }

        public override void LoadContent()
        {
            // Created only once, so loading this screen again reuses its content manager.
            if (m_Content == null) m_Content = new ContentManager(ScreenManager.Game.Services);

            // Centres a 256-pixel-wide board, scaled by SCALE, in the back buffer; a 1280-wide
            // buffer at SCALE 2 gives 640 - 256 = 384. Draw recomputes PLAYAREA_X and PLAYAREA_Y
            // every frame with its own formula.
            global.PLAYAREA_X = (Program.game.m_Graphics.PreferredBackBufferWidth / 2) - (int)((256.0f * global.SCALE) / 2.0f);
            global.PLAYAREA_Y = 0;

            // Offset of a 960-wide area centred in the back buffer, e.g. (1280 - 960) / 2 = 160.
            global.SCREEN_OFFSET_X = (Program.game.m_Graphics.PreferredBackBufferWidth - 960) / 2;
            global.SCREEN_OFFSET_Y = 0;


            if (global.m_NumUserLevels == 0)
            {
                // In level is non existent, start a new one
                InitMap(0, "New", global.m_NumUserLevels);
                // Since the count is 0 here, the new level takes slot 0, the same value InitMap
                // has just stored.
                m_UserLevelIndex = global.m_NumUserLevels;
            }
            else
            {
                // Otherwise start up level 0
                InitMap(global.m_UserLevels[0].m_BG, "", 0);
                // InitMap runs first to reset cursors, selections and the board layout for the
                // stored level's background; the import then replaces m_Level with the stored
                // level and its tile arrays.
                ImportUserLevelIntoLevelEditorLevel(0);
                m_UserLevelIndex = 0;
            }

            // Cleared again in UnloadContent.
            global.m_InLevelEditor = true;

            // Builds the single white pixel that Draw tints and stretches for cursor rectangles.
            m_WhitePixelTexture = new Texture2D(Program.game.m_Graphics.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            Color[] data = new Color[1];
            data[0] = Color.White;
            m_WhitePixelTexture.SetData(data);
        }

        /// <summary>
        /// Resets every controller's cursor to map 0, tile (0,0), drops any pending elevator,
        /// zeroes idle time and selects DestroyedBlock. It then sets up the blank layout for the
        /// background and allocates a grid in which every cell is Clear. Background 0 gives 2 maps
        /// of 15×9; any other value gives 1 map of 23×17.
        /// </summary>
        public void InitMap(int bgnumber, string name, int userlevelindex)
        {
            m_BGNumber = bgnumber;
            m_Level.m_Name = name;
            m_UserLevelIndex = userlevelindex;

            for (int c = 0; c < global.MAX_LOCAL_PLAYERS; c++)
            {
                // The cursors for each map
                m_Cursor[c].tx = 0;
                m_Cursor[c].ty = 0;
                m_Cursor[c].map = 0;

                m_ElevatorNumberBeingPlaced[c] = -1;
                m_TimeSinceLastUse[c] = 0;

                m_CurrentObject[c] = EditorObject.DestroyedBlock;
            }

            // The LevelLayouts call comes before the arrays below are sized, and those arrays take
            // their dimensions from global.m_ActiveGameInfo rather than from m_Level.
            if (m_BGNumber == 0)
            {
                LevelLayouts.Setup_2Floors_Blank();

                m_Level.m_Maps = 2;
                m_Level.m_Width = 15;
                m_Level.m_Height = 9;
            }
            else
            {
                LevelLayouts.Setup_Flat_Blank();

                m_Level.m_Maps = 1;
                m_Level.m_Width = 23;
                m_Level.m_Height = 17;

            }

            m_Level.m_BG = m_BGNumber;

            // Every cell starts as Clear with extra number 0, so the number scans find no spawn
            // points or elevators.
            m_Level.m_Tiles = new EditorObject[global.m_ActiveGameInfo.NUM_MAPS, global.m_ActiveGameInfo.MAP_WIDTH, global.m_ActiveGameInfo.MAP_HEIGHT];
            m_Level.m_ExtraNumber = new int[global.m_ActiveGameInfo.NUM_MAPS, global.m_ActiveGameInfo.MAP_WIDTH, global.m_ActiveGameInfo.MAP_HEIGHT];
            for (int m = 0; m < global.m_ActiveGameInfo.NUM_MAPS; m++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        m_Level.m_Tiles[m, x, y] = EditorObject.Clear;
                        m_Level.m_ExtraNumber[m, x, y] = 0;
                    }
                }
            }

        }

        /// <summary>
        /// Unloads content, frees the white pixel and clears the editor flag set in LoadContent.
        /// </summary>
        public override void UnloadContent()
        {
            m_Content.Unload();
            m_WhitePixelTexture.Dispose();
            global.m_InLevelEditor = false;
        }

        public override void ExitScreen()
        {
            base.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen, so the base class never treats this screen as
            // covered, even while the options screen sits on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            for (int c = 0; c < global.MAX_LOCAL_PLAYERS; c++)
            {
                // Adds only the millisecond part of the elapsed time, in seconds; a 16 ms frame
                // adds 0.016.
                m_TimeSinceLastUse[c] += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
            }

            // The options screen opens once, on the first update, and clearing the flag here is
            // what lets HandleInput start working.
            if (m_ForceShowOptions)
            {
                m_ForceShowOptions = false;
                // Opened with false here, whereas the pause button in HandleInput opens the same
                // screen with true.
                ScreenManager.AddScreen(new Screen_LevelEditor_Options(this, m_UserLevelIndex, false));
            }
        }

        public override void HandleInput(InputState input)
        {
            // Input is ignored until the options screen has been opened, and whenever any other
            // screen is on top.
            if (m_ForceShowOptions) return;
            if (!ScreenManager.IsScreenOnTop(this)) return;

            if (input == null) throw new ArgumentNullException("input");

            // Each controller is handled in turn against the same m_Level, so a controller later
            // in this loop overwrites a tile written earlier in the same frame.
            for (int cont = 0; cont < global.MAX_LOCAL_PLAYERS; cont++)
            {
                if (input.PauseGame[cont])
                {
                    ScreenManager.AddScreen(new Screen_LevelEditor_Options(this, m_UserLevelIndex, true));
                }
                // Each direction press moves the cursor one tile and resets the idle timer;
                // wrapping is applied below, after all moves.
                if (input.MenuUp(cont))
                {
                    m_Cursor[cont].ty--;
                    m_TimeSinceLastUse[cont] = 0;
                }
                if (input.MenuDown(cont))
                {
                    m_Cursor[cont].ty++;
                    m_TimeSinceLastUse[cont] = 0;
                }
                if (input.MenuLeft(cont))
                {
                    m_Cursor[cont].tx--;
                    m_TimeSinceLastUse[cont] = 0;
                }
                if (input.MenuRight(cont))
                {
                    m_Cursor[cont].tx++;
                    m_TimeSinceLastUse[cont] = 0;
                }

                // X steps to the next map, and the wrap below brings it back to 0 after the last
                // map.
                if (input.Menu_ButtonX[cont])
                {
                    m_Cursor[cont].map++;
                    m_TimeSinceLastUse[cont] = 0;
                }

                // Wraps the cursor to the opposite edge: with 15 columns, tx -1 becomes 14 and tx
                // 15 becomes 0; map and row wrap the same way.
                if (m_Cursor[cont].map >= global.m_ActiveGameInfo.NUM_MAPS) m_Cursor[cont].map = 0;
                if (m_Cursor[cont].map < 0) m_Cursor[cont].map = global.m_ActiveGameInfo.NUM_MAPS - 1;
                if (m_Cursor[cont].tx >= global.m_ActiveGameInfo.MAP_WIDTH) m_Cursor[cont].tx = 0;
                if (m_Cursor[cont].tx < 0) m_Cursor[cont].tx = global.m_ActiveGameInfo.MAP_WIDTH - 1;
                if (m_Cursor[cont].ty >= global.m_ActiveGameInfo.MAP_HEIGHT) m_Cursor[cont].ty = 0;
                if (m_Cursor[cont].ty < 0) m_Cursor[cont].ty = global.m_ActiveGameInfo.MAP_HEIGHT - 1;

                // A's held, just-pressed and just-released states come from the gamepad and, for
                // the controller marked as keyboard mimic, from the A key; either source can set a
                // flag, and nothing clears a flag again this frame. B is a plain held state from
                // the B key or gamepad B.
                bool abuttonheld = false;
                bool abuttonjustpressed = false;
                bool abuttonjustreleased = false;
                bool bbutton = false;

                if (cont == input.m_KeyboardMimic)
                {
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.A))
                    {
                        m_TimeSinceLastUse[cont] = 0;
                        abuttonheld = true;
                        if (input.LastKeyboardState.IsKeyUp(Keys.A))
                        {
                            abuttonjustpressed = true;
                        }
                    }
                    else
                    {
                        if (input.LastKeyboardState.IsKeyDown(Keys.A))
                        {
                            abuttonjustreleased = true;
                        }
                    }
                }
                if (input.CurrentGamePadState[cont].Buttons.A == ButtonState.Pressed)
                {
                    m_TimeSinceLastUse[cont] = 0;
                    abuttonheld = true;
                    if (input.LastGamePadState[cont].Buttons.A == ButtonState.Released)
                    {
                        abuttonjustpressed = true;
                    }
                }
                else
                {
                    if (input.LastGamePadState[cont].Buttons.A == ButtonState.Pressed)
                    {
                        abuttonjustreleased = true;
                    }
                }
                if (cont == input.m_KeyboardMimic && input.CurrentKeyboardState.IsKeyDown(Keys.B))
                {
                    m_TimeSinceLastUse[cont] = 0;
                    bbutton = true;
                }
                if (input.CurrentGamePadState[cont].Buttons.B == ButtonState.Pressed)
                {
                    m_TimeSinceLastUse[cont] = 0;
                    bbutton = true;
                }

                // The rules are checked against the tile under the cursor after this frame's
                // moves.
                bool placementallowed = IsObjectPlacementAllowed(cont);
                if (placementallowed)
                {
                    // Elevators go in pairs. Pressing A takes the lowest free elevator number and
                    // stamps it on the current tile; the cursor can then move while A is held, and
                    // releasing A stamps the same number on the tile then under the cursor, so two
                    // tiles share one number. If no number is free the result is -1 and nothing is
                    // placed.
                    if (m_CurrentObject[cont] == EditorObject.Elevator)
                    {
                        if (abuttonjustpressed)
                        {
                            m_ElevatorNumberBeingPlaced[cont] = FindNextFreeElevatorNumber();
                            if (m_ElevatorNumberBeingPlaced[cont] != -1)
                            {
                                m_Level.m_ExtraNumber[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = m_ElevatorNumberBeingPlaced[cont];
                                m_Level.m_Tiles[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = m_CurrentObject[cont];
                            }
                        }
                        else if (abuttonjustreleased)
                        {
                            // Runs only if a first tile was placed; resetting to -1 ends the pair.
                            if (m_ElevatorNumberBeingPlaced[cont] != -1)
                            {
                                m_Level.m_ExtraNumber[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = m_ElevatorNumberBeingPlaced[cont];
                                m_Level.m_Tiles[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = m_CurrentObject[cont];
                                m_ElevatorNumberBeingPlaced[cont] = -1;
                            }
                        }
                    }
                    else if (abuttonheld && m_Level.m_Tiles[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] != m_CurrentObject[cont])
                    {
                        // Other objects paint continuously while A is held, writing only where the
                        // tile differs from the selection. A spawn point also gets the lowest
                        // unused spawn number; IsObjectPlacementAllowed has already refused spawn
                        // placement when no number is free, so freenumber is not -1 here.
                        if (m_CurrentObject[cont] == EditorObject.SpawnPoint)
                        {
                            int freenumber = FindNextFreeSpawnNumber();
                            if (freenumber != -1)
                            {
                                m_Level.m_ExtraNumber[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = freenumber;
                            }
                        }

                        m_Level.m_Tiles[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = m_CurrentObject[cont];
                    }
                }

                // B clears the tile even where placement is not allowed. Its extra number stays in
                // place, but the number scans only read it for tiles of the matching type.
                if (bbutton)
                {
                    m_Level.m_Tiles[m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty] = EditorObject.Clear;
                }

                // LB steps the selection back through the EditorObject values. On background 1
                // Elevator and Hole are stepped over, and reaching Clear or below wraps to
                // Powerup_Beans, so Clear is never selected this way.
                if (input.Menu_ButtonLB[cont])
                {
                    m_TimeSinceLastUse[cont] = 0;

                    m_CurrentObject[cont]--;

                    // Skip the obsolete ones
                    if (m_Level.m_BG == 1)
                    {
                        if (m_CurrentObject[cont] == EditorObject.Elevator) m_CurrentObject[cont]--;                        
                        if (m_CurrentObject[cont] == EditorObject.Hole) m_CurrentObject[cont]--;
                    }

                    if (m_CurrentObject[cont] <= EditorObject.Clear)
                    {
                        m_CurrentObject[cont] = EditorObject.Powerup_Beans;
                    }
                }

                // RB steps forward with the same skipping; going past Powerup_Beans wraps to
                // SolidBlock.
                if (input.Menu_ButtonRB[cont])
                {
                    m_TimeSinceLastUse[cont] = 0;

                    m_CurrentObject[cont]++;

                    // Skip the obsolete ones
                    if (m_Level.m_BG == 1)
                    {
                        if (m_CurrentObject[cont] == EditorObject.Elevator) m_CurrentObject[cont]++;
                        if (m_CurrentObject[cont] == EditorObject.Hole) m_CurrentObject[cont]++;
                    }

                    if (m_CurrentObject[cont] >= EditorObject.Powerup_Beans + 1)
                    {
                        m_CurrentObject[cont] = EditorObject.SolidBlock;
                    }
                }
            }
        }

        /// <summary>
        /// True when any map has an elevator at this tile position; the check spans all maps, so
        /// one elevator blocks that position on every floor.
        /// </summary>
        bool IsElevatorOnTile(int tx, int ty)
        {
            for (int m = 0; m < m_Level.m_Maps; m++)
            {
                if (m_Level.m_Tiles[m, tx, ty] == EditorObject.Elevator) return true;
            }
            return false;
        }

        /// <summary>
        /// Requires the tile to be Clear on every map; a crate on the lower floor forbids an
        /// elevator at the same x,y on the upper floor.
        /// </summary>
        bool CanElevatorBePlacedOnTile(int tx, int ty)
        {
            for (int m = 0; m < m_Level.m_Maps; m++)
            {
                if (m_Level.m_Tiles[m, tx, ty] != EditorObject.Clear) return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether the controller's selected object may go under its cursor. HandleInput
        /// uses it before writing, and Draw uses it to tint the cursor red. An elevator at this
        /// position blocks every type, then type-specific rules apply; any type without a rule here
        /// is allowed.
        /// </summary>
        bool IsObjectPlacementAllowed(int cont)
        {
            // Player can't place stuff where an elevator is on top of it
            if (IsElevatorOnTile(m_Cursor[cont].tx, m_Cursor[cont].ty))
            {
                return false;
            }
            // Can't place elevators if there's anything where it would be on any floor, vise versa
            if (m_CurrentObject[cont] == EditorObject.Elevator)
            {
                if (!CanElevatorBePlacedOnTile(m_Cursor[cont].tx, m_Cursor[cont].ty))
                {
                    return false;
                }
            }
            // Cannot place holes where they will be on top of a block or destroyed block
            else if (m_CurrentObject[cont] == EditorObject.Hole)
            {
                // Holes are never allowed on map 0, and on other maps not above a solid or
                // destroyed block on map 0.
                if (m_Cursor[cont].map == 0) return false;
                if (m_Level.m_Tiles[0, m_Cursor[cont].tx, m_Cursor[cont].ty] == EditorObject.DestroyedBlock ||
                    m_Level.m_Tiles[0, m_Cursor[cont].tx, m_Cursor[cont].ty] == EditorObject.SolidBlock)
                { return false; }
            }
            //Cannot place blocks where there is a hole
            else if (m_CurrentObject[cont] == EditorObject.DestroyedBlock ||
                m_CurrentObject[cont] == EditorObject.SolidBlock)
            {
                // Blocks are refused where map 1 has a hole at the same position; with a single
                // map there is no map 1 to check.
                if (m_Level.m_Maps > 1 && (m_Level.m_Tiles[1, m_Cursor[cont].tx, m_Cursor[cont].ty] == EditorObject.Hole))
                { return false; }
            }
            // Can't place a spawnpoint if there are already max players
            else if (m_CurrentObject[cont] == EditorObject.SpawnPoint)
            {
                // Spawn points are refused once every number below MAX_PLAYERS is taken.
                int freenumber = FindNextFreeSpawnNumber();
                if (freenumber == -1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws in fixed passes: background image, floor art, all board tiles, cursors, floor
        /// overlays, info boxes with help text, then the per-controller panels. Each pass opens and
        /// ends its own sprite batch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clear
            ScreenManager.GraphicsDevice.Clear(Color.Gray);
            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend, true);

            Viewport fullviewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullrect = new Rectangle(0, 0, fullviewport.Width, fullviewport.Height);
            // Stretches the game's background texture over the whole viewport before anything
            // else.
            ScreenManager.SpriteBatch.Draw(Program.game.m_BackgroundTexture, fullrect, Color.White);

            ScreenManager.SpriteBatch.End();

            float bgscale = global.SCALE;

            // SCALE combines the user scale with DSSCALE for board art, while bgscale applies the
            // user scale alone to background and panel art.
            float SCALE = global.SCALE * global.DSSCALE;

            // Calculate play area and screen offset
            int level_width = (global.m_ActiveGameInfo.MAP_WIDTH + 1) * 16;
            // Board width is (MAP_WIDTH + 1) × 16 pixels: with 15 columns that is 256, and at
            // SCALE 2 the board starts at x = (1280 - 512) / 2 = 384. Vertically a fixed 360-unit
            // height is centred in 720, e.g. (720 - 720) / 2 = 0 at SCALE 2.
            global.PLAYAREA_X = (int)((1280.0f - (level_width * SCALE)) / 2.0f);
            global.PLAYAREA_Y = ((int)(720.0f - (360.0f * SCALE))) / 2;

            int infoboxoffset = 0;
            // With a single map, the info boxes on each side move 15 pixels towards the board.
            if (global.m_ActiveGameInfo.NUM_MAPS == 1)
            {
                infoboxoffset = 0+15;
            }

            Vector2 origin = new Vector2(0, 0);
            Vector2 position = new Vector2(0, 0);

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Immediate, SpriteBlendMode.AlphaBlend, true);

            // Draw the floor

            if (m_BGNumber == 0)
            {
                // Background 0 draws the upper floor image at the top and the lower floor image
                // LEVEL2_Z units further down.
                position = new Vector2(0, 0);
                position *= SCALE;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                Rectangle src = new Rectangle(0, 0, 256, 192);
                ScreenManager.SpriteBatch.Draw(Program.game.BGTop, position.ToInt(), src, Color.White, 0, origin, SCALE, SpriteEffects.None, 1.0f);

                position = new Vector2(0, global.LEVEL2_Z);
                position *= SCALE;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                src = new Rectangle(0, 0, 256, 192);
                ScreenManager.SpriteBatch.Draw(Program.game.BGBottom, position.ToInt(), src, Color.White, 0, origin, SCALE, SpriteEffects.None, 0.9f);
            }
            else if (m_BGNumber == 1)
            {
                // Background 1 draws one 737×742 image, scaled by bgscale only and offset by (15,
                // -17) before scaling.
                position = new Vector2(15, -17);
                position *= bgscale;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                Rectangle src = new Rectangle(0, 0, 737, 742);
                ScreenManager.SpriteBatch.Draw(Program.game.BGMinefield_23_17, position.ToInt(), src, Color.White, 0, origin, bgscale, SpriteEffects.None, 1.0f);
            }

            ScreenManager.SpriteBatch.End();

            // All board tiles go into one batch; DrawSpriteAtLocation reads each cell from m_Level
            // and skips Clear cells.
            ScreenManager.SpriteBatch.Begin();
            // All normal sprite-based objects
            for (int m = 0; m < global.m_ActiveGameInfo.NUM_MAPS; m++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        DrawSpriteAtLocation(m, x, y, EditorObject.Clear);
                    }
                }
            }
            ScreenManager.SpriteBatch.End();

            // Draw cursors in each happy little screen
            int cont = 0;
            // A cursor is drawn only for controllers whose gamepad is connected.
            for (; cont < global.MAX_LOCAL_PLAYERS; cont++)
            {
                GamePadState gamepadstate = GamePad.GetState((PlayerIndex)cont);
                if (gamepadstate.IsConnected)
                {
                    // GetScreenX and GetScreenY give unscaled board coordinates; the rectangle is
                    // then scaled by global.SCALE and offset by the play area, the same transform
                    // DrawSpriteAtLocation applies to tiles.
                    Rectangle r = new Rectangle(GetScreenX(m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty), GetScreenY(m_Cursor[cont].map, m_Cursor[cont].tx, m_Cursor[cont].ty), (int)(global.TILE_WIDTH * global.DSSCALE), (int)(global.TILE_HEIGHT * global.DSSCALE));
                    r.X = (int)(r.X * global.SCALE);
                    r.Y = (int)(r.Y * global.SCALE);
                    r.Width = (int)(r.Width * global.SCALE);
                    r.Height = (int)(r.Height * global.SCALE);
                    r.X += global.PLAYAREA_X;
                    r.Y += global.PLAYAREA_Y;

                    // Opacity from idle time t is 256 × (2 - t/2), clamped to 0..128: it stays at
                    // 128 up to 3 s (256 × 0.5), is 64 at 3.5 s and 0 from 4 s.
                    int alpha = (int)(256 * (2 - (m_TimeSinceLastUse[cont] / 2)));
                    if (alpha > 128) alpha = 128;
                    if (alpha < 0) alpha = 0;

                    // Green when the selected object may be placed here, red when
                    // IsObjectPlacementAllowed refuses it; multiplying by alpha/255 gives at most
                    // about half strength.
                    Color cursorcolor = new Color(128, 255, 128, 255);
                    if (!IsObjectPlacementAllowed(cont))
                    {
                        cursorcolor = new Color(255, 128, 128, 255);
                    }
                    cursorcolor *= alpha / 255.0f;

                    ScreenManager.SpriteBatch.Begin();
                    ScreenManager.SpriteBatch.Draw(m_WhitePixelTexture, r, cursorcolor);
                    ScreenManager.SpriteBatch.End();

                }
            }

            // Overlay
            if (m_BGNumber == 0)
            {
                // Background 0 adds its floor overlays additively, on top of tiles and cursors.
                ScreenManager.MySpriteBatchBegin(SpriteSortMode.Immediate, SpriteBlendMode.Additive, true);
                position = new Vector2(0, 0);
                position *= SCALE;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                Rectangle src = new Rectangle(0, 0, 256, 192);
                ScreenManager.SpriteBatch.Draw(Program.game.OverlayTop, position.ToInt(), src, Color.White, 0, origin, SCALE, SpriteEffects.None, 1.0f);

                position = new Vector2(0, global.LEVEL2_Z);
                position *= SCALE;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                src = new Rectangle(0, 0, 256, 192);
                ScreenManager.SpriteBatch.Draw(Program.game.OverlayBottom, position.ToInt(), src, Color.White, 0, origin, SCALE, SpriteEffects.None, 0.9f);

                ScreenManager.SpriteBatch.End();
            }

            ScreenManager.SpriteBatch.Begin();

            // Player infobox
            Texture2D tex = ScreenManager.HighResInfoBox;

            // Holds the top-left of each info box: [0,i] is the left column and [1,i] the right,
            // four boxes each, 180 units apart before scaling; the help text below is placed from
            // these.
            Vector2[,] infoboxpos = new Vector2[2,4];
            for (int i = 0; i < 4; i++)
            {
                // Left boxes sit 241 units left of the play area, scaled by bgscale.
                position = new Vector2(-241, i * 180);
                position *= bgscale;
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                position.X += infoboxoffset;
                Rectangle src = new Rectangle(0, 0, tex.Width, tex.Height);
                infoboxpos[0,i] = position;
                ScreenManager.SpriteBatch.Draw(tex, position.ToInt(), src, Color.White, 0, origin, bgscale, SpriteEffects.None, 0.1f);
            }

            for (int i = 0; i < 4; i++)
            {
                // Right boxes start at the right edge of the board.
                position = new Vector2(level_width * SCALE, i * 180 * bgscale);
                position.X += global.PLAYAREA_X;
                position.Y += global.PLAYAREA_Y;
                position.X -= infoboxoffset;
                Rectangle src = new Rectangle(0, 0, tex.Width, tex.Height);

                infoboxpos[1,i] = position;

                ScreenManager.SpriteBatch.Draw(tex, position.ToInt(), src, Color.White, 0, origin, bgscale, SpriteEffects.None, 0.1f);
            }


            ScreenManager.SpriteBatch.End();

            Vector2 tpos = new Vector2(0, 0);
            // Control help goes in the third left box, each line at a fixed offset inside it.
            position = infoboxpos[0,2];
            
            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("!$A! Place object");
            tpos.X = 10 * bgscale;
            tpos.Y = 15 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("!$B! Clear tile");
            tpos.X = 10 * bgscale;
            tpos.Y = 55 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("!$LB! !$RB!");
            tpos.X = 10 * bgscale;
            tpos.Y = 95 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("     Cycle objects");
            tpos.X = 10 * bgscale;
            tpos.Y = 115 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            // Floor switching is only listed on the two-floor background.
            if (m_BGNumber == 0)
            {
                position = infoboxpos[0,3];

                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("!$X! Switch floors");
                tpos.X = 10 * bgscale;
                tpos.Y = 15 * bgscale;
                ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                    Color.White, Color.Gray);
            }            

            // Elevator help goes in the third right box.
            position = infoboxpos[1,2];
            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("Elevators:");
            tpos.X = 10 * bgscale;
            tpos.Y = 15 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("Press !$A! to place");
            tpos.X = 10 * bgscale;
            tpos.Y = 55 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("Release !$A! to");
            tpos.X = 10 * bgscale;
            tpos.Y = 95 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);

            global.m_StringBuilder.Length = 0;
            global.m_StringBuilder.Append("place twin.");
            tpos.X = 10 * bgscale;
            tpos.Y = 135 * bgscale;
            ScreenManager.DrawTextWithSymbols((position + tpos).ToInt(), global.m_StringBuilder, ScreenManager.GameFont,
                Color.White, Color.Gray);



            ScreenManager.SpriteBatch.Begin();
            int noscreensdrawn = 0;
            // Each controller gets a panel: 0 top left, 1 top right, 2 lower left, 3 lower right,
            // the lower ones 90 × SCALE further down. The label is drawn for every controller,
            // connected or not.
            for (cont = 0; cont < global.MAX_LOCAL_PLAYERS; cont++)
            {
                float viewleftx = -241 * bgscale + global.PLAYAREA_X;
                float viewrightx = level_width * SCALE + global.PLAYAREA_X;

                viewleftx += infoboxoffset;
                viewrightx -= infoboxoffset;

                Vector2 viewport = new Vector2(0, global.PLAYAREA_Y);

                int viewno = cont;
                if (viewno == 1 || viewno == 3) { viewport.X = viewrightx; }
                else { viewport.X = viewleftx; }
                if (viewno == 2 || viewno == 3) { viewport.Y = viewport.Y + (90 * SCALE); }

                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("Controller ");
                // Adds the number as one character, '0' + cont + 1, so index 0 shows "Controller
                // 1"; this only yields a digit for numbers up to 9.
                global.m_StringBuilder.Append((char)(cont + 1 + '0'));
        
                noscreensdrawn++;
                int controllerStart = cont;
                int controllerMode = 0;

                Vector2 offset = new Vector2(0, 0);
                offset.X = 30 * bgscale;
                offset.Y = 15 * bgscale;

                Vector2 mysize = ScreenManager.GameFont.MeasureString(global.m_StringBuilder);
                float resize = 190.0f / mysize.X;
                if (resize > 1.0f) resize = 1.0f;

                ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, (viewport + offset).ToInt(), Color.White, Color.Gray);


                // Controller picture, number, selected object's name and a preview are shown only
                // when that gamepad is connected.
                if (GamePad.GetState((PlayerIndex)cont).IsConnected)
                {
                    offset.X = 140 * bgscale;
                    offset.Y = 50 * bgscale;
                    Rectangle src;
                    if (controllerMode == 0)
                    {
                        // controllerMode is 0 here, so the left half of the controller picture is
                        // used.
                        src = new Rectangle(0, 0, Program.game.ControllerPic.Width / 2, Program.game.ControllerPic.Height);
                    }
                    else
                    {
                        src = new Rectangle(Program.game.ControllerPic.Width / 2, 0, Program.game.ControllerPic.Width / 2, Program.game.ControllerPic.Height);
                    }
                    Rectangle r = new Rectangle((int)(viewport.X + offset.X + 0), (int)(viewport.Y + offset.Y + 0), (int)(40 * bgscale), (int)(80 * bgscale));
                    ScreenManager.SpriteBatch.Draw(Program.game.ControllerPic, r, src, new Color(255, 255, 255, 255));

                    offset.X = 190 * bgscale;
                    offset.Y = 75 * bgscale;

                    global.m_StringBuilder.Length = 0;
                    global.m_StringBuilder.Append((char)((controllerStart + 1) + '0'));
                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, (viewport + offset), Color.White, Color.Black);

                    // Maps the selected object to its display name; a value with no entry shows an
                    // empty string.
                    string whatobj = "";
                    if (m_CurrentObject[cont] == EditorObject.Clear) whatobj = "Clear";
                    if (m_CurrentObject[cont] == EditorObject.SolidBlock) whatobj = "Solid Block";
                    if (m_CurrentObject[cont] == EditorObject.DestroyedBlock) whatobj = "Destroyed Block";
                    if (m_CurrentObject[cont] == EditorObject.Crate) whatobj = "Crate";
                    if (m_CurrentObject[cont] == EditorObject.Hole) whatobj = "Hole";
                    if (m_CurrentObject[cont] == EditorObject.SpawnPoint) whatobj = "Spawn Point";
                    if (m_CurrentObject[cont] == EditorObject.Elevator) whatobj = "Elevator";
                    if (m_CurrentObject[cont] == EditorObject.Gas) whatobj = "Gas Cloud";
                    if (m_CurrentObject[cont] == EditorObject.Fluid) whatobj = "Gasoline Puddle";
                    if (m_CurrentObject[cont] == EditorObject.Powerup_Gas) whatobj = "Powerup - Gas";
                    if (m_CurrentObject[cont] == EditorObject.Powerup_Bomb) whatobj = "Powerup - Bomb";
                    if (m_CurrentObject[cont] == EditorObject.Powerup_Beans) whatobj = "Powerup - Beans";

                    offset.X = 20 * bgscale;
                    offset.Y = 125 * bgscale;
                    ScreenManager.DrawString(ScreenManager.GameFontSmall, whatobj, (viewport + offset).ToInt(), Color.White, Color.Gray);

                    // An m of -1 makes DrawSpriteAtLocation treat the two values as screen pixels
                    // and draw the given type rather than a board cell, at sort order 0.
                    DrawSpriteAtLocation(-1, (int)viewport.X+(int)(80 * global.SCALE),(int)viewport.Y + (int)(70*global.SCALE), m_CurrentObject[cont], 0);
                }
            }

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Unscaled x of a tile column: BOARD_OFFSET_X plus column × TILE_WIDTH × DSSCALE; map and
        /// y play no part. Callers scale the result by global.SCALE and add PLAYAREA_X.
        /// </summary>
        int GetScreenX(int map, float x, float y)
        {
            return global.BOARD_OFFSET_X + (int)(global.TILE_WIDTH * global.DSSCALE * x);            
        }
        /// <summary>
        /// Unscaled y of a tile: higher map indices sit higher on screen, each map below the top
        /// one shifted down by LEVEL2_Z × DSSCALE, so with 2 maps map 1 has no shift and map 0 one
        /// shift. Then row × TILE_HEIGHT × DSSCALE is added and 32 subtracted.
        /// </summary>
        int GetScreenY(int map, float x, float y)
        {
            return ((int)(global.BOARD_OFFSET_Y * global.DSSCALE)) + (int)((global.LEVEL2_Z * global.DSSCALE) * ((global.m_ActiveGameInfo.NUM_MAPS - map) - 1))
                + (int)(global.TILE_HEIGHT * global.DSSCALE * y) - 32;
        }

        /// <summary>
        /// Returns the lowest spawn number in 0..MAX_PLAYERS-1 that no SpawnPoint tile holds, or -1
        /// if all are taken; spawns numbered 0 and 2 give 1. It rescans the whole grid on each
        /// call, using each spawn tile's extra number as an index into the flag array.
        /// </summary>
        int FindNextFreeSpawnNumber()
        {
            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                m_SpawnNumbersFound[i] = false;
            }

            for (int m = 0; m < global.m_ActiveGameInfo.NUM_MAPS; m++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        if (m_Level.m_Tiles[m, x, y] == EditorObject.SpawnPoint)
                        { m_SpawnNumbersFound[m_Level.m_ExtraNumber[m, x, y]] = true;  }
                    }
                }
            }            

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                if (m_SpawnNumbersFound[i] == false)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan for elevators over 0..MAX_ELEVATORS/2-1; both tiles of a pair mark the same
        /// number, so a number counts as free only when no tile carries it.
        /// </summary>
        int FindNextFreeElevatorNumber()
        {
            for (int i = 0; i < global.MAX_ELEVATORS / 2; i++)
            {
                m_ElevatorNumbersUsed[i] = false;
            }

            for (int m = 0; m < global.m_ActiveGameInfo.NUM_MAPS; m++)
            {
                for (int x = 0; x < global.m_ActiveGameInfo.MAP_WIDTH; x++)
                {
                    for (int y = 0; y < global.m_ActiveGameInfo.MAP_HEIGHT; y++)
                    {
                        if (m_Level.m_Tiles[m, x, y] == EditorObject.Elevator)
                        {
                            m_ElevatorNumbersUsed[m_Level.m_ExtraNumber[m, x, y]] = true;
                        }
                    }
                }
            }

            for (int i = 0; i < global.MAX_ELEVATORS / 2; i++)
            {
                if (m_ElevatorNumbersUsed[i] == false)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Board-cell overload: the sort order is y / 128 in integer division, so every row below
        /// 128 sorts at 0.
        /// </summary>
        void DrawSpriteAtLocation(int m, int x, int y, EditorObject tiletype)
        {
            DrawSpriteAtLocation(m, x, y, tiletype, y/128);
        }

        /// <summary>
        /// Draws one object. With m of -1, x and y are screen pixels and tiletype is drawn as
        /// given, with no further scaling. Otherwise x and y name a cell on map m: the type and
        /// extra number come from m_Level, a Clear cell draws nothing, and the result is scaled by
        /// global.SCALE and offset by the play area.
        /// </summary>
        void DrawSpriteAtLocation(int m, int x, int y, EditorObject tiletype, float sortorder)
        {
            float bgscale = global.SCALE;

            float SCALE = global.SCALE * global.DSSCALE;
            int level_width = (global.m_ActiveGameInfo.MAP_WIDTH + 1) * 16;
            // Recomputes the same play area as Draw and writes it back to the globals.
            global.PLAYAREA_X = (int)((1280.0f - (level_width * SCALE)) / 2.0f);
            global.PLAYAREA_Y = ((int)(720.0f - (360.0f * SCALE))) / 2;

            Vector2 origin = new Vector2(0, 0);
            Vector2 position = new Vector2(0, 0);

            Rectangle dest;
            Rectangle src;
            bool usescale = false;
            if (m == -1)
            {
                dest = new Rectangle(x, y, (int)(global.TILE_WIDTH * global.SCALE * global.DSSCALE), (int)(global.TILE_HEIGHT * global.SCALE * global.DSSCALE));
            }
            else
            {
                dest = new Rectangle(GetScreenX(m, x, y), GetScreenY(m, x, y), (int)(global.TILE_WIDTH * global.SCALE * global.DSSCALE), (int)(global.TILE_HEIGHT * global.SCALE * global.DSSCALE));
                usescale = true;
            }
            SpriteEffects effect = SpriteEffects.None;
            TilesInfo ti = CFlamesTI.TI;
            Texture2D tex = CPowerUpBeansTI.TI.Texture;

            // Cleared when an elevator number is written as text, so the final sprite draw is
            // skipped.
            bool blockdraw = true;

            int data = 0;
            if (m != -1)
            {
                tiletype = m_Level.m_Tiles[m, x, y];
                data = m_Level.m_ExtraNumber[m, x, y];
                if (tiletype == EditorObject.Clear)
                {
                    return;
                }
            }

            if (tiletype == EditorObject.Hole)
            {
                // Holes use a fixed 32×32 cell and sit 2 units lower than the tile.
                tex = Program.game.m_Texture_Hole;
                dest.Y += 2;
                src = new Rectangle(0, 0, 32, 32);
            }
            else if (tiletype == EditorObject.SpawnPoint)
            {
                // Spawn points first draw their number flag from row (data + 1) × 16 of the flag
                // sheet, so spawn 0 uses row 16. dest2 applies the board transform now, because
                // this draw happens before dest itself is scaled below.
                tex = Program.game.m_NumberFlagsTexture;

                src = new Rectangle(0, ((data + 1) * 8) * 2, 16, 16);

                Rectangle dest2 = dest;
                if (usescale)
                {
                    dest2.X = (int)(dest2.X * global.SCALE);
                    dest2.Y = (int)(dest2.Y * global.SCALE);
                    dest2.Width = (int)(dest2.Width * global.SCALE);
                    dest2.Height = (int)(dest2.Height * global.SCALE);
                    dest2.X += global.PLAYAREA_X;
                    dest2.Y += global.PLAYAREA_Y;
                }

                ScreenManager.SpriteBatch.Draw(tex,
                    dest2, src
                    , Color.White, 0, origin,
                    effect, sortorder);


                // A player sprite follows through the final draw, shifted 6 units left and 6 down.
                tex = Program.game.m_PlayerTextures[0];
                src = new Rectangle(0, 14*14, 64, 64);
                dest.X -= 6;
                dest.Y += 6;
            }
            else if (tiletype == EditorObject.Elevator)
            {
                // The elevator sprite is drawn first, through its own scaled copy dest2, as for
                // spawn points.
                tex = CElevatorTI.TI.Texture;
                dest.Y += 2;
                src = new Rectangle(0, 0, 32, 32);

                Rectangle dest2 = dest;
                if (usescale)
                {
                    dest2.X = (int)(dest2.X * global.SCALE);
                    dest2.Y = (int)(dest2.Y * global.SCALE);
                    dest2.Width = (int)(dest2.Width * global.SCALE);
                    dest2.Height = (int)(dest2.Height * global.SCALE);
                    dest2.X += global.PLAYAREA_X;
                    dest2.Y += global.PLAYAREA_Y;
                }
                ScreenManager.SpriteBatch.Draw(tex,
                    dest2, src
                    , Color.White, 0, origin,
                    effect, sortorder);


                // Numbers 0 to 7 use the flag sheet like spawn points. Higher numbers are written
                // as two digits of data + 1 (data 11 shows "12"), placed near the tile's lower
                // right with ToolTipFont.
                if (data < 8)
                {
                    tex = Program.game.m_NumberFlagsTexture;
                    src = new Rectangle(0, ((data + 1) * 8) * 2, 16, 16);
                }
                else
                {
                    blockdraw = false;
                    global.m_StringBuilder.Length = 0;
                    int num = data + 1;
                    global.m_StringBuilder.Append((char)((num / 10) + '0'));
                    global.m_StringBuilder.Append((char)((num % 10) + '0'));

                    Vector2 mysize = ScreenManager.ToolTipFont.MeasureString(global.m_StringBuilder) * global.SCALE;


                    ScreenManager.SpriteBatch.DrawString(ScreenManager.ToolTipFont, global.m_StringBuilder,
                        new Vector2(dest2.Left + 32 - mysize.X + 6.0f, dest2.Top + 32 - mysize.Y + 4.0f), Color.Black,
                        0, new Vector2(0, 0), global.SCALE, SpriteEffects.None, 0.0f);
                }
            }
            else if (tiletype == EditorObject.Fluid)
            {
                // Fluid uses its own texture's top-left 32×32 cell.
                tex = Program.game.m_FluidTexture;
                src = new Rectangle(0, 0, 32, 32);
            }
            else
            {
                // Remaining types use their tile sheet: the source cell is column tilenofrom and
                // row tilenoy, sized from the sheet's first width and height times DSSCALE. A type
                // not listed keeps the flames sheet chosen above.
                int tilenoy = 0;
                int tilenofrom = 0;
                if (tiletype == EditorObject.SolidBlock) { ti = CBlockTI.TI; }
                else if (tiletype == EditorObject.DestroyedBlock) { ti = CBlockTI.TI; tilenofrom = 16; }
                else if (tiletype == EditorObject.Crate) { ti = CBreakableBlockTI.TI; }
                else if (tiletype == EditorObject.Gas) { ti = CGasCloudTI.TI; tilenofrom = 1; }
                else if (tiletype == EditorObject.Powerup_Gas) { ti = CPowerUpGasTI.TI; }
                else if (tiletype == EditorObject.Powerup_Bomb) { ti = CPowerUpBombTI.TI; }
                else if (tiletype == EditorObject.Powerup_Beans) { ti = CPowerUpBeansTI.TI; }
                else if (tiletype == EditorObject.Bomb) { ti = CBombTI.TI; }
                else if (tiletype == EditorObject.FlameRight) { ti = CFlamesTI.TI; tilenoy = 1; tilenofrom = 1; }
                else if (tiletype == EditorObject.RunningGuyRight) { ti = CPlayerTI.TI; tilenoy = 7; }
                tex = ti.Texture;
                src = new Rectangle((int)(ti.OrigWidth[0] * tilenofrom * global.DSSCALE), (int)(ti.OrigHeight[0] * tilenoy * global.DSSCALE), (int)(ti.OrigWidth[0] * global.DSSCALE), (int)(ti.OrigHeight[0] * global.DSSCALE));

                // The preview draws at the given pixel, while board cells are centred in their
                // tile; either way the size is twice the sheet's original cell size.
                if (m == -1)
                {
                    dest = new Rectangle(dest.X, dest.Y, ti.OrigWidth[0] * 2, ti.OrigHeight[0] * 2);
                }
                else
                {
                    dest = new Rectangle(GetScreenX(m, x, y) + (int)(global.TILE_WIDTH * global.DSSCALE) / 2 - (int)(ti.OrigWidth[0] * global.DSSCALE) / 2,
                        GetScreenY(m, x, y) + (int)(global.TILE_HEIGHT * global.DSSCALE) / 2 - (int)(ti.OrigHeight[0] * global.DSSCALE) / 2, ti.OrigWidth[0] * 2, ti.OrigHeight[0] * 2);
                }
            }

            // Board cells get the same SCALE and play-area transform as the cursor.
            if (usescale)
            {
                dest.X = (int)(dest.X * global.SCALE);
                dest.Y = (int)(dest.Y * global.SCALE);
                dest.Width = (int)(dest.Width * global.SCALE);
                dest.Height = (int)(dest.Height * global.SCALE);
                dest.X += global.PLAYAREA_X;
                dest.Y += global.PLAYAREA_Y;

            }


            // The final draw places the object's main sprite unless the elevator text path turned
            // blockdraw off.
            if (tiletype != EditorObject.Clear)
            {
                if (blockdraw) ScreenManager.SpriteBatch.Draw(tex,
                    dest, src
                    , Color.White, 0, origin,
                    effect, sortorder);
            }
        }

        /// <summary>
        /// Loads the stored level at index into m_Level: it takes the stored level, gives m_Level
        /// new arrays sized by its own map count, width and height, and copies every cell from
        /// global.m_UserLevels[index].
        /// </summary>
        public void ImportUserLevelIntoLevelEditorLevel(int index)
        {
            m_Level = global.m_UserLevels[index];

            m_Level.m_Tiles = new EditorObject[m_Level.m_Maps, m_Level.m_Width, m_Level.m_Height];
            m_Level.m_ExtraNumber = new int[m_Level.m_Maps, m_Level.m_Width, m_Level.m_Height];
            for (int c = 0; c < m_Level.m_Maps; c++)
            {
                for (int y = 0; y < m_Level.m_Height; y++)
                {
                    for (int x = 0; x < m_Level.m_Width; x++)
                    {
                        m_Level.m_Tiles[c, x, y] = global.m_UserLevels[index].m_Tiles[c, x, y];
                        m_Level.m_ExtraNumber[c, x, y] = global.m_UserLevels[index].m_ExtraNumber[c, x, y];
                    }
                }
            }

        }

        /// <summary>
        /// Stores m_Level in slot index: it assigns the level, gives the slot new arrays sized by
        /// m_Level's map count, width and height, and copies every cell from m_Level into them.
        /// </summary>
        public void ExportLevelEditorLevelIntoUserLevels(int index)
        {
            global.m_UserLevels[index] = m_Level;

            global.m_UserLevels[index].m_Tiles = new EditorObject[m_Level.m_Maps, m_Level.m_Width, m_Level.m_Height];
            global.m_UserLevels[index].m_ExtraNumber = new int[m_Level.m_Maps, m_Level.m_Width, m_Level.m_Height];
            for (int c = 0; c < m_Level.m_Maps; c++)
            {
                for (int y = 0; y < m_Level.m_Height; y++)
                {
                    for (int x = 0; x < m_Level.m_Width; x++)
                    {
                        global.m_UserLevels[index].m_Tiles[c, x, y] = m_Level.m_Tiles[c, x, y];
                        global.m_UserLevels[index].m_ExtraNumber[c, x, y] = m_Level.m_ExtraNumber[c, x, y];
                    }
                }
            }

        }

    }
}
