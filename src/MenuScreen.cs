/*
 * A base menu screen that keeps each entry's text, its select, left and right handlers, its
 * tooltip and its disabled flag in parallel lists that share one index. Up to four controllers
 * each keep a selected entry index. HandleInput moves these indices, or all four together in
 * lock-step mode, and invokes the entry's handler before the matching virtual hook. Draw stacks
 * the entries downward from m_Position, marks every entry that any controller has selected with a
 * blinking arrow, and scrolls the selected entry's tooltip leftward through a band whose edges
 * fade out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace CymeVan
{
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// All six lists must stay the same length. AddMenuEntry and RemoveMenuEntry update every
        /// list together, so an entry's index is valid in each of them.
        /// </summary>
        protected List<string> menuEntries = new List<string>();

        protected List<EventHandler<MenuInputEventArgs>> Callbacks_OnSelect = new List<EventHandler<MenuInputEventArgs>>();
        protected List<EventHandler<MenuInputEventArgs>> Callbacks_OnLeft = new List<EventHandler<MenuInputEventArgs>>();
        protected List<EventHandler<MenuInputEventArgs>> Callbacks_OnRight = new List<EventHandler<MenuInputEventArgs>>();
        protected List<string> ToolTips = new List<string>();
        protected List<bool> IsDisabled = new List<bool>();

        /// <summary>
        /// One selected index per controller slot 0 to 3, kept within 0 to Count-1 by wrap-around
        /// and by RemoveMenuEntry.
        /// </summary>
        public int[] selectedEntry = new int[4];

        public Vector2 m_Position;
        public Vector2 m_ToolTipPosition;
        public float m_ToolTipWidth;
        public float m_ToolTipTimeMoving;
        /// <summary>
        /// One instance is reused for every handler call, so its fields are overwritten on the next
        /// press.
        /// </summary>
        private MenuInputEventArgs m_MenuInputEventArgs = new MenuInputEventArgs();
        public bool m_ToolTipSpeedIncrease;
        /// <summary>
        /// When true, up and down on any controller move all four selections together. Left, right
        /// and select still use the pressing controller's own index.
        /// </summary>
        public bool m_LockStepAllFourInputs;
        #endregion
        public MenuScreen()
        {
            m_Position = new Vector2(540, 500);
            m_ToolTipPosition = new Vector2(420, 600);
            m_ToolTipWidth = 420;
            m_ToolTipTimeMoving = 0;
            m_ToolTipSpeedIncrease = false;
            TransitionOnTime = TimeSpan.FromSeconds(.2);
            TransitionOffTime = TimeSpan.FromSeconds(.2);
            for (int i = 0; i < 4; i++)
            {
                selectedEntry[i] = 0;
            }
            m_ForceOnSelectEntryCall = false;
            m_LockStepAllFourInputs = true;
        }
        /// <summary>
        /// The title is not drawn; menus draw their own headings.
        /// </summary>
        public MenuScreen(string title) : this()
        {
        }


        /// <summary>
        /// Registers a MenuEntry with the screen.
        /// </summary>
        public int AddMenuEntry(string name)
        {
            return AddMenuEntry(name, null, null, null, "");
        }
        public int AddMenuEntry(string name, EventHandler<MenuInputEventArgs> OnSelect)
        {
            return AddMenuEntry(name, OnSelect, null, null, "");
        }
        public int AddMenuEntry(string name, EventHandler<MenuInputEventArgs> OnSelect, EventHandler<MenuInputEventArgs> OnLeft, EventHandler<MenuInputEventArgs> OnRight)
        {
            return AddMenuEntry(name, OnSelect, OnLeft, OnRight, "");
        }

        /// <summary>
        /// The shorter overloads forward here with null handlers and an empty tooltip. The return
        /// value is the new entry's index, for example 2 after two earlier adds.
        /// </summary>
        public int AddMenuEntry(string name, EventHandler<MenuInputEventArgs> OnSelect, EventHandler<MenuInputEventArgs> OnLeft,EventHandler<MenuInputEventArgs> OnRight, string tooltip)
        {
            menuEntries.Add(name);
            Callbacks_OnSelect.Add(OnSelect);
            Callbacks_OnLeft.Add(OnLeft);
            Callbacks_OnRight.Add(OnRight);
            ToolTips.Add(tooltip);
            IsDisabled.Add(false);

            return menuEntries.Count - 1;
        }
        /// <summary>
        /// Removes the same index from every parallel list, so later entries shift down by one. A
        /// selection past the new end moves to the last entry.
        /// </summary>
        public void RemoveMenuEntry(int index)
        {
            menuEntries.RemoveAt(index);
            Callbacks_OnSelect.RemoveAt(index);
            Callbacks_OnLeft.RemoveAt(index);
            Callbacks_OnRight.RemoveAt(index);
            ToolTips.RemoveAt(index);
            IsDisabled.RemoveAt(index);
            for (int i = 0; i < 4; i++)
            {
                // Only selections past the new end move. Example: with 3 entries and a selection
                // of 2, removing index 0 leaves Count 2, so the selection becomes 1. It falls to 0
                // if the list becomes empty.
                if (selectedEntry[i] >= menuEntries.Count)
                    selectedEntry[i] = Math.Max(menuEntries.Count - 1, 0);
            }
        }
        /// <summary>
        /// This leaves menuEntries untouched. The Count == 0 checks below then make left, right and
        /// select presses return from HandleInput without acting.
        /// </summary>
        public void DeleteAllCallbacks()
        {
            Callbacks_OnSelect.Clear();
            Callbacks_OnLeft.Clear();
            Callbacks_OnRight.Clear();
        }
        protected abstract void OnCancel();
        #region Properties

        public IList<string> MenuEntries
        {
            get { return menuEntries; }
        }
        #endregion
        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // While this flag is set, every input pass calls OnSelectEntry(0, 0) and ignores all
            // other input.
            if (m_ForceOnSelectEntryCall)
            {
                OnSelectEntry(0,0);
                return;
            }

            m_ToolTipSpeedIncrease = false;
            // Holding Y sets a flag that DrawToolTips reads to add the elapsed time three times
            // per frame, so the scroll runs three times as fast.
            if (input.Menu_ButtonYHeld)
            {
                m_ToolTipSpeedIncrease = true;
            }
            for (int i = 0; i < 4; i++)
            {
                int j;
                // Move to the previous menu entry?
                if (input.MenuUp(i))
                {
                    int from = i, to = i;
                    if (m_LockStepAllFourInputs)
                    {
                        from = 0;
                        to = 3;
                    }
                    for (j = from; j <= to; j++)
                    {
                        selectedEntry[j]--;

                        // Wraps to the last entry. Example: with 3 entries, 0 becomes -1 and then
                        // 2.
                        if (selectedEntry[j] < 0)
                            selectedEntry[j] = menuEntries.Count - 1;
                    }

                    // Resets the scroll so the newly selected entry's tooltip starts again at the
                    // right fade boundary.
                    m_ToolTipTimeMoving = 0;
                }

                // Move to the next menu entry?
                if (input.MenuDown(i))
                {
                    int from = i, to = i;
                    if (m_LockStepAllFourInputs)
                    {
                        from = 0;
                        to = 3;
                    }

                    for (j = from; j <= to; j++)
                    {
                        selectedEntry[j]++;

                        if (selectedEntry[j] >= menuEntries.Count)
                            selectedEntry[j] = 0;
                    }
                    m_ToolTipTimeMoving = 0;
                }

                // Move a menu entry to the left?
                if (input.MenuLeft(i))
                {
                    // This return leaves HandleInput entirely, so controllers with a higher index
                    // are not processed this pass.
                    if (Callbacks_OnLeft.Count == 0)
                        return;
                    
                    m_MenuInputEventArgs.controller = i;
                    m_MenuInputEventArgs.menuoptionindex = selectedEntry[i];
                    
                    if (Callbacks_OnLeft[selectedEntry[i]] != null)
                        Callbacks_OnLeft[selectedEntry[i]].Invoke(this, m_MenuInputEventArgs);

                    // The hook runs whether or not the entry has a left handler. The direction is
                    // -1 for left and 1 for right.
                    OnLeftRightPressed(selectedEntry[i], i, -1);
                }

                // Move a menu entry to the right?
                if (input.MenuRight(i))
                {
                    if (Callbacks_OnRight.Count == 0)
                        return;

                    m_MenuInputEventArgs.controller = i;
                    m_MenuInputEventArgs.menuoptionindex = selectedEntry[i];


                    if (Callbacks_OnRight[selectedEntry[i]] != null)
                        Callbacks_OnRight[selectedEntry[i]].Invoke(this, m_MenuInputEventArgs);

                    OnLeftRightPressed(selectedEntry[i], i, 1);
                }

                // Accept or cancel the menu?
                if (input.MenuSelect[i])
                {
                    if (Callbacks_OnSelect.Count == 0)
                        return;

                    m_MenuInputEventArgs.controller = i;
                    m_MenuInputEventArgs.menuoptionindex = selectedEntry[i];

                    if (Callbacks_OnSelect[selectedEntry[i]] != null)
                        Callbacks_OnSelect[selectedEntry[i]].Invoke(this, m_MenuInputEventArgs);

                    OnSelectEntry(selectedEntry[i], i);
                }
                else if (input.MenuCancel[i])
                {
                    // Cancel is checked only when the same controller did not press select this
                    // pass.
                    OnCancel();
                }

            }
        }
        public bool m_ForceOnSelectEntryCall;
        protected virtual void OnLeftRightPressed(int entryIndex, int controller, int direction) { }
        protected virtual void OnSelectEntry(int entryIndex, int controller) { }
        #endregion
        #region Update and Draw


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            int i;

            // Entries stack downward from m_Position, one MenuFont line spacing apart.
            Vector2 position = m_Position;

            // Draw each menu entry in turn.

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend, true);

            for (i = 0; i < menuEntries.Count; i++)
            {
                DrawStringWithDropShadow(menuEntries[i], position, IsDisabled[i]);

                DrawSelectionMarker(i, position);

                position.Y += ScreenManager.MenuFont.LineSpacing;
            }


            DrawToolTips(gameTime);
            ScreenManager.SpriteBatch.End(); 
        }
        public void DrawSelectionMarker(int menuitem, Vector2 position)
        {
            // The marker is hidden while another screen has focus or this screen is transitioning
            // off or hidden.
            if (!IsActive)
                return;
            bool selected = false;
            int j;
            // An entry counts as selected if any of the four slots points at it, so several
            // controllers sharing an entry produce a single marker.
            for (j = 0; j < 4; j++)
            {
                if (menuitem == selectedEntry[j])
                    selected = true;
            }

            if (selected)
            {
                float scale = 1.0f;

                Vector2 arrowPos = new Vector2();
                // Puts the 32-pixel arrow just left of the text: X minus 34 at scale 1.
                arrowPos.X = position.X - 32 * scale - 2;

                arrowPos.Y = position.Y - 16;
                Rectangle rectangle = new Rectangle();
                rectangle.X = 0;
                rectangle.Y = 96;
                rectangle.Width = 32;
                rectangle.Height = 32;

                // Switches between the source cells at x 0 and x 32 each time
                // @global.m_RealTimePassedSinceLaunched advances by 1/12. The remainder modulo 1/6
                // decides which half of the cycle applies.
                float fSwitch = (1f / 12f);
                if (@global.m_RealTimePassedSinceLaunched % (fSwitch * 2f) > fSwitch)
                    rectangle.X = 32;

                Vector2 tmp = new Vector2(0, 0);

                ScreenManager.SpriteBatch.Draw(CBombTI.TI.Texture, arrowPos.ToInt(), rectangle, Color.White, 0.0f, tmp,
                    scale, SpriteEffects.None, 0.1f);

            }
        }
        public void DrawToolTips(GameTime gameTime)
        {
            if (ToolTips.Count > 0)
            {
                int i;
                int controller = -1;
                // The tooltip shown belongs to the first connected gamepad. The variable holds
                // that pad's selected entry index, not a pad number.
                for (i = 0; i < 4; i++)
                {
                    if (GamePad.GetState((PlayerIndex)i).IsConnected)
                    {
                        controller = selectedEntry[i];
                        break;
                    }
                }

                // With no pad connected, nothing is drawn and the scroll time does not advance.
                if (controller == -1)
                    return;

                // ElapsedGameTime.Milliseconds is the millisecond component of the elapsed time,
                // converted here to seconds.
                m_ToolTipTimeMoving += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                if (m_ToolTipSpeedIncrease)
                {
                    m_ToolTipTimeMoving += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                    m_ToolTipTimeMoving += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                }
                Vector2 position = m_ToolTipPosition;

                float fromX = m_ToolTipPosition.X;
                float toX = m_ToolTipPosition.X + m_ToolTipWidth;

                // Example with the defaults: the band runs from 420 to 840, each fade zone is 105
                // wide, and full opacity lies between 525 and 735.
                float alphafadewidth = m_ToolTipWidth / 4f;

                float fadefrom = fromX + alphafadewidth;
                float fadeto = toX - alphafadewidth;

                float speedpersecond = 100;

                string ourString = ToolTips[controller];
                int s = 0;
                int len = ourString.Length;

                // The string starts at the right fade boundary and slides left 100 pixels per
                // second. At 2 seconds it starts at 735 - 200 = 535.
                position.X = fadeto - m_ToolTipTimeMoving * speedpersecond;
                // Skips characters that lie left of the band, moving the pen right by each skipped
                // character's measured width.
                while (true)
                {
                    if (position.X < fromX)
                    {
                        //moving from left to right
                        if (s >= len)
                            break;
                        string tmpastring = ourString.Substring(s, 1);
                        float tmplen = ScreenManager.ToolTipFont.MeasureString(tmpastring).X;
                        position.X += tmplen;
                        s += 1;
                    }
                    else break;

                }
                // Draws one character at a time until the right band edge is reached or the string
                // ends.
                while (position.X < toX)
                {
                    //moving from left to right

                    if (s >= len)
                        break;
                    string astring = ourString.Substring(s, 1);
                    float length = ScreenManager.ToolTipFont.MeasureString(astring).X;

                    float alpha = 255;

                    if (position.X < fadefrom)
                    {
                        // Opacity ramps linearly across the fade zone. At 472.5 the result is 255
                        // × 52.5 / 105 = 127, and at fromX it reaches 0.
                        alpha = (byte)(255 * ((alphafadewidth - (fadefrom - position.X)) / alphafadewidth));
                    }
                    else
                        if (position.X > fadeto)
                        {
                            // Mirrors the left ramp, falling to 0 at toX.
                            alpha = (byte)(255 * ((alphafadewidth - (position.X - fadeto)) / alphafadewidth));
                        }
                        else
                        {
                            alpha = 255;
                        }
                    Color farbe = Color.White;
                    Color farbe2 = Color.Gray;

                    // Normalises to 0 to 1. The gray shadow uses half the text's opacity.
                    alpha /= 255;
                    farbe *= alpha;
                    farbe2 *= alpha / 2;


                    ScreenManager.DrawString(ScreenManager.ToolTipFont, astring, position, farbe, farbe2);
                    position.X += length;
                    s += 1;
                }
                // The whole string has scrolled past the left edge. Setting the time to -105 / 100
                // puts the next start at 735 + 105 = 840, so the text re-enters at the right edge.
                if (position.X < fromX)
                {
                    m_ToolTipTimeMoving = -alphafadewidth / speedpersecond;
                }

            }
            
        }

        public void DrawStringWithDropShadow(string stringtoprint, Vector2 position, bool disabled)
        {
            // Lifts the text by half a line so that the entry's position is its vertical center.
            Vector2 tmp = new Vector2(0, -ScreenManager.MenuFont.LineSpacing / 2);

            Color farbe = new Color(255, 255, 255, 255);
            Color farbe2 = new Color(128, 128, 128, 255);
            
            if (disabled)
            {
                // Disabled entries are drawn in darker gray text with a darker shadow.
                farbe = new Color(128, 128, 128, 255);
                farbe2 = new Color(64, 64, 64, 255);

            }

            // TransitionAlpha returns 255, so this factor is 1 and the colors keep full opacity.
            farbe = farbe * (TransitionAlpha / 255.0f);
            farbe2 = farbe2 * (TransitionAlpha / 255.0f);

            ScreenManager.DrawString(ScreenManager.MenuFont, stringtoprint, position + tmp, farbe, farbe2);
        }
        #endregion
    }
}
