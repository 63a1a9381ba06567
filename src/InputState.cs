/*
 * Turns keyboard and four-gamepad polling into per-frame menu events. Update must run once per
 * frame before any query: it moves the current snapshots into the last ones and then polls fresh
 * ones, and every edge test compares those two snapshots. Button properties report new presses per
 * controller slot in one shared bool array, and keyboard keys are credited to the slot held in
 * m_KeyboardMimic. Direction queries add autorepeat: a held direction first repeats after
 * m_DefaultHeldThreshhold, then at halving intervals down to a floor of 0.1, timed by
 * @global.m_RealTimePassedSinceLaunched.
 */
namespace CymeVan
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    public class InputState
    {
        /// <summary>
        /// Single result buffer reused by every bool[] property. Each get clears it, refills it and
        /// returns the same instance, so a caller that keeps one result sees it overwritten by the
        /// next read of any of these properties. Indexed by controller slot 0 to 3.
        /// </summary>
        private bool[] m_Pressed = new bool[4];
        public int m_KeyboardMimic = @global.m_KeyboardControllerNumber;

        /// <summary>
        /// Each new direction press resets that direction's interval to this value before the
        /// interval starts halving.
        /// </summary>
        public float m_DefaultHeldThreshhold = 0.5f; // time in seconds after first autorepeat

        public KeyboardState CurrentKeyboardState;
        /// <summary>
        /// Indexed by controller slot, where slots 0 to 3 are filled from PlayerIndex One to Four
        /// in Update.
        /// </summary>
        public GamePadState[] CurrentGamePadState = new GamePadState[4];

        /// <summary>
        /// Previous frame's snapshots, written by Update. A press counts as new only when the
        /// Current state is down and the Last state is up.
        /// </summary>
        public KeyboardState LastKeyboardState;
        public GamePadState[] LastGamePadState = new GamePadState[4];

        /// <summary>
        /// Indexed [controller, (int)dir]. Holds the time of the last new press or autorepeat tick,
        /// which is compared with the current time to decide when the next tick is due.
        /// </summary>
        public double[,] m_LastTimeButtonPressed = new double[4,4];
        /// <summary>
        /// Interval that must pass after m_LastTimeButtonPressed before the next autorepeat tick.
        /// Both arrays start at zero, so before any new press is seen, a direction that is already
        /// held passes the timing test and repeats at the 0.1 floor.
        /// </summary>
        public double[,] m_NextAutorepeatTimeLeft = new double[4,4];

        /// <summary>
        /// Second index into the autorepeat arrays; its four values, 0 to 3, fit that dimension.
        /// </summary>
        private enum dir
        {
            up,
            down,
            left,
            right
        }
        /// <summary>
        /// True for one up step on the given slot: on a new press of D-pad up, on the left stick
        /// passing 0.5 upward, or on keyboard Up when the slot is m_KeyboardMimic, and again on
        /// each autorepeat tick while held.
        /// </summary>
        public bool MenuUp(int controller)
        {
            bool arrrggghhhh = false;

            arrrggghhhh = CheckDirectionKeyState(controller, (int)dir.up, Keys.Up);
            return (arrrggghhhh);
        }

        /// <summary>
        /// Down counterpart of MenuUp, with the stick passing -0.5 on Y.
        /// </summary>
        public bool MenuDown(int controller)
        {
            bool arrrggghhhh = false;

            arrrggghhhh = CheckDirectionKeyState(controller, (int)dir.down, Keys.Down);
            return (arrrggghhhh);
        }

        /// <summary>
        /// Left counterpart of MenuUp, with the stick passing -0.5 on X.
        /// </summary>
        public bool MenuLeft(int controller)
        {
            bool arrrggghhhh = false;

            arrrggghhhh = CheckDirectionKeyState(controller, (int)dir.left, Keys.Left);
            return (arrrggghhhh);
        }

        /// <summary>
        /// Right counterpart of MenuUp, with the stick passing 0.5 on X.
        /// </summary>
        public bool MenuRight(int controller)
        {
            bool arrrggghhhh = false;

            arrrggghhhh = CheckDirectionKeyState(controller, (int)dir.right, Keys.Right);
            return (arrrggghhhh);
        }

        /// <summary>
        /// New selection press per slot. Space, Enter or the A key mark the keyboard slot, and A or
        /// Start marks each gamepad's own slot. Start also drives PauseGame, so one Start press is
        /// reported by both.
        /// </summary>
        public bool[] MenuSelect
        {
            get
            {
                // Clearing comes first because the shared buffer still holds whatever the previous
                // property read left in it.
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if(IsNewKeyPress(Keys.Space) ||
                    IsNewKeyPress(Keys.Enter) ||
                    IsNewKeyPress(Keys.A))
                {
                    // A keyboard press and a gamepad press on the same slot both land in this one
                    // entry and cannot be told apart.
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    // treat A or Start on a gamepad as selection keys.
                    if ((CurrentGamePadState[i].Buttons.A == ButtonState.Pressed &&
                         LastGamePadState[i].Buttons.A == ButtonState.Released) ||
                        (CurrentGamePadState[i].Buttons.Start == ButtonState.Pressed &&
                         LastGamePadState[i].Buttons.Start == ButtonState.Released))
                    {
                        m_Pressed[i] = true;
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New Y press per slot, from the Y key on the keyboard slot or the Y button on each
        /// gamepad.
        /// </summary>
        public bool[] Menu_ButtonY
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if(IsNewKeyPress(Keys.Y))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.Y == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.Y == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New X press per slot, from the X key on the keyboard slot or the X button on each
        /// gamepad.
        /// </summary>
        public bool[] Menu_ButtonX
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.X))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.X == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.X == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New left-shoulder press per slot, with the N key used for the keyboard slot.
        /// </summary>
        public bool[] Menu_ButtonLB
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.N))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.LeftShoulder == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New right-shoulder press per slot, with the M key used for the keyboard slot.
        /// </summary>
        public bool[] Menu_ButtonRB
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.M))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.RightShoulder == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.RightShoulder == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New left-trigger pull per slot, with the J key used for the keyboard slot.
        /// </summary>
        public bool[] Menu_ButtonLT
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.J))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    // A trigger counts once it crosses 0.5: it must be above 0.5 now and below it
                    // last frame. So a last value of exactly 0.5 followed by 0.8 reports nothing.
                    if (CurrentGamePadState[i].Triggers.Left > 0.5f)
                    {
                        if (LastGamePadState[i].Triggers.Left < 0.5f)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// New right-trigger pull per slot, with the K key used for the keyboard slot; it uses the
        /// same 0.5 crossing rule as the left trigger.
        /// </summary>
        public bool[] Menu_ButtonRT
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.K))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Triggers.Right > 0.5f)
                    {
                        if (LastGamePadState[i].Triggers.Right < 0.5f)
                        {
                            m_Pressed[i] = true;
                        }
                    }

                }

                return (m_Pressed);
            }
        }

        /// <summary>
        /// Level check, not an edge check: true on every frame that the Y key or any gamepad's Y
        /// button is down. It names no slot and leaves m_Pressed untouched.
        /// </summary>
        public bool Menu_ButtonYHeld
        {
            get
            {
                bool ret = false;

                ret = CurrentKeyboardState.IsKeyDown(Keys.Y);

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.Y == ButtonState.Pressed)
                    {
                        ret = true;
                    }
                }

                return (ret);
            }
        }
        /// <summary>
        /// New cancel press per slot, from Escape on the keyboard slot or B on each gamepad. Escape
        /// also drives PauseGame, so a single Escape press is reported by both.
        /// </summary>
        public bool[] MenuCancel
        {
            get
            {

                for (int i = 0; i < 4; i++)
                {
                    m_Pressed[i] = false;
                }

                if (IsNewKeyPress(Keys.Escape))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.B == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.B == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);
            }
        }


        /// <summary>
        /// New pause press per slot, from Escape on the keyboard slot or Start on each gamepad.
        /// </summary>
        public bool[] PauseGame
        {
            get
            {
                for(int i=0; i<4; i++)
                {
                    m_Pressed[i] = false;
                }
                
                if(IsNewKeyPress(Keys.Escape))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.Start == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.Start == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);

            }
        }

        /// <summary>
        /// New Back press per slot, with Tab used for the keyboard slot.
        /// </summary>
        public bool[] ButtonBackPressed
        {
            get
            {   
                for(int i=0; i<4; i++)
                {
                    m_Pressed[i] = false;
                }
           
                if(IsNewKeyPress(Keys.Tab))
                {
                    m_Pressed[m_KeyboardMimic] = true;
                }

                for (int i = 0; i < 4; i++)
                {
                    if (CurrentGamePadState[i].Buttons.Back == ButtonState.Pressed)
                    {
                        if (LastGamePadState[i].Buttons.Back == ButtonState.Released)
                        {
                            m_Pressed[i] = true;
                        }
                    }
                }

                return (m_Pressed);

            }
        }

        /// <summary>
        /// Copying Current into Last before polling is what makes the edge tests work. If this runs
        /// twice before the queries, the second call moves the first poll into Last, so a press
        /// seen by that poll no longer counts as new.
        /// </summary>
        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState[0] = CurrentGamePadState[0];
            LastGamePadState[1] = CurrentGamePadState[1];
            LastGamePadState[2] = CurrentGamePadState[2];
            LastGamePadState[3] = CurrentGamePadState[3];

            CurrentKeyboardState = Keyboard.GetState();
            CurrentGamePadState[0] = GamePad.GetState(PlayerIndex.One);
            CurrentGamePadState[1] = GamePad.GetState(PlayerIndex.Two);
            CurrentGamePadState[2] = GamePad.GetState(PlayerIndex.Three);
            CurrentGamePadState[3] = GamePad.GetState(PlayerIndex.Four);
        }

        /// <summary>
        /// True only on the frame a key goes from up to down; holding the key gives false on later
        /// frames.
        /// </summary>
        private bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key) &&
                    LastKeyboardState.IsKeyUp(key));
        }

        /// <summary>
        /// Shared by the four direction queries. It first detects a new press, then separately
        /// checks whether the autorepeat interval has run out while the direction is still held.
        /// Either path makes it return true and updates the [controller, direction] timers. The
        /// controller must be 0 to 3, because it always indexes the timer arrays.
        /// </summary>
        private bool CheckDirectionKeyState(int controller, int direction, Keys key)
        {
            bool ret = false;
            // Stick deflection past which a direction counts. Crossing it outward is a new press,
            // and staying beyond it counts as held.
            float ThumbStickTolerance = 0.5f;
            bool newPress = false;

            // A keyboard press counts only for the mimic slot. If the key is not newly pressed,
            // even on that slot, the gamepad of the same slot is still checked below.
            if ((controller == m_KeyboardMimic) && IsNewKeyPress(key))
            {
                newPress = true;
            }
            else
            {
                GamePadState current = CurrentGamePadState[controller];
                GamePadState last = LastGamePadState[controller];

                // The key also selects which gamepad direction to test, so a key other than the
                // four arrows never finds a gamepad press.
                if (key == Keys.Up)
                {
                    if ((current.DPad.Up == ButtonState.Pressed &&
                         last.DPad.Up == ButtonState.Released) ||
                        (current.ThumbSticks.Left.Y > ThumbStickTolerance &&
                         last.ThumbSticks.Left.Y <= ThumbStickTolerance))
                    {
                        newPress = true;
                    }
                }

                if (key == Keys.Down)
                {
                    if ((current.DPad.Down == ButtonState.Pressed &&
                         last.DPad.Down == ButtonState.Released) ||
                        (current.ThumbSticks.Left.Y < -ThumbStickTolerance &&
                         last.ThumbSticks.Left.Y >= -ThumbStickTolerance))
                    {
                        newPress = true;
                    }
                }

                if (key == Keys.Left)
                {
                    if ((current.DPad.Left == ButtonState.Pressed &&
                         last.DPad.Left == ButtonState.Released) ||
                        (current.ThumbSticks.Left.X < -ThumbStickTolerance &&
                         last.ThumbSticks.Left.X >= -ThumbStickTolerance))
                    {
                        newPress = true;
                    }
                }

                if (key == Keys.Right)
                {
                    if ((current.DPad.Right == ButtonState.Pressed &&
                         last.DPad.Right == ButtonState.Released) ||
                        (current.ThumbSticks.Left.X > ThumbStickTolerance &&
                         last.ThumbSticks.Left.X <= ThumbStickTolerance))
                    {
                        newPress = true;
                    }
                }
            }

            if (newPress)
            {
                ret = true;

                // A new press restarts the timing, so the first repeat waits the full default
                // interval.
                m_LastTimeButtonPressed[controller, direction] = @global.m_RealTimePassedSinceLaunched;
                m_NextAutorepeatTimeLeft[controller, direction] = m_DefaultHeldThreshhold;
            }

            // On a new-press frame the elapsed time is zero, so this test cannot fire as well.
            // Example: a press at t = 10 while the direction stays held gives ticks at the first
            // calls after 10.5, then after 0.25 more, then after 0.125 more. The interval then
            // halves to 0.0625, is raised to the 0.1 floor, and stays there.
            if((@global.m_RealTimePassedSinceLaunched - m_LastTimeButtonPressed[controller, direction]) >
                m_NextAutorepeatTimeLeft[controller, direction])
            {
                bool held = false;
                GamePadState current = CurrentGamePadState[controller];

                // Held uses levels, not edges: for the mimic slot the key being down is enough;
                // otherwise the D-pad or stick of that slot is read.
                if ((controller == m_KeyboardMimic) && CurrentKeyboardState.IsKeyDown(key))
                {
                    held = true;
                }
                else if (key == Keys.Up)
                {
                    held = current.DPad.Up == ButtonState.Pressed ||
                           current.ThumbSticks.Left.Y > ThumbStickTolerance;
                }
                else if (key == Keys.Down)
                {
                    held = current.DPad.Down == ButtonState.Pressed ||
                           current.ThumbSticks.Left.Y < -ThumbStickTolerance;
                }
                else if (key == Keys.Left)
                {
                    held = current.DPad.Left == ButtonState.Pressed ||
                           current.ThumbSticks.Left.X < -ThumbStickTolerance;
                }
                else if (key == Keys.Right)
                {
                    held = current.DPad.Right == ButtonState.Pressed ||
                           current.ThumbSticks.Left.X > ThumbStickTolerance;
                }

                if (held)
                {
                    ret = true;
                    m_LastTimeButtonPressed[controller, direction] = @global.m_RealTimePassedSinceLaunched;
                    // Each tick restarts the clock and halves the interval, so a longer hold
                    // repeats faster until the floor.
                    m_NextAutorepeatTimeLeft[controller, direction] *= 0.5f;

                    if(m_NextAutorepeatTimeLeft[controller, direction] < 0.1f)
                    {
                        m_NextAutorepeatTimeLeft[controller, direction] = 0.1f;
                    }
                }
            }

            return (ret);

        }
    }
}
