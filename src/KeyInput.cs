/*
 * Polls the keyboard and up to four gamepads, and packs what is pressed into one bitmask per
 * logical controller slot in keys. The previous poll is kept in keysold so that keysDown and
 * keysUp can find edges. Each physical pad feeds two adjacent slots, 2n and 2n+1. How a pad's
 * inputs are split between those slots depends on how many local players CountPlayersOnController
 * finds on the pair. The keyboard fills the slot pair that starts at twice
 * global.m_KeyboardControllerNumber. scanKeys must run once per frame before the query methods,
 * because they compare the last two scans.
 */
using Microsoft.Xna.Framework.Input;

namespace CymeVan
{
    static class KeyInput
    {
        /// <summary>
        /// Matches the four PlayerIndex values polled in scanKeys.
        /// </summary>
        static int MAX_JOYSTICKS = 4;

	    public static bool DEBUG_ISPAUSED = false;
        public static bool DEBUG_DOASTEP = false;

	    public static bool oldF1State = false;
        public static bool oldF2State = false;

        /// <summary>
        /// Indexed by logical slot. scanKeys writes slots 0 to 7 for the pads, so MAX_CONTROLLERS
        /// must be at least 8.
        /// </summary>
        public static uint[] keys = new uint[global.MAX_CONTROLLERS];
        public static uint[] keysold = new uint[global.MAX_CONTROLLERS];

        /// <summary>
        /// Index 0 to 3 corresponds to PlayerIndex.One to Four.
        /// </summary>
        static public GamePadState[] m_CurrentGamePadState = new GamePadState[MAX_JOYSTICKS];
        static public GamePadState[] m_LastGamePadState = new GamePadState[MAX_JOYSTICKS];

	    static public uint[] m_NumPlayersOnController = new uint[MAX_JOYSTICKS];

        static KeyInput()
        {
            for (int i = 0; i < MAX_JOYSTICKS; ++i)
                m_NumPlayersOnController[i] = 0;
        }

        static public int CountPlayersOnController(int controllernum)
        {
		    int i;

		    // Becomes the other slot of the same pad: an even slot gets +1 and an odd slot gets
		    // -1. For example, 4 pairs with 5 and 5 pairs with 4.
		    int EvenControllerNum = controllernum;

		    if(EvenControllerNum % 2 == 0)
		    {
			    EvenControllerNum++;
		    }
		    else
		    {
			    EvenControllerNum--;
		    }

		    int foundcounter = 0;

		    // Counts the players on this machine that use either this slot or its partner. With
		    // local players on slots 4 and 5, the call returns 2 for both slots, so they share the
		    // pad. With only slot 5 used, it returns 1 for slot 4 as well.
		    for(i = 0; i < global.MAX_PLAYERS; i++)
		    {
			    if(global.m_ActiveGameInfo.m_Players[i]!=null)
			    {
				    if(global.m_ActiveGameInfo.m_Players[i].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber &&
					    global.m_ActiveGameInfo.m_Players[i].m_ControllerNum == (uint)controllernum)
				    {
					    foundcounter++;
				    }

				    if(global.m_ActiveGameInfo.m_Players[i].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber &&
					    global.m_ActiveGameInfo.m_Players[i].m_ControllerNum == (uint)EvenControllerNum)
				    {
					    foundcounter++;
				    }
			    }

		    }

		    return foundcounter;
        }

        public static void scanKeys()
        {
             KeyboardState ks = Keyboard.GetState();

             for (int i = 0; i < MAX_JOYSTICKS; ++i)
             {
                 // Saves the previous poll before overwriting it, so each pad has one frame of
                 // history.
                 m_LastGamePadState[i] = m_CurrentGamePadState[i];
             }

             m_CurrentGamePadState[0] = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
             m_CurrentGamePadState[1] = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.Two);
             m_CurrentGamePadState[2] = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.Three);
             m_CurrentGamePadState[3] = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.Four);

            for (int i = 0; i < global.MAX_CONTROLLERS; ++i)
            {
                // Keeps last frame's bits for edge detection.
                keysold[i] = keys[i];
                // Clears the slot so bits show only what is held this frame. Without the clear,
                // released inputs would stay set.
                keys[i] = 0x0000;
            }

            int keyboardcontrollernum = global.m_KeyboardControllerNumber;

            // The keyboard serves two slots, 2k and 2k+1. For example, a keyboard controller
            // number of 1 writes slots 2 and 3. 2k+1 must stay below MAX_CONTROLLERS.
            keyboardcontrollernum *= 2;

            if (ks.IsKeyDown(Keys.Enter))
                keys[keyboardcontrollernum] |= 0x4000;

            if (ks.IsKeyDown(Keys.D1))
                keys[keyboardcontrollernum] |= 0x0008;

            if (ks.IsKeyDown(Keys.Right))
                keys[keyboardcontrollernum] |= 0x0010;

            if (ks.IsKeyDown(Keys.Left))
                keys[keyboardcontrollernum] |= 0x0020;

            if (ks.IsKeyDown(Keys.Up))
                keys[keyboardcontrollernum] |= 0x0040;

            if (ks.IsKeyDown(Keys.Down))
                keys[keyboardcontrollernum] |= 0x0080;

            // A sets both 0x4000, the bit Enter also sets, and 0x0002 on the next check.
            if (ks.IsKeyDown(Keys.A))
                keys[keyboardcontrollernum] |= 0x4000;

            if (ks.IsKeyDown(Keys.A))
                keys[keyboardcontrollernum] |= 0x0002;

            if (ks.IsKeyDown(Keys.S))
                keys[keyboardcontrollernum] |= 0x0800;

            //////////////////////////////////////////////////////////////////////////////////////////////

            if (ks.IsKeyDown(Keys.D2))
                keys[keyboardcontrollernum + 1] |= 0x0008;

            // The second keyboard player uses I, J, K and L for up, left, down and right, Z for
            // 0x0002 and X for 0x0800, mirroring the arrows and A/S above.
            if (ks.IsKeyDown(Keys.I))
                keys[keyboardcontrollernum + 1] |= 0x0040;

            if (ks.IsKeyDown(Keys.J))
                keys[keyboardcontrollernum + 1] |= 0x0020;

            if (ks.IsKeyDown(Keys.K))
                keys[keyboardcontrollernum + 1] |= 0x0080;

            if (ks.IsKeyDown(Keys.L))
                keys[keyboardcontrollernum + 1] |= 0x0010;

            if (ks.IsKeyDown(Keys.Z))
                keys[keyboardcontrollernum + 1] |= 0x0002;

            if (ks.IsKeyDown(Keys.X))
                keys[keyboardcontrollernum + 1] |= 0x0800;

            //////////////////////////////////////////////////////////////////

            if (ks.IsKeyDown(Keys.D3))
                keys[2] |= 0x0008;

            // D3 and D4 write the fixed slots 2 and 3, not slots relative to the keyboard
            // controller number.
            if (ks.IsKeyDown(Keys.D4))
                keys[3] |= 0x0008;

            ///////////////////////// joysticks/////////////////////////////////


            for(int i = 0; i < 8; ++i)
            {
                // Two slots per pad. For example, slot 5 reads pad 2 (PlayerIndex.Three) and is
                // the odd half of that pair.
                int controllerbase = i/2;

                // A disconnected pad adds nothing, so any bits from the keyboard remain.
                if (m_CurrentGamePadState[controllerbase].IsConnected)
                {

                    // Back for the even slot and Start for the odd slot both set 0x0008, giving
                    // each of two players on one pad a separate button for that bit.
                    if (i % 2 == 0)
                    {
                        if (m_CurrentGamePadState[controllerbase].Buttons.Back == ButtonState.Pressed)
                        {
                            keys[i] |= 0x0008;
                        }
                    }
                    else
                    {
                        if (m_CurrentGamePadState[controllerbase].Buttons.Start == ButtonState.Pressed)
                        {
                            keys[i] |= 0x0008;
                        }
                    }

                    // A sets 0x4000 on both slots of the pad, whatever the player count.
                    if (m_CurrentGamePadState[controllerbase].Buttons.A == ButtonState.Pressed)
                        keys[i] |= 0x4000;

                    // Direction bits need a deflection beyond 0.40. The right-stick-only bits
                    // below trigger at the lower 0.30. For example, right stick X = 0.35 sets
                    // 0x8000 but not 0x0010.
                    const float ANALOGACT = 0.40f;
                    const float ANALOGACTC = 0.30f;

                    // With a count of 0 or more than 2, only the Back/Start and A bits above are
                    // produced.
                    int NumPlayersOnController = CountPlayersOnController(i);

                    // One player owns the whole pad. The D-pad and both sticks all drive the same
                    // four direction bits, shoulders and A set 0x0002, and triggers, B, X and Y
                    // set 0x0800.
                    if (NumPlayersOnController == 1)
                    {
                        if (m_CurrentGamePadState[controllerbase].DPad.Up == ButtonState.Pressed)
                            keys[i] |= 0x0040;
                        if (m_CurrentGamePadState[controllerbase].DPad.Down == ButtonState.Pressed)
                            keys[i] |= 0x0080;
                        if (m_CurrentGamePadState[controllerbase].DPad.Left == ButtonState.Pressed)
                            keys[i] |= 0x0020;
                        if (m_CurrentGamePadState[controllerbase].DPad.Right == ButtonState.Pressed)
                            keys[i] |= 0x0010;

                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.Y > ANALOGACT)
                            keys[i] |= 0x0040;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.Y < -ANALOGACT)
                            keys[i] |= 0x0080;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.X < -ANALOGACT)
                            keys[i] |= 0x0020;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.X > ANALOGACT)
                            keys[i] |= 0x0010;

                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y > ANALOGACT)
                            keys[i] |= 0x0040;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y < -ANALOGACT)
                            keys[i] |= 0x0080;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X < -ANALOGACT)
                            keys[i] |= 0x0020;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X > ANALOGACT)
                            keys[i] |= 0x0010;

                        // These four bits (0x8000 to 0x40000) are produced only in single-player
                        // mode, from the right stick at the lower threshold.
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y > ANALOGACTC)
                            keys[i] |= 0x00020000;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y < -ANALOGACTC)
                            keys[i] |= 0x00040000;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X < -ANALOGACTC)
                            keys[i] |= 0x00010000;
                        if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X > ANALOGACTC)
                            keys[i] |= 0x00008000;

                        if (m_CurrentGamePadState[controllerbase].Buttons.LeftShoulder == ButtonState.Pressed)
                            keys[i] |= 0x0002;
                        if (m_CurrentGamePadState[controllerbase].Triggers.Left > ANALOGACT)
                            keys[i] |= 0x0800;


                        if (m_CurrentGamePadState[controllerbase].Buttons.RightShoulder == ButtonState.Pressed)
                            keys[i] |= 0x0002;
                        if (m_CurrentGamePadState[controllerbase].Triggers.Right > ANALOGACT)
                            keys[i] |= 0x0800;

                        if (m_CurrentGamePadState[controllerbase].Buttons.A == ButtonState.Pressed)
                            keys[i] |= 0x0002;
                        if (m_CurrentGamePadState[controllerbase].Buttons.B == ButtonState.Pressed)
                            keys[i] |= 0x0800;
                        if (m_CurrentGamePadState[controllerbase].Buttons.X == ButtonState.Pressed)
                            keys[i] |= 0x0800;
                        if (m_CurrentGamePadState[controllerbase].Buttons.Y == ButtonState.Pressed)
                            keys[i] |= 0x0800;
                    }
                    else if (NumPlayersOnController == 2)
                    {
                        //this is player one in an even/odd setup

                        if (i % 2 == 0)
                        {
                            // The even slot gets the left half of the pad: D-pad, left stick, left
                            // shoulder and left trigger.
                            if (m_CurrentGamePadState[controllerbase].DPad.Up == ButtonState.Pressed)
                                keys[i] |= 0x0040;
                            if (m_CurrentGamePadState[controllerbase].DPad.Down == ButtonState.Pressed)
                                keys[i] |= 0x0080;
                            if (m_CurrentGamePadState[controllerbase].DPad.Left == ButtonState.Pressed)
                                keys[i] |= 0x0020;
                            if (m_CurrentGamePadState[controllerbase].DPad.Right == ButtonState.Pressed)
                                keys[i] |= 0x0010;


                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.Y > ANALOGACT)
                                keys[i] |= 0x0040;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.Y < -ANALOGACT)
                                keys[i] |= 0x0080;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.X < -ANALOGACT)
                                keys[i] |= 0x0020;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Left.X > ANALOGACT)
                                keys[i] |= 0x0010;

                            if (m_CurrentGamePadState[controllerbase].Buttons.LeftShoulder == ButtonState.Pressed)
                                keys[i] |= 0x0002;
                            if (m_CurrentGamePadState[controllerbase].Triggers.Left > ANALOGACT)
                                keys[i] |= 0x0800;
                        }
                        else if (i % 2 == 1)
                        //this is player two in an even/odd setup
                        {
                            // The odd slot uses the face buttons as directions (Y up, A down, X
                            // left, B right), plus the right stick, right shoulder and right
                            // trigger. Because of the shared check above, A here also sets 0x4000.
                            if (m_CurrentGamePadState[controllerbase].Buttons.Y == ButtonState.Pressed)
                                keys[i] |= 0x0040;
                            if (m_CurrentGamePadState[controllerbase].Buttons.A == ButtonState.Pressed)
                                keys[i] |= 0x0080;
                            if (m_CurrentGamePadState[controllerbase].Buttons.X == ButtonState.Pressed)
                                keys[i] |= 0x0020;
                            if (m_CurrentGamePadState[controllerbase].Buttons.B == ButtonState.Pressed)
                                keys[i] |= 0x0010;

                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y > ANALOGACT)
                                keys[i] |= 0x0040;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.Y < -ANALOGACT)
                                keys[i] |= 0x0080;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X < -ANALOGACT)
                                keys[i] |= 0x0020;
                            if (m_CurrentGamePadState[controllerbase].ThumbSticks.Right.X > ANALOGACT)
                                keys[i] |= 0x0010;

                            if (m_CurrentGamePadState[controllerbase].Buttons.RightShoulder == ButtonState.Pressed)
                                keys[i] |= 0x0002;
                            if (m_CurrentGamePadState[controllerbase].Triggers.Right > ANALOGACT)
                                keys[i] |= 0x0800;
                        }
                    }
                }
            }
        }

        public static uint keysHeld()
        {
            // The parameterless overloads all query slot 0.
            return KeyInput.keysHeld(0);
        }

        public static uint keysHeld(int controller)
        {
            // Bits as of the most recent scanKeys call.
            return keys[controller];
        }

        public static uint keysDown()
        {
            return KeyInput.keysDown(0);
        }

        public static uint keysDown(int controller)
        {
            // Newly pressed: bits that changed and are now set. For example, keys 0x0050 and
            // keysold 0x0010 give an XOR of 0x0040, and 0x0040 & 0x0050 = 0x0040.
            return (keys[controller] ^ keysold[controller]) & keys[controller];
        }

        public static uint keysUp()
        {
            return KeyInput.keysUp(0);
        }

        public static uint keysUp(int controller)
        {
            // Newly released: bits that changed and are now clear. For example, keysold 0x0050 and
            // keys 0x0010 give an XOR of 0x0040, and 0x0040 & ~0x0010 = 0x0040.
            return (keys[controller] ^ keysold[controller]) & ~keys[controller];
        }
    }
}
