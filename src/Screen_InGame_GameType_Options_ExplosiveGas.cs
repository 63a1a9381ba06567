/*
 * Lets the player edit the shared match settings held in global.m_ActiveGameInfo, as a menu
 * screen. The constructor adds one menu entry per setting and keeps the index each one gets. Each
 * input handler changes one setting, wraps or clamps it to its range, and then calls
 * SetupGameParameters. SetupGameParameters rewrites every entry's label from the current settings
 * and then calls GameTypes.Setup. Draw paints the background and header and sets the entry
 * position before the base menu draws the entries; cancel closes the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace CymeVan
{
    class Screen_InGame_GameType_Options_ExplosiveGas : MenuScreen
    {
        /// <summary>
        /// Countdown in milliseconds before the screen closes itself. Update only counts it down
        /// while it is above zero and exits once it reaches zero or below.
        /// </summary>
        int m_TimeBeforeWeExitScreen = 0;

        /// <summary>
        /// Positions returned by AddMenuEntry, which SetupGameParameters uses to overwrite labels.
        /// They stay -1 until the constructor assigns them.
        /// </summary>
        int m_MapNameIndex = -1;
        int m_TimeLimitIndex = -1;
        int m_TimeoutTypeIndex = -1;
        int m_AfterLifeIndex = -1;
        int m_GasTrailsIndex = -1;
        int m_DropPowerupsIndex = -1;
        int m_BlockDensityIndex = -1;
        int m_TeamModeIndex = -1;
        int m_PacketFreqIndex = -1;

        public Screen_InGame_GameType_Options_ExplosiveGas()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.0);

            m_Position.X = 470;
            m_Position.Y = 200;

            // The arguments are the label, the handler for a plain press, the left handler, the
            // right handler and, on later entries, a help text. Map, timeout, block density and
            // packet rate pass null for the press handler, so only left and right change them.
            m_MapNameIndex = AddMenuEntry("Map: Two Floors", null, new EventHandler<MenuInputEventArgs>(ChangeMapPressedLeft), new EventHandler<MenuInputEventArgs>(ChangeMapPressedRight));
            m_TimeLimitIndex = AddMenuEntry("Timeout", null, new EventHandler<MenuInputEventArgs>(TimeLimitPressedLeft), new EventHandler<MenuInputEventArgs>(TimeLimitPressedRight), "Choose how much time you have before the timeout bombs start dropping.");
            // A plain press uses the right-hand handler, so selecting this entry cycles forward
            // through the timeout types.
            m_TimeoutTypeIndex = AddMenuEntry("Timeout Type: xxx", new EventHandler<MenuInputEventArgs>(TimeoutTypePressedRight), new EventHandler<MenuInputEventArgs>(TimeoutTypePressedLeft), new EventHandler<MenuInputEventArgs>(TimeoutTypePressedRight), "Choose what will appear to cause havok when time runs out.");
            // The same toggle handler is wired to press, left and right, so any of the three flips
            // the setting. Gas Trails, Drop Powerups and Team Mode work the same way.
            m_AfterLifeIndex = AddMenuEntry("Afterlife: On", new EventHandler<MenuInputEventArgs>(AfterLifePressed), new EventHandler<MenuInputEventArgs>(AfterLifePressed), new EventHandler<MenuInputEventArgs>(AfterLifePressed), "Afterlife will allow players to return as ghosts once dead.  As ghosts they can accumulate gas and let it go into a large cloud.  Note: AIs don't do this.");
            m_GasTrailsIndex = AddMenuEntry("Gas Trails: On", new EventHandler<MenuInputEventArgs>(GasTrailsPressed), new EventHandler<MenuInputEventArgs>(GasTrailsPressed), new EventHandler<MenuInputEventArgs>(GasTrailsPressed), "Players can hold down their bomb drop button to start emptying the bottle onto the ground leaving a trail of gas that will ignite if hit by flames.  This trail will burn for a few seconds once ignited.  The more powerful your bombs the more gas you can drop.");
            m_DropPowerupsIndex = AddMenuEntry("Drop Powerups: On", new EventHandler<MenuInputEventArgs>(DropPowerupsPressed), new EventHandler<MenuInputEventArgs>(DropPowerupsPressed), new EventHandler<MenuInputEventArgs>(DropPowerupsPressed), "Powerups will fall off of players as they run around on fire.");
            m_BlockDensityIndex = AddMenuEntry("Block Density: x", null, new EventHandler<MenuInputEventArgs>(BlockDensityPressedLeft), new EventHandler<MenuInputEventArgs>(BlockDensityPressedRight), "Change the number of destructable blocks.");
            m_TeamModeIndex = AddMenuEntry("Team Mode: x", new EventHandler<MenuInputEventArgs>(TeamModePressed), new EventHandler<MenuInputEventArgs>(TeamModePressed), new EventHandler<MenuInputEventArgs>(TeamModePressed), "Set players on up to 8 different teams.");
            m_PacketFreqIndex = AddMenuEntry("Packet/Second: x", null, new EventHandler<MenuInputEventArgs>(PacketFreqLeftPressed), new EventHandler<MenuInputEventArgs>(PacketFreqRightPressed), "Advanced Option: Change how often movement packets get sent on the network.");

            // This must follow every AddMenuEntry call, because it writes labels through all the
            // stored indices and so replaces the initial label text.
            SetupGameParameters();
        }

        public override void LoadContent()
        {
            
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (m_TimeBeforeWeExitScreen > 0)
            {
                // ElapsedGameTime.Milliseconds is only the millisecond part of the TimeSpan (0 to
                // 999), not its total.
                m_TimeBeforeWeExitScreen -= gameTime.ElapsedGameTime.Milliseconds;
                if (m_TimeBeforeWeExitScreen <= 0)
                {
                    this.ExitScreen();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void ChangeMapPressedLeft(object sender, EventArgs e)
        {
            // The chosen map is stored per game type, indexed by the cast of m_GameType. It wraps
            // downward: with 5 levels, 0 becomes -1 and then 4.
            global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]--;
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] < 0)
            {
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = global.QueryNumLevels() - 1;
            }

            SetupGameParameters();
        }

        void ChangeMapPressedRight(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]++;
            // This wraps upward: with 5 levels, 4 becomes 5, which is above 4, so it resets to 0.
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] > global.QueryNumLevels() - 1)
            {
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 0;
            }

            SetupGameParameters();
        }

        void TimeLimitPressedLeft(object sender, EventArgs e)
        {
            // The timeout moves in 30-second steps over 0 to 180. Going left from 0 gives -30,
            // which wraps to 180. A value of 0 is shown as "None".
            global.m_ActiveGameInfo.m_TimeLimit-=30;
            if (global.m_ActiveGameInfo.m_TimeLimit < 0)
            {
                global.m_ActiveGameInfo.m_TimeLimit = 180;
            }

            SetupGameParameters();
        }

        void TimeLimitPressedRight(object sender, EventArgs e)
        {
            // Going right from 180 gives 210, which wraps to 0 ("None").
            global.m_ActiveGameInfo.m_TimeLimit+=30;
            if (global.m_ActiveGameInfo.m_TimeLimit > 180)
            {
                global.m_ActiveGameInfo.m_TimeLimit = 0;
            }

            SetupGameParameters();
        }

        void AfterLifePressed(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_GhostModeOn)
            {
                global.m_ActiveGameInfo.m_GhostModeOn = false;
            }
            else
            {
                global.m_ActiveGameInfo.m_GhostModeOn = true;
            }
            SetupGameParameters();
        }

        void GasTrailsPressed(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_FluidModeOn)
            {
                global.m_ActiveGameInfo.m_FluidModeOn = false;
            }
            else
            {
                global.m_ActiveGameInfo.m_FluidModeOn = true;
            }
            SetupGameParameters();
        }

        void DropPowerupsPressed(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_DropPowerupsOn)
            {
                global.m_ActiveGameInfo.m_DropPowerupsOn = false;
            }
            else
            {
                global.m_ActiveGameInfo.m_DropPowerupsOn = true;
            }
            SetupGameParameters();
        }

        void TimeoutTypePressedLeft(object sender, EventArgs e)
        {
            // The wrap treats BombsGas as the lowest enum value and Gas as the highest, so cycling
            // depends on the declared order of TimeoutType.
            global.m_ActiveGameInfo.m_TimeoutType--;
            if (global.m_ActiveGameInfo.m_TimeoutType < TimeoutType.BombsGas)
            {
                global.m_ActiveGameInfo.m_TimeoutType = TimeoutType.Gas;
            }

            SetupGameParameters();

        }

        void TimeoutTypePressedRight(object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_TimeoutType++;
            if (global.m_ActiveGameInfo.m_TimeoutType > TimeoutType.Gas)
            {
                global.m_ActiveGameInfo.m_TimeoutType = TimeoutType.BombsGas;
            }

            SetupGameParameters();
        }

        void BlockDensityPressedLeft(object sender, EventArgs e)
        {
            // Density covers 0 to NUM_BLOCK_DENSITY_SETTINGS inclusive, which is one more step
            // than the constant. With the constant at 4, going left from 0 gives -1, which wraps
            // to 4.
            global.m_ActiveGameInfo.m_BlockDensity--;

            if (global.m_ActiveGameInfo.m_BlockDensity < 0)
            {
                global.m_ActiveGameInfo.m_BlockDensity = global.NUM_BLOCK_DENSITY_SETTINGS;
            }

            SetupGameParameters();
        }

        void BlockDensityPressedRight(object sender, EventArgs e)
        {
            // Going right past NUM_BLOCK_DENSITY_SETTINGS wraps back to 0.
            global.m_ActiveGameInfo.m_BlockDensity++;

            if (global.m_ActiveGameInfo.m_BlockDensity > global.NUM_BLOCK_DENSITY_SETTINGS)
            {
                global.m_ActiveGameInfo.m_BlockDensity = 0;
            }

            SetupGameParameters();
        }

        void TeamModePressed(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_TeamGame)
            {
                global.m_ActiveGameInfo.m_TeamGame = false;
            }
            else
            {
                global.m_ActiveGameInfo.m_TeamGame = true;
            }

            SetupGameParameters();
        }

        void PacketFreqLeftPressed(Object sender, EventArgs e)
        {
            // The packet rate is clamped, not wrapped. Going left at 1 stays at 1, and going right
            // at 60 stays at 60.
            global.m_ActiveGameInfo.m_MovePacketFreq -= 1;
            if (global.m_ActiveGameInfo.m_MovePacketFreq < 1)
            {
                global.m_ActiveGameInfo.m_MovePacketFreq = 1;
            }
            SetupGameParameters();
        }

        void PacketFreqRightPressed(Object sender, EventArgs e)
        {
            global.m_ActiveGameInfo.m_MovePacketFreq += 1;
            if (global.m_ActiveGameInfo.m_MovePacketFreq > 60)
            {
                global.m_ActiveGameInfo.m_MovePacketFreq = 60;
            }
            SetupGameParameters();
        }

        void SetupGameParameters()
        {
            // A single map number covers both lists. Values below m_NumGameLevels index the
            // built-in levels, and higher values index user levels after subtracting that count.
            // For example, with 10 built-in levels, map 12 shows user level 2.
            if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] < global.m_NumGameLevels)
            {
                int tempIndex = global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType];
                MenuEntries[m_MapNameIndex] = "Map: " + global.m_GameLevels[tempIndex].m_Name;
            }
            else
            {
                int tempIndex = global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] - global.m_NumGameLevels;
                MenuEntries[m_MapNameIndex] = "Map: " + global.m_UserLevels[tempIndex].m_Name;
            }

            // Zero means no timeout, so it gets its own label instead of "0 seconds".
            if (global.m_ActiveGameInfo.m_TimeLimit == 0)
            {
                MenuEntries[m_TimeLimitIndex] = "Timeout: None";
            }
            else
            {
                MenuEntries[m_TimeLimitIndex] = "Timeout: " + global.m_ActiveGameInfo.m_TimeLimit + " seconds";
            }

            if (global.m_ActiveGameInfo.m_GhostModeOn)
            {
                MenuEntries[m_AfterLifeIndex] = "After-Life: On";
            }
            else
            {
                MenuEntries[m_AfterLifeIndex] = "After-Life: Off";
            }

            if (global.m_ActiveGameInfo.m_FluidModeOn)
            {
                MenuEntries[m_GasTrailsIndex] = "Gas Trails: On";
            }
            else
            {
                MenuEntries[m_GasTrailsIndex] = "Gas Trails: Off";
            }

            if (global.m_ActiveGameInfo.m_DropPowerupsOn)
            {
                MenuEntries[m_DropPowerupsIndex] = "Drop Powerups: On";
            }
            else
            {
                MenuEntries[m_DropPowerupsIndex] = "Drop Powerups: Off";
            }

            // If m_TimeoutType holds none of these three values, the label is left as it was.
            if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.BombsGas)
            {
                MenuEntries[m_TimeoutTypeIndex] = "Timeouts: Bombs/Gas";
            }
            else if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.Bombs)
            {
                MenuEntries[m_TimeoutTypeIndex] = "Timeouts: Bombs only";
            }
            else if (global.m_ActiveGameInfo.m_TimeoutType == TimeoutType.Gas)
            {
                MenuEntries[m_TimeoutTypeIndex] = "Timeouts: Gas only";
            }

            // The percentage is density times 100 / NUM_BLOCK_DENSITY_SETTINGS, computed as a
            // float. With the constant at 4, a density of 3 shows "75%". Other constants can print
            // fractional values.
            MenuEntries[m_BlockDensityIndex] = "Block Density: " + (global.m_ActiveGameInfo.m_BlockDensity * (100.0f/global.NUM_BLOCK_DENSITY_SETTINGS)) + "%";

            if (global.m_ActiveGameInfo.m_TeamGame)
            {
                MenuEntries[m_TeamModeIndex] = "Team Mode: On";
            }
            else
            {
                MenuEntries[m_TeamModeIndex] = "Team Mode: Off";
            }

            MenuEntries[m_PacketFreqIndex] = "Packet/Second: " + global.m_ActiveGameInfo.m_MovePacketFreq;

            // This runs after the labels on every setting change, so it sees the values just
            // written to m_ActiveGameInfo.
            GameTypes.Setup();

        }


        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.SpriteBatch.Begin();
            // The Y returned by DrawMenuBackground plus 150 sets where the base menu places the
            // entries. Because this runs every frame, it replaces the Y = 200 set in the
            // constructor.
            m_Position.Y = this.ScreenManager.DrawMenuBackground(1.8f, 3.5f, 128);
            m_Position.Y += 150;
            Vector2 header_position;
            string header_text = "Classic Game Options";
            // The header is centred horizontally: half the viewport width minus half the measured
            // text width, at a fixed Y of 100.
            header_position = new Vector2((this.ScreenManager.GraphicsDevice.Viewport.Width / 2) - (this.ScreenManager.GameFont.MeasureString(header_text).X / 2), 100);
            this.ScreenManager.DrawString(this.ScreenManager.GameFont, header_text, header_position, Color.White, Color.Black);
            this.ScreenManager.SpriteBatch.End();

            // This is called after SpriteBatch.End, so this method's batch is closed before the
            // base menu draws.
            base.Draw(gameTime);
        }

        protected override void OnCancel()
        {
            // Cancel closes the screen at once and does not use the m_TimeBeforeWeExitScreen
            // countdown.
            this.ExitScreen();
        }
    }
}
