/*
 * Provides the level editor's options menu, where the player cycles through stored user maps plus
 * one empty slot past the last, renames the map with the on-screen keyboard, switches between two
 * backgrounds, deletes, applies changes to the global user level list, or buys the game in trial
 * mode. Each handler changes m_UserLevelIndex or m_UnsavedChanges, calls the editor (InitMap,
 * import or export), then UpdateMenuItems to rewrite the labels. Handlers that would discard
 * unsaved work first open a MessageBoxScreen, whose Accepted event runs the real work. Renaming is
 * asynchronous: MapNamePressed only sets a flag, and Update polls GetKeyboardInput every frame
 * until the Guide dialog completes. Edit starts a 250 ms countdown, after which Update exits the
 * screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace CymeVan
{
    class Screen_LevelEditor_Options : MenuScreen
    {
        /// <summary>
        /// Milliseconds left before the screen exits; zero means no exit is pending, and Draw draws
        /// nothing while it is positive.
        /// </summary>
        int m_TimeBeforeWeExitScreen;

        Screen_LevelEditor m_LevelEditor;
        /// <summary>
        /// Index into global.m_UserLevels; a value equal to global.m_NumUserLevels means the empty
        /// slot after the last stored map.
        /// </summary>
        int m_UserLevelIndex;

        /// <summary>
        /// Positions returned by AddMenuEntry, used later to relabel or disable entries;
        /// m_BuyGameIndex stays -1 unless the screen was built in trial mode.
        /// </summary>
        int m_SwitchMapIndex = -1;
        int m_MapNameIndex = -1;
        int m_BGMapIndex = -1;
        int m_DeleteIndex = -1;
        int m_SaveIndex = -1;
        int m_BuyGameIndex = -1;

        /// <summary>
        /// True when the editor holds work not yet exported into global.m_UserLevels; it decides
        /// whether confirmation boxes appear, whether Save and Delete are enabled, and whether
        /// "Changes not applied." is drawn.
        /// </summary>
        bool m_UnsavedChanges;

        /// <summary>
        /// Pending Guide keyboard call; while non-null, new requests are refused and
        /// GetKeyboardInput waits for it to complete.
        /// </summary>
        IAsyncResult m_KeyboardResult;
        /// <summary>
        /// Cleared when BeginShowKeyboardInput throws, so a completed result is only used after a
        /// successful start.
        /// </summary>
        bool m_UseKeyboardResult;
        /// <summary>
        /// Set by MapNamePressed and cleared once a result is collected; Update polls the keyboard
        /// while it is set.
        /// </summary>
        bool m_KeyboardInputRequested;
        int m_WhoPressedKeyboard;
        string m_KeyboardOutput;

        public Screen_LevelEditor_Options(Screen_LevelEditor leveleditor, int levelindex, bool unsavedchanges)
        {
            m_LevelEditor = leveleditor;

            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            m_Position.Y = 100;


            m_UserLevelIndex = levelindex;
            m_UnsavedChanges = unsavedchanges;

            m_SwitchMapIndex = AddMenuEntry("Map #: ", null, ChangeMapPressedLeft, ChangeMapPressedRight,
                "Press left or right to cycle through maps you've made.");
            AddMenuEntry("Edit", EditPressed, null, null, "");
            m_MapNameIndex = AddMenuEntry("Map: ???", MapNamePressed, null, null, "Name your map.");
            m_BGMapIndex = AddMenuEntry("BG Map: 2 Floors", BGMapPressedRight, BGMapPressedLeft, BGMapPressedRight,
                "Choose the background you want to create your map on.");
            m_DeleteIndex = AddMenuEntry("Delete Map", DeletePressed, null, null, "");
            // Delete is enabled only for a stored map or when there is unsaved work; the same test
            // is repeated after every change of index or unsaved state.
            IsDisabled[m_DeleteIndex] = true;
            if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
            {
                IsDisabled[m_DeleteIndex] = false;
            }
            // In trial mode Save is added disabled and a Buy entry follows it; Update may later
            // flip these if the game is bought while the screen is open.
            if (Guide.IsTrialMode)
            {
                m_SaveIndex = AddMenuEntry("Apply Changes", SavePressed, null, null, "Saving is disabled in trial mode, purchase the game to enable saving.");
                IsDisabled[m_SaveIndex] = true;
                m_BuyGameIndex = AddMenuEntry("Buy Game", BuyGamePressed, null, null, "                                       Buy me!");
            }
            else
            {
                m_SaveIndex = AddMenuEntry("Apply Changes", SavePressed, null, null, "");
            }
            // Replaces the placeholder labels with the current index, background and name.
            UpdateMenuItems();
        }

        public override void LoadContent()
        {
        }

        /// <summary>
        /// Keeps only characters with codes 32 to 255 and stops once 15 are kept; for example a 20
        /// letter name becomes its first 15 letters, and tabs or newlines are dropped.
        /// </summary>
        String ReplaceNonPrintableCharacters(String s)
        {
            int i;
            String result = "";
            for (i = 0; i < s.Length; i++)
            {
                char c = s[i];
                int num = (int)c;
                if ((num >= 32) && (num <= 255))
                {
                    result += c;
                }
                if (result.Length >= 15)
                {
                    break;
                }
            }
            return (result);
        }

        // Called when we want to ask the user to input text.
        public String GetKeyboardInput()
        {
            // Begin the request.
            if (m_KeyboardResult == null && !Guide.IsVisible)
            {
                String title = "Name";
                String description = "Pick a name for this map";
                string existingText = m_LevelEditor.m_Level.m_Name;
                try
                {
                    // The stored controller index is cast to PlayerIndex; if the call throws,
                    // m_KeyboardInputRequested stays set, so Update calls this again next frame
                    // and the request is retried.
                    m_KeyboardResult = Guide.BeginShowKeyboardInput((PlayerIndex)m_WhoPressedKeyboard, title, description, existingText, null, null);
                    m_UseKeyboardResult = true;
                }
                catch
                {
                    m_KeyboardResult = null;
                    m_UseKeyboardResult = false;
                }
            }
            // Otherwise, retrieve the results.
            else if (m_KeyboardResult != null && m_KeyboardResult.IsCompleted)
            {
                // Clearing the request flag before reading the result stops Update from polling
                // once this completion is handled.
                m_KeyboardInputRequested = false;

                string result = Guide.EndShowKeyboardInput(m_KeyboardResult);
                // Resetting the handle lets a later MapNamePressed start a new request.
                m_KeyboardResult = null;

                // A null result leaves the map name unchanged because the method then returns
                // null.
                if (result != null)
                {

                    result = ReplaceNonPrintableCharacters(result);
                    if (m_UseKeyboardResult)
                    {
                        return (result);
                    }
                }
            }
            // Null means still waiting, the request just started, or no usable text came back.
            return (null);
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (m_TimeBeforeWeExitScreen > 0)
            {
                // Counts down by the milliseconds part of each frame's elapsed time, so the 250 ms
                // set by LockInputAndExitScreenInABit ends after roughly 15 frames at 60 fps.
                m_TimeBeforeWeExitScreen -= gameTime.ElapsedGameTime.Milliseconds;
                if (m_TimeBeforeWeExitScreen <= 0)
                {
                    ExitScreen();
                }
            }

            // Save is recomputed every frame: always disabled in trial mode, otherwise enabled
            // only with unsaved changes; once trial mode ends, an existing Buy entry is disabled
            // and its tooltip changed.
            IsDisabled[m_SaveIndex] = true;
            if (!Guide.IsTrialMode)
            {
                this.ToolTips[m_SaveIndex] = "";
                if (m_BuyGameIndex != -1)
                {
                    IsDisabled[m_BuyGameIndex] = true;
                    this.ToolTips[m_BuyGameIndex] = "Thank You!";
                }
                if (m_UnsavedChanges)
                {
                    IsDisabled[m_SaveIndex] = false;
                }
            }

            if (m_KeyboardInputRequested)
            {
                m_KeyboardOutput = null;
                m_KeyboardOutput = GetKeyboardInput();
                if (m_KeyboardOutput != null)
                {
                    // Setting the name counts as an unsaved change, which enables Save and Delete.
                    m_LevelEditor.m_Level.m_Name = m_KeyboardOutput;
                    UpdateMenuItems();
                    m_UnsavedChanges = true;

                    IsDisabled[m_DeleteIndex] = true;
                    if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
                    {
                        IsDisabled[m_DeleteIndex] = false;
                    }
                }
            }
        }

        void EditPressed(object sender, MenuInputEventArgs e)
        {
            // Edit always marks the map as changed before leaving, so Save and Delete are enabled.
            m_UnsavedChanges = true;

            IsDisabled[m_DeleteIndex] = true;
            if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
            {
                IsDisabled[m_DeleteIndex] = false;
            }
            // Drops the menu callbacks and starts the exit countdown.
            LockInputAndExitScreenInABit();
        }
        void DeletePressed(object sender, MenuInputEventArgs e)
        {

            bool deleteForReal = true;
            // Mirrors the Delete enable test, so a stored-nothing empty slot with no changes shows
            // no confirmation.
            if ((m_UserLevelIndex >= global.m_NumUserLevels) && (!m_UnsavedChanges))
            { 
                deleteForReal = false;
            }
            if (deleteForReal)
            {
                MessageBoxScreen mbs = new MessageBoxScreen("Delete this map?");
                mbs.Accepted += DeleteConfirmed;
                ScreenManager.AddScreen(mbs);
            }
        }
        void DeleteConfirmed(object sender, EventArgs e)
        {
            // For the empty slot there is nothing stored, so deleting just resets the editor to
            // background 0 with the name "New".
            if (m_UserLevelIndex >= global.m_NumUserLevels)
            {
                m_UnsavedChanges = false;
                m_LevelEditor.InitMap(0, "New", m_UserLevelIndex);
                UpdateMenuItems();

                Program.game.m_SaveGameRequested = true;
            }
            else
            {
                MyAssert.assert(m_UserLevelIndex < global.m_NumUserLevels);

                m_UnsavedChanges = false;
                // Shifts later maps down by one; for example, with 4 maps and index 1 deleted,
                // entries 2 and 3 move to 1 and 2 and the count becomes 3.
                for (int i = m_UserLevelIndex; i < global.m_NumUserLevels - 1; i++)
                {
                    global.m_UserLevels[i] = global.m_UserLevels[i+1];
                }
                global.m_NumUserLevels--;
                // Reuses the left-change handler to step to the previous map and reload the
                // editor; deleting index 0 of 3 gives index -1, which wraps to 2, the new empty
                // slot.
                ChangeMapPressedLeft_MessageBoxAccepted(sender, e);//forces a refresh

                // Asks the game to write the changed user level list to storage.
                Program.game.m_SaveGameRequested = true;

            }
            IsDisabled[m_DeleteIndex] = true;
            if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
            {
                IsDisabled[m_DeleteIndex] = false;
            }
        }

        void BuyGamePressed(object sender, MenuInputEventArgs e)
        {
            // Ignores presses after the Buy entry has been disabled following a purchase.
            if (IsDisabled[m_BuyGameIndex] == false)
            {

                ScreenManager.AttemptToBuyGame(e.controller);
            }
        }

        void SavePressed(object sender, MenuInputEventArgs e)
        {
            if ((!Guide.IsTrialMode) && (IsDisabled[m_SaveIndex] == false))
            {
                m_UnsavedChanges = false;
                // Saving the empty slot appends a map: the count grows first, so the export target
                // index equals the old m_UserLevelIndex.
                if (m_UserLevelIndex == global.m_NumUserLevels)
                {
                    global.m_NumUserLevels++;
                    m_LevelEditor.ExportLevelEditorLevelIntoUserLevels(global.m_NumUserLevels - 1);
                }
                else
                {
                    m_LevelEditor.ExportLevelEditorLevelIntoUserLevels(m_UserLevelIndex);
                }

                Program.game.m_SaveGameRequested = true;
            }
            UpdateMenuItems();
        }

        void MapNamePressed(object sender, MenuInputEventArgs e)
        {

            // A second press is ignored while a keyboard request is pending or the Guide is open.
            if ((m_KeyboardResult == null) && (!Guide.IsVisible))
            {
                m_WhoPressedKeyboard = e.controller;
                m_KeyboardInputRequested = true;
            }
        }

        /// <summary>
        /// Without unsaved changes the map switches at once; otherwise the switch waits for the
        /// player to accept the box.
        /// </summary>
        void ChangeMapPressedLeft(object sender, MenuInputEventArgs e)
        {
            if (m_UnsavedChanges)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Changing map will erase all unsaved work.");
                messageBox.m_UsageText = "!\n!$A! Continue   !$B! Cancel";
                messageBox.Accepted += ChangeMapPressedLeft_MessageBoxAccepted;
                ScreenManager.AddScreen(messageBox);
            }
            else
            {
                ChangeMapPressedLeft_MessageBoxAccepted(sender, e);
            }
        }

        void ChangeMapPressedRight(object sender, MenuInputEventArgs e)
        {
            if (m_UnsavedChanges)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Changing map will erase all unsaved work.");
                messageBox.m_UsageText = "!\n!$A! Continue   !$B! Cancel";
                messageBox.Accepted += ChangeMapPressedRight_MessageBoxAccepted;
                ScreenManager.AddScreen(messageBox);
            }
            else
            {
                ChangeMapPressedRight_MessageBoxAccepted(sender, e);
            }
        }

        /// <summary>
        /// Loads the map at m_UserLevelIndex into the editor and clears the unsaved flag: a stored
        /// map is initialised with its background then imported, while the empty slot gets its
        /// background from the same array slot and the name "New".
        /// </summary>
        void ChangeMap()
        {
            m_UnsavedChanges = false;
            if (m_UserLevelIndex < global.m_NumUserLevels)
            {
                m_LevelEditor.InitMap(global.m_UserLevels[m_UserLevelIndex].m_BG, "", m_UserLevelIndex);
                m_LevelEditor.ImportUserLevelIntoLevelEditorLevel(m_UserLevelIndex);
            }
            else
            {
                m_LevelEditor.InitMap(global.m_UserLevels[m_UserLevelIndex].m_BG, "New", m_UserLevelIndex);
            }

            IsDisabled[m_DeleteIndex] = true;
            if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
            {
                IsDisabled[m_DeleteIndex] = false;
            }
        }

        void MB_ExitEditor(object sender, EventArgs e)
        {
            // Goes through a loading screen that then calls LoadMainMenuScreen.
            LoadingScreen.Load(ScreenManager, LoadMainMenuScreen, false, null, -1);
        }
        public void LoadMainMenuScreen(object sender, FinishedLoadingEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Background());
            ScreenManager.AddScreen(new Screen_MainMenu());
        }
        /// <summary>
        /// Steps back with wrap-around: from 0 it moves to the empty slot, which is clamped to
        /// MAX_USER_LEVELS - 1 when the list is full; for example, with a maximum of 10 and 10
        /// maps, 0 becomes 10 and then 9.
        /// </summary>
        void ChangeMapPressedLeft_MessageBoxAccepted(object sender, EventArgs e)
        {
            m_UserLevelIndex--;
            if (m_UserLevelIndex < 0)
            {
                m_UserLevelIndex = global.m_NumUserLevels;
            }
            if (m_UserLevelIndex >= global.MAX_USER_LEVELS)
            {
                m_UserLevelIndex = global.MAX_USER_LEVELS - 1;
            }
            ChangeMap();
            UpdateMenuItems();
        }
        /// <summary>
        /// Steps forward with wrap-around: with 3 maps, index 2 goes to 3 (the empty slot) and 3
        /// goes to 0; when the list is full the empty slot index equals MAX_USER_LEVELS, so it also
        /// wraps to 0.
        /// </summary>
        void ChangeMapPressedRight_MessageBoxAccepted(object sender, EventArgs e)
        {
            m_UserLevelIndex++;
            if (m_UserLevelIndex > global.m_NumUserLevels)
            {
                m_UserLevelIndex = 0;
            }
            if (m_UserLevelIndex >= global.MAX_USER_LEVELS)
            {
                m_UserLevelIndex = 0;
            }
            ChangeMap();
            UpdateMenuItems();
        }

        void BGMapPressedLeft(object sender, MenuInputEventArgs e)
        {
            if (m_UnsavedChanges)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Changing the background will erase all unsaved work.");
                messageBox.m_UsageText = "!\n!$A! Continue   !$B! Cancel";
                messageBox.Accepted += BGMapPressedLeft_MessageBoxAccepted;
                ScreenManager.AddScreen(messageBox);
            }
            else
            {
                BGMapPressedLeft_MessageBoxAccepted(sender, e);
            }
        }

        void BGMapPressedRight(object sender, MenuInputEventArgs e)
        {
            if (m_UnsavedChanges)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Changing the background will erase all unsaved work.");
                messageBox.m_UsageText = "!\n!$A! Continue   !$B! Cancel";
                messageBox.Accepted += BGMapPressedRight_MessageBoxAccepted;
                ScreenManager.AddScreen(messageBox);
            }
            else
            {
                BGMapPressedRight_MessageBoxAccepted(sender, e);
            }
        }

        /// <summary>
        /// Only backgrounds 0 and 1 exist, so both directions toggle between them; the map is
        /// reinitialised with its current name, discarding its contents and clearing the unsaved
        /// flag.
        /// </summary>
        void BGMapPressedLeft_MessageBoxAccepted(object sender, EventArgs e)
        {
            int bg = m_LevelEditor.GetBGNumber();
            bg--;
            if (bg < 0)
            {
                bg = 1;
            }
            m_UnsavedChanges = false;
            m_LevelEditor.InitMap(bg, m_LevelEditor.m_Level.m_Name, m_UserLevelIndex);
            UpdateMenuItems();
        }
        void BGMapPressedRight_MessageBoxAccepted(object sender, EventArgs e)
        {
            int bg = m_LevelEditor.GetBGNumber();
            bg++;
            if (bg > 1)
            {
                bg = 0;
            }
            m_UnsavedChanges = false;
            m_LevelEditor.InitMap(bg, m_LevelEditor.m_Level.m_Name, m_UserLevelIndex);
            UpdateMenuItems();
        }

        void UpdateMenuItems()
        {
            // The shown total includes the empty slot unless the list is already full; for
            // example, with 3 maps at index 3 the label reads "Map #: 4/4" followed by the
            // maximum.
            int numlevels = global.m_NumUserLevels + 1;
            if (numlevels > global.MAX_USER_LEVELS)
            {
                numlevels = global.m_NumUserLevels;
            }
            MenuEntries[m_SwitchMapIndex] = "Map #: " + (m_UserLevelIndex + 1) + "/" + (numlevels) + "(Max " + global.MAX_USER_LEVELS + ")";
            // Background numbers other than 0 or 1 leave the previous label in place.
            if (m_LevelEditor.GetBGNumber() == 0)
            {
                MenuEntries[m_BGMapIndex] = "BG Map: 2 Floors";
            }
            if (m_LevelEditor.GetBGNumber() == 1)
            {
                MenuEntries[m_BGMapIndex] = "BG Map: Flat";
            }
            MenuEntries[m_MapNameIndex] = "Name: " + m_LevelEditor.m_Level.m_Name;
            IsDisabled[m_DeleteIndex] = true;
            if ((m_UserLevelIndex < global.m_NumUserLevels) || (m_UnsavedChanges))
            {
                IsDisabled[m_DeleteIndex] = false;
            }
        }

        /// <summary>
        /// Back leaves for the main menu, asking for confirmation first only when there is unsaved
        /// work.
        /// </summary>
        protected override void OnCancel()
        {

            if (m_UnsavedChanges)
            {
                MessageBoxScreen mbs = new MessageBoxScreen("Leaving the editor will erase all unsaved work.");
                mbs.m_UsageText = "!\n!$A! Continue   !$B! Cancel";
                mbs.Accepted += MB_ExitEditor;
                ScreenManager.AddScreen(mbs);
            }
            else
            {
                LoadingScreen.Load(ScreenManager, LoadMainMenuScreen, false, null, -1);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn during the exit countdown.
            if (m_TimeBeforeWeExitScreen > 0)
            {
                return;
            }

            this.ScreenManager.SpriteBatch.Begin();
            this.ScreenManager.DrawMenuBackground(1.8f, 3.5f, 128);

            if (m_UnsavedChanges)
            {
                String s = "Changes not applied.";
                // Centres the text by subtracting half its measured width from half the viewport
                // width.
                Vector2 printPos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.GameFont.MeasureString(s).X / 2, 460);
                this.ScreenManager.DrawString(this.ScreenManager.GameFont, s, printPos, Color.White, Color.Black);

                if (Guide.IsTrialMode)
                {
                    s = "Purchase full game to save.";
                    printPos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.GameFont.MeasureString(s).X / 2, 510);
                    this.ScreenManager.DrawString(this.ScreenManager.GameFont, s, printPos, Color.White, Color.Black);
                }
            }
            // This warning shares y 510 with the trial purchase line, but the two cannot both
            // appear because one needs trial mode and the other its absence.
            if ((!Guide.IsTrialMode)&&(global.m_StorageDevice == null))
            {
                String s = "Storage device wasn't selected.\nChanges will not be saved.";
                Vector2 printPos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.GameFont.MeasureString(s).X / 2, 510);
                this.ScreenManager.DrawString(this.ScreenManager.GameFont, s, printPos, Color.White, Color.Black);
            }

            this.ScreenManager.SpriteBatch.End();

            Vector2 position = m_Position;
            this.ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Every entry starts at the same column, taken from the width of a fixed reference
                // string rather than from each label.
                Vector2 centerString = ScreenManager.MenuFont.MeasureString("Spacing String Longer");

                position.X = (Program.game.m_Graphics.PreferredBackBufferWidth - centerString.X) / 2;
                DrawStringWithDropShadow(menuEntries[i], position, IsDisabled[i]);


                DrawSelectionMarker(i, position);

                position.Y += ScreenManager.MenuFont.LineSpacing;
                // Adds a 50 pixel gap after the third entry, the map name, before the background
                // entry.
                if (i == 2)
                {
                    position.Y += 50;
                }
            }

            // draw instructions / tips:
            this.DrawToolTips(gameTime);

            this.ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Removing callbacks before the 250 ms delay ensures no further menu presses are handled
        /// while the screen waits to exit.
        /// </summary>
        public void LockInputAndExitScreenInABit()
        {
            this.DeleteAllCallbacks();
            m_TimeBeforeWeExitScreen = 250;
        }
    }
}
