using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : Screen
    {
        #region Fields and Properties

        // Input handler
        public delegate void MenuInputHandler(object sender, MenuInputEventArgs e);
        /// <summary>
        /// Records which menu action happened last; each On* method overwrites it, so only the most
        /// recent action is kept.
        /// </summary>
        public MenuInputHandler currentMenuInputHandler;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="menuTitle">
        /// Title of the menu.
        /// </param>
        public MenuScreen(string menuTitle) 
            : this(menuTitle, String.Empty, String.Empty)
        {
        }

        public MenuScreen(string menuTitle, string menuSubTitle, string menuInstruction)
        {
        }

        #endregion

        #region Public Methods and Handle Input
        /// <summary>
        /// Decides what to do based on the user's input.
        /// </summary>
        ///<remarks>Handles calling respective menu funcions.</remarks>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
                // Only controller 0 is polled, so menu input from other pads is ignored here.
                int controller = 0;

                // Move to the previous menu entry?
                if (input.MenuUp(controller))
                {
                    PlayMenuSound('C');
                    OnUp();
                }

                // Move to the next menu entry?
                if (input.MenuDown(controller))
                {
                    PlayMenuSound('C');

                    OnDown();
                }

                if (input.MenuLeft(controller))
                {
                    PlayMenuSound('C');
                    OnLeft();
                }

                if (input.MenuRight(controller))
                {
                    PlayMenuSound('C');
                    OnRight();
                }

                // Accept or cancel the menu?
                if (input.MenuSelect(controller))
                {
                    // Select and cancel are exclusive within one frame; select wins if both fire.
                    PlayMenuSound('A');
                    OnSelectEntry(selectedEntry, controller);
                }
                else if (input.MenuCancel(controller))
                {
                    PlayMenuSound('B');
                    OnCancel();
                }

                // Checked on its own, not chained to select or cancel, so it can fire in the same
                // frame as either.
                if (input.NotMenuCancel(controller))
                {
                    PlayMenuSound('B');
                    OnNotCancel();
                }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool isCoveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, isCoveredByOtherScreen);
        }

        #endregion

        #region Event Control

        // EventHandler
        protected virtual void OnUp()
        {
            // Skips hidden entries. If every entry is hidden and wrapping is on, this loop never
            // ends. Without wrapping it stops on the last entry, hidden or not, only if that entry
            // is visible.
            do
            {
                // Despite the name, "up" moves toward the end of the list: without wrap it clamps
                // to the last index; with wrap it goes back to 0.
                if (!wrap)
                {
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = menuEntries.Count - 1;
                }
                else
                {
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                }
            } while (menuEntries[selectedEntry].Hidden);

            currentMenuInputHandler = MenuUp;
        }

        // EventHandler
        protected virtual void OnDown()
        {
            // Moves toward index 0. Without wrap it clamps at 0; with wrap, going below 0 jumps to
            // the last entry (Max keeps it at 0 for an empty list, but indexing an empty list
            // still throws).
            do
            {
                if (!wrap)
                {
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = 0;
                }
                else
                {
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = System.Math.Max(menuEntries.Count - 1, 0);
                }
            } while (menuEntries[selectedEntry].Hidden);

            currentMenuInputHandler = MenuDown;
        }

        public void MenuImHappyWithThisOption()
        {
            // Reuses the MenuUp handler, so listeners cannot tell this call from an OnUp move.
            currentMenuInputHandler = MenuUp;
        }

        protected virtual void OnLeft()
        {
            currentMenuInputHandler = MenuLeft;
        }

        protected virtual void OnRight()
        {
            currentMenuInputHandler = MenuRight;
        }

        /// <summary>
        /// This method is called when the user selects the menu entry.
        /// </summary>
        protected abstract void OnSelectEntry(int entryIndex, int controller);

        /// <summary>
        /// This method is called when the user backs out of the menu.
        /// </summary>
        protected virtual void OnCancel()
        {
            currentMenuInputHandler = MenuCancel;
        }

        protected virtual void OnNotCancel()
        {
            currentMenuInputHandler = MenuNotCancel;
        }
        #endregion
    }
}
