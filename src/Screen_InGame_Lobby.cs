/*
 * Runs the networked lobby menu: the host picks the game type, map and mine count and starts the
 * game, while a game client only sees player management and help. Menu handlers change fields on
 * global.m_ActiveGameInfo and then call SetupGameParameters. That method rewrites the entry labels
 * and tooltips from the new state, sends leave messages for surplus AI players and reruns
 * GameTypes.Setup. Adding, removing and starting go out as network messages rather than edits to
 * the player array. LockInputAndExitScreenInABit drops the callbacks and starts a 250 ms
 * countdown. Update uses that countdown to close the screen, and Draw draws nothing while it runs.
 */
using System;

//XNA
using Microsoft.Xna.Framework;               //Vector3
using Microsoft.Xna.Framework.GamerServices; // Gamer
using Microsoft.Xna.Framework.Graphics;      //Viewport
using Microsoft.Xna.Framework.Net;           //NetworkGamer

namespace CymeVan
{
    /// <summary>
    /// The in-game lobby screen
    /// </summary>
    class Screen_InGame_Lobby : MenuScreen
    {
        /// <summary>
        /// Milliseconds left before the screen exits; 0 means no exit is pending.
        /// </summary>
        int m_TimeBeforeWeExitScreen = 0;
        /// <summary>
        /// These hold menu entry indices returned by AddMenuEntry. On a game client they stay -1
        /// because those entries are never added, and SetupGameParameters skips its work for
        /// clients.
        /// </summary>
        int m_GameTypeIndex = -1;
        int m_CustomizeGameIndex = -1;
        int m_MapNameIndex = -1;

        string m_CustomizeGameToolTip_Classic = "Enable team mode, Change time limit settings and a variety of other options.";
        string m_CustomizeGameToolTip_Minefield = "Change the number of mines buried in the area.";
        string m_MapSelectToolTip_Classic = "Change to any of the built in maps or select one you created in the editor.";
        string m_MapSelectToolTip_Minefield = "There's only one map to choose from for this mode and it's too much work to hide this option.  Hope you're enjoying the game! :)";

        /// <summary>
        /// controller is the local pad index. A value of -1 means a dedicated server, which adds no
        /// first player.
        /// </summary>
        public Screen_InGame_Lobby(int controller)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            m_Position.Y = 70;

            if (global.m_ActiveGameInfo.m_GameClient == true)     //We're "In-Game"
            {
                AddMenuEntry("Manage Players",   new EventHandler<MenuInputEventArgs>(ManagePlayersPressed), null, null, "Add/Remove local players or change teams.");
                AddMenuEntry("How to Play", new EventHandler<MenuInputEventArgs>(OnSelect_HowToPlay), null, null);
                SetupGameParameters();  //Populate the UI
            }
            else     //We've just hosted a session but not started a game so we're "In-Lobby";
            {
                AddMenuEntry("Start Game", new EventHandler<MenuInputEventArgs>(StartGamePressed), null, null);
                AddMenuEntry("Manage Players", new EventHandler<MenuInputEventArgs>(ManagePlayersPressed), null, null, "Add/Remove local players or change teams.");
                AddMenuEntry("How to Play", new EventHandler<MenuInputEventArgs>(OnSelect_HowToPlay), null, null);
                // Select and Right both call ChangeGameTypePressedRight. With only two game types,
                // Left does the same toggle anyway.
                m_GameTypeIndex = AddMenuEntry("Game Type: Classic", new EventHandler<MenuInputEventArgs>(ChangeGameTypePressedRight), new EventHandler<MenuInputEventArgs>(ChangeGameTypePressedLeft), new EventHandler<MenuInputEventArgs>(ChangeGameTypePressedRight));
                // One entry serves both modes. Select opens the Classic options, and Left/Right
                // change the mine count only in Minefield.
                m_CustomizeGameIndex = AddMenuEntry("Customize Game", new EventHandler<MenuInputEventArgs>(CustomizeGamePressed), new EventHandler<MenuInputEventArgs>(OnLeft_NumMines), new EventHandler<MenuInputEventArgs>(OnRight_NumMines));
                // This label is only a placeholder; SetupGameParameters below replaces it straight
                // away from the current map number.
                m_MapNameIndex = AddMenuEntry("Map: Two Floors", null, new EventHandler<MenuInputEventArgs>(ChangeMapPressedLeft), new EventHandler<MenuInputEventArgs>(ChangeMapPressedRight));
                AddMenuEntry("Options", new EventHandler<MenuInputEventArgs>(OptionsPressed), null, null);
                SetupGameParameters();  //Populate the UI
            }

            //Add first player
            if (controller != -1)   //If controller == -1 then I'm a dedicated server
            {
                AddPlayer(controller, 0);
            }
        }

        public override void LoadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (m_TimeBeforeWeExitScreen > 0)
            {
                // The countdown subtracts each frame's elapsed milliseconds. ExitScreen is called
                // once, because the check only runs while the counter is positive.
                m_TimeBeforeWeExitScreen -= gameTime.ElapsedGameTime.Milliseconds;

                if (m_TimeBeforeWeExitScreen <= 0)
                {
                    ExitScreen();
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void StartGamePressed(object sender, MenuInputEventArgs e)
        {
            // In trial mode, Classic may start only on map index 0 and Minefield only with 50
            // mines or fewer. Otherwise the press does nothing, and Draw shows the matching
            // warning.
            if (Guide.IsTrialMode)
            {
                if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                {
                    if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] != 0) //-- + 1; i.e., > 0 is Map 2
                        return;
                }
                else if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                {
                    if (global.m_ActiveGameInfo.m_NumMines > 50)
                        return;
                }
            }

            // If AIs are allowed and players are short, a message box offers to fill the slots.
            // Its accept handler starts the game. The check below still uses the current count, so
            // a short lobby does not start here.
            if (GameTypes.AllowAIs())
            {
                if (global.m_ActiveGameInfo.GetNumPlayers() < GameTypes.GetMinPlayers())
                {
                    MessageBoxScreen messageBoxScreen = new MessageBoxScreen("Not enough players.  Do you want add AIs?");
                    messageBoxScreen.Accepted += FillAllSlotsWithAIsMessageBoxAccepted;
                    ScreenManager.AddScreen(messageBoxScreen);
                }
            }
            else
            {
                // Game types that disallow AIs drop them before the players are counted.
                RemoveAllAIPlayers();
            }

            // With enough players but no humans, the host must confirm first; otherwise the game
            // starts at once.
            if (global.m_ActiveGameInfo.GetNumPlayers() >= GameTypes.GetMinPlayers())
            {
                if (global.m_ActiveGameInfo.GetNumHumanPlayers() == 0)
                {
                    MessageBoxScreen messageBoxScreen = new MessageBoxScreen("All players are AIs, are you sure you want to start?");
                    messageBoxScreen.Accepted += StartAIGameMessageBoxAccepted;
                    ScreenManager.AddScreen(messageBoxScreen);
                }
                else
                {
                    StartGame();
                }
            }
        }

        private void StartAIGameMessageBoxAccepted(object sender, EventArgs e)
        {
            StartGame();
        }

        private void FillAllSlotsWithAIsMessageBoxAccepted(object sender, EventArgs e)
        {
            //Add AIs
            for (int i = global.m_MinPlayers - global.m_ActiveGameInfo.GetNumPlayers(); i > 0; --i)
            {
                AddPlayer(-1, 254);
            }

            StartGame();
        }

        private void ManagePlayersPressed(object sender, MenuInputEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_InGame_Lobby_SetupPlayers());
        }

        protected void OnSelect_HowToPlay(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new Screen_HowToPlay());
        }

        /// <summary>
        /// Sends party invites from each non-guest local gamer whose party has members.
        /// </summary>
        private void InvitePartyMembers(object sender, MenuInputEventArgs e)
        {
            foreach (LocalNetworkGamer Gamer in global.m_ActiveGameInfo.m_NetworkSession.LocalGamers)
            {
                if (Gamer.IsGuest)
                    continue;

                if (Gamer.SignedInGamer.PartySize > 0)
                {
                    Gamer.SendPartyInvites();
                }
            }
        }

        private void ChangeGameTypePressedLeft(object sender, EventArgs e)
        {
            ChangeGameType(false);
        }

        private void ChangeGameTypePressedRight(object sender, EventArgs e)
        {
            ChangeGameType(true);
        }

        /// <summary>
        /// Both directions toggle between Classic and Minefield. Any other game type is left
        /// unchanged, and the UI is refreshed afterwards.
        /// </summary>
        private void ChangeGameType (bool increase)
        {
            if (increase)
            {
                if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                    global.m_ActiveGameInfo.m_GameType = GameType.Minefield;
                else if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                    global.m_ActiveGameInfo.m_GameType = GameType.Classic;

            }
            else
            {
                if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                    global.m_ActiveGameInfo.m_GameType = GameType.Minefield;
                else if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                    global.m_ActiveGameInfo.m_GameType = GameType.Classic;
            }

            SetupGameParameters();
        }

        private void CustomizeGamePressed(object sender, EventArgs e)
        {
            // In Minefield, Select does nothing; the mine count is changed with Left and Right
            // instead.
            if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                ScreenManager.AddScreen(new Screen_InGame_GameType_Options_ExplosiveGas());
        }

        private void ChangeMapPressedLeft(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // Minefield pins the map number to 2.
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2; //Hard coded for only one map
            }
            else
            {
                // Classic wraps downwards: index 0 minus 1 gives -1, which becomes
                // QueryNumLevels() - 1.
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]--;
                if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] < 0)
                {
                    global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = global.QueryNumLevels() - 1;
                }
            }

            SetupGameParameters();
        }

        private void ChangeMapPressedRight(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2; //Hard coded for only one map
            }
            else
            {
                // Stepping past the last level wraps back to 0.
                global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType]++;
                if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] > global.QueryNumLevels() - 1)
                {
                    global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 0;
                }
            }

            SetupGameParameters();
        }

        private void OptionsPressed(object sender, EventArgs e)
        {
            // AddScreen returns the added screen. Its quit entry is removed and the index set to
            // -1, so quitting is not offered from inside the lobby.
            Screen_Options options = (Screen_Options) (ScreenManager.AddScreen(new Screen_Options()));
            options.RemoveMenuEntry(options.m_QuitIndex);
            options.m_QuitIndex = -1;
        }

        private void OnLeft_NumMines(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // The count steps by 10 and wraps within 10 to 120: 10 - 10 = 0 is below 10, so it
                // becomes 120.
                global.m_ActiveGameInfo.m_NumMines -= 10;
                if (global.m_ActiveGameInfo.m_NumMines < 10)
                    global.m_ActiveGameInfo.m_NumMines = 120;
            
                SetupGameParameters();
            }
        }

        private void OnRight_NumMines(object sender, EventArgs e)
        {
            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // Stepping up from 120 gives 130, which wraps to 10.
                global.m_ActiveGameInfo.m_NumMines += 10;
                if (global.m_ActiveGameInfo.m_NumMines > 120)
                    global.m_ActiveGameInfo.m_NumMines = 10;

                SetupGameParameters();
            }
        }

        /// <summary>
        /// This runs only on the host. Map numbers below m_NumGameLevels index the built-in levels,
        /// and higher ones index m_UserLevels after subtracting that count. For example, with 5
        /// built-in levels, map number 6 shows user level 1.
        /// </summary>
        private void SetupGameParameters()
        {

            if (global.m_ActiveGameInfo.m_GameClient == false)
            {
                if (m_MapNameIndex != -1)
                {
                    int Num, Index;


                    if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] < global.m_NumGameLevels)
                    {
                        Num = global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType];
                        MenuEntries[m_MapNameIndex] = "Map: " + global.m_GameLevels[Num].m_Name;
                    }
                    else
                    {
                        Index = global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] - global.m_NumGameLevels;
                        MenuEntries[m_MapNameIndex] = "Map: " + global.m_UserLevels[Index].m_Name;
                    }
                }

                //Update Game Type info
                if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                {
                    MenuEntries[m_GameTypeIndex] = "Game Type: Classic";
                    MenuEntries[m_CustomizeGameIndex] = "Customize Game";
                    ToolTips[m_CustomizeGameIndex] = m_CustomizeGameToolTip_Classic;
                    ToolTips[m_MapNameIndex] = m_MapSelectToolTip_Classic;
                }
                else if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                {
                    MenuEntries[m_GameTypeIndex] = "Game Type: Minefield";
                    // Every refresh in Minefield forces the map number back to 2.
                    global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] = 2; //Hard coded for only one map
                    MenuEntries[m_CustomizeGameIndex] = "Mines: " + global.m_ActiveGameInfo.m_NumMines;
                    ToolTips[m_CustomizeGameIndex] = m_CustomizeGameToolTip_Minefield;
                    ToolTips[m_MapNameIndex] = m_MapSelectToolTip_Minefield;
                }



                if (!GameTypes.AllowAIs())
                {
                    RemoveAllAIPlayers();
                }

                //NumAIs
                int NumHumans = global.m_MinPlayers - global.m_ActiveGameInfo.GetNumHumanPlayers();
                if (NumHumans < 0)
                    NumHumans = 0;

                // AIs beyond those slots are removed, taking the first AI players in index order.
                // For example, a minimum of 4 with 1 human and 5 AIs leaves 3 slots, so 2 AIs get
                // leave messages.
                int NumAIs = global.m_ActiveGameInfo.GetNumAIPlayers() - NumHumans;

                int i = 0;
                while (NumAIs > 0)
                {
                    // The loop expects enough AI players in the array before the index reaches
                    // MAX_PLAYERS.
                    MyAssert.assert(i < global.MAX_PLAYERS);

                    if (global.m_ActiveGameInfo.m_Players[i] != null)
                    {
                        if (global.m_ActiveGameInfo.m_Players[i].m_AIOn)
                        {
                            MessagePlayerLeft message = new MessagePlayerLeft();
                            message.player = i;
                            message.Send();
                            message.SAFE_REDUCEREFANDDELETE(message);       //done with my private message

                            NumAIs--;
                        }
                    }

                    i++;
                }

                // Game type settings are reapplied after the type, map or player changes above.
                GameTypes.Setup();
            }
        }

        protected override void OnSelectEntry(int entryIndex, int controller)
        {
        }

        protected void AddPlayer(int controller, byte position)
        {
             // Each pad owns two player slots, with controller numbers 2c and 2c+1. The loop
             // counts this machine's players on both, and a third is refused. The new player takes
             // 2c plus that count. For example, pad 1 with one player gives Controller 2, count 1
             // and controllernum 3.
             int Controller = controller * 2; //0-3 to 0-6
             int NumLocalPlayers = 0;

             if (controller != -1)      //If not dedicated
             {
                for (int ii = 0; ii < global.MAX_PLAYERS; ii++)
                {
                    if (global.m_ActiveGameInfo.m_Players[ii] != null)
                    {
                        if ((global.m_ActiveGameInfo.m_Players[ii].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber) &&
                            (global.m_ActiveGameInfo.m_Players[ii].m_ControllerNum == Controller) )
                        {
                            NumLocalPlayers++;      //Local NumPlayers
                        }

                        if ((global.m_ActiveGameInfo.m_Players[ii].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber) &&
                            (global.m_ActiveGameInfo.m_Players[ii].m_ControllerNum == Controller + 1))
                        {
                            NumLocalPlayers++;      //Local NumPlayers
                        }
                    }
                }

                if (NumLocalPlayers >= 2)       //Only 2 players per controller max
                {
                    return;
                }
             }

             MessageAddPlayer message = new MessageAddPlayer();

             //gamertag
             string GameTag = global.FindGamertagOfFirstSignedInGamer();

            //name
             string Name;
             // This receives both the pad index and the doubled number before the dedicated case
             // below overwrites Controller.
             Name = global.CreateUniqueNameForPlayer(controller, Controller);  //This will set GamerTag for us if only a controller is given

             if (controller == -1)      //Dedicated PC
             {
                 // For the dedicated case, Controller would be -2 here. Resetting it to -1 and the
                 // count to 0 makes controllernum -1.
                 Controller = -1;    //we're a PC dedicated server and we're going to add the server player
                 NumLocalPlayers = 0;
             }

             //controllerindex
             message.gamertag = GameTag;
             message.name = Name;
             message.controllernum = Controller + NumLocalPlayers;
             message.team = 255;
             message.position = position; //This is used to have predefined pink controlled players because  pink squares overlap each other

             //byte machineNum
             message.machinenumber = global.m_ActiveGameInfo.m_MachineNumber;

             // The request goes to the host rather than editing the local player array.
             message.SendToHost();
             message.SAFE_REDUCEREFANDDELETE(message);  //Done with message
        }

        protected void RemoveAllAIPlayers()
        {
            for (int ii = 0; ii < global.MAX_PLAYERS; ii++)
            {
                if ((global.m_ActiveGameInfo.m_Players[ii] != null) && (global.m_ActiveGameInfo.m_Players[ii].m_AIOn))
                {
                     MessagePlayerLeft message = new MessagePlayerLeft();
                     message.player = ii;
                     message.Send();
                     message.SAFE_REDUCEREFANDDELETE(message);
                }
            }
        }

        /// <summary>
        /// Removes one player from the pad, preferring the second slot (2c+1) and falling back to
        /// the first slot (2c). When ii finds a match, the break leaves it holding that player's
        /// index.
        /// </summary>
        protected void Lobby_RemovePlayer(int controller)
        {
            int Controller = controller * 2;
            int PlayerNum;
            int ii;

            bool bExists = false;
            for (ii = 0; ii < global.MAX_PLAYERS; ii++)
            {
                if (global.m_ActiveGameInfo.m_Players[ii] != null)
                {
                    if (!global.m_ActiveGameInfo.m_Players[ii].QueryToBeDeleted())      //make sure it's not already on the way out.
                    {
                        // With controller -1, Controller + 1 is -1 and the machine check is
                        // skipped, so this matches a controller -1 player on any machine.
                        if (controller == -1 || (global.m_ActiveGameInfo.m_Players[ii].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber))
                        {
                            if (global.m_ActiveGameInfo.m_Players[ii].m_ControllerNum == Controller + 1)
                            {
                                bExists = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (bExists == false)
            {
                for (ii = 0; ii < global.MAX_PLAYERS; ii++)
                {
                    if (global.m_ActiveGameInfo.m_Players[ii] != null)
                    {
                        if ((global.m_ActiveGameInfo.m_Players[ii].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber) &&
                            (global.m_ActiveGameInfo.m_Players[ii].m_ControllerNum == Controller))
                        {
                            bExists = true;
                            break;
                        }
                    }
                }
            }

            //Tell host
            if (bExists)
            {
                PlayerNum = ii;

                MessagePlayerLeft message = new MessagePlayerLeft();
                message.player = PlayerNum;
                message.Send();
                message.SAFE_REDUCEREFANDDELETE(message);
            }
        }

        protected void StartGame()
        {
            // Only the host sends the start message with the move packet frequency. It also resets
            // each present player's stats and records their team at the start.
            if (global.m_ActiveGameInfo.m_HostMachine == true)
            {
                MessageStartGame message = new MessageStartGame();
                message.packetfreq = global.m_ActiveGameInfo.m_MovePacketFreq;
                message.Send();
                message.SAFE_REDUCEREFANDDELETE(message);  //Done with message

                for (int ii = 0; ii < global.MAX_PLAYERS; ii++)
                {
                    if (global.m_ActiveGameInfo.m_Players[ii] != null)
                    {
                        global.m_ActiveGameInfo.m_Stats_PlayerCatchFireTimes[ii] = 0;
                        global.m_ActiveGameInfo.m_Stats_PlayerDeathTimes[ii] = 0;
                        global.m_ActiveGameInfo.m_Stats_Survived[ii] = false;
                        global.m_ActiveGameInfo.m_Stats_TeamNumber[ii] = global.m_ActiveGameInfo.m_Players[ii].QueryPlayerTeam();
                    }
                }
            }
        }

        protected override void OnCancel()
        {
            // Cancel opens the pause menu instead of leaving the lobby.
            ScreenManager.AddScreen(new PauseMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            if (m_TimeBeforeWeExitScreen > 0)
            {
                // Nothing is drawn while the exit countdown is running.
                return;
            }

            Vector2 Pos = new Vector2(0, 0);     //Reset every draw call
            float x, y;

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.DrawMenuBackground(1.8f, 3.5f, 128);

            //Draw Players
            if (global.m_ActiveGameInfo.m_NetworkSession != null)
            {
                int NumPlayers = global.m_ActiveGameInfo.m_NetworkSession.AllGamers.Count;
                global.m_StringBuilder.Length = 0;
                global.m_StringBuilder.Append("Players Connected(");
                // The count is written as one character by adding it to '0', which reads correctly
                // only for 0 to 9 players.
                global.m_StringBuilder.Append((char)(NumPlayers + '0'));
                global.m_StringBuilder.Append("):");
                x = 435;
                y = 320;
                Pos = new Vector2(x, y);
                Color color = new Color(200, 200, 200);
                ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, Pos, color, Color.Black, 0.8f);

                x = 455;
                y += 20;

                // MAX_PLAYERS rows are drawn 20 pixels apart starting at y 340, with empty rows
                // where no gamer exists.
                for (int ii = 0; ii < global.MAX_PLAYERS; ii++)
                {
                    global.m_StringBuilder.Length = 0;
                    if (ii < NumPlayers)
                    {
                        global.m_StringBuilder.Append(global.m_ActiveGameInfo.m_NetworkSession.AllGamers[ii].Gamertag);
                    }

                    Pos = new Vector2(x, y);
                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, Pos, color, Color.Black, 0.8f);                
                    y += 20;
                }
            }

            string boybreak;

            if (Guide.IsTrialMode)
            {

                if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                {
                    if (global.m_ActiveGameInfo.m_NumMines > 50)
                    {
                        boybreak = "You can only play with\n50 mines or less\nin trial mode.\n\n";

                        // Do a centered draw of some text:
                        Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                        // Subtracting half the measured width from the viewport's centre centres
                        // the text horizontally.
                        x = viewport.Width / 2 - ScreenManager.GameFont.MeasureString(boybreak).X / 2;
                        y = 420;
                        Vector2 textPosition = new Vector2(x, y);

                        ScreenManager.DrawString(ScreenManager.GameFont, boybreak, textPosition, Color.White, Color.Black);
                    }
                }

                if (global.m_ActiveGameInfo.m_GameType == GameType.Classic)
                {
                    if (global.m_ActiveGameInfo.m_MapNumber[(int)global.m_ActiveGameInfo.m_GameType] != 0)
                    {
                        boybreak = "This map is not\navailable in trial mode.\n\n";

                        // Do a centered draw of some text:
                        Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                        x = viewport.Width / 2 - ScreenManager.GameFont.MeasureString(boybreak).X / 2;
                        y = 420;
                        Vector2 textPosition = new Vector2(x, y);

                        ScreenManager.DrawString(ScreenManager.GameFont, boybreak, textPosition, Color.White, Color.Black);
                    }
                }
            }

            //Draw min/max players information in center of screen if we need players to start
            if (global.m_ActiveGameInfo.GetNumPlayers() < GameTypes.GetMinPlayers())
            {
                // A minimum of 1 gets the singular wording.
                if (GameTypes.GetMinPlayers() == 1)
                    boybreak = ("Minimum of 1 player\nneeded to start.\n\n");
                else
                    boybreak = "Minimum of " + GameTypes.GetMinPlayers() + " players\nneeded to start.\n\n";

                // Do a centered draw of some text:
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                x = viewport.Width / 2 - ScreenManager.GameFont.MeasureString(boybreak).X / 2;
                y = 520;
                Vector2 textPosition = new Vector2(x, y);

                ScreenManager.DrawString(ScreenManager.GameFont, boybreak, textPosition, Color.White, Color.Black);
            }

            ScreenManager.SpriteBatch.End();

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            //Overriden to remove title screen and align to middle of screen width
            Vector2 position = m_Position;
            double param = Math.Pow(TransitionPosition, 2);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                //To center items
                Vector2 SpaceString = ScreenManager.MenuFont.MeasureString("Spacing String Longer");
                Vector2 FontSpacing = new Vector2(0, ScreenManager.MenuFont.LineSpacing / 2);

                position.X = (Program.game.m_Graphics.PreferredBackBufferWidth - SpaceString.X) / 2; //centered

                DrawStringWithDropShadow(menuEntries[i], position, IsDisabled[i]);
                DrawSelectionMarker(i, position);

                position.Y += ScreenManager.MenuFont.LineSpacing;
            }

            DrawToolTips(gameTime);
            ScreenManager.SpriteBatch.End();
        }

        public void LockInputAndExitScreenInABit ()
        {
            // Callbacks are removed so menu input no longer triggers actions during the countdown.
            DeleteAllCallbacks();
            m_TimeBeforeWeExitScreen = 250;     //1/4 second before this screen closes out
        }
    }
}
