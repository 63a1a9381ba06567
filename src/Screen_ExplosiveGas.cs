/*
 * Runs one match screen: it sets up shared match state, advances the game each frame, and renders
 * the board, side panels and player status. The constructor keeps an optional NetworkSession and
 * builds its event delegates. LoadContent subscribes those delegates, resets
 * global.m_ActiveGameInfo, picks the server or client role and creates BombMain, so it must run
 * before the first Update or Draw. Update turns pause, step and debug settings into two time
 * values, pumps the session, handles incoming messages, then calls BombMain.Loop. Draw uses the
 * same pause and step flags and then clears the step flag, so one step covers the Update and Draw
 * of a frame. ExitScreen unsubscribes before UnloadContent disposes the session.
 */
namespace CymeVan
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>
    /// A game screen whose state lives mostly in global.m_ActiveGameInfo and the KeyInput debug
    /// flags, not in this object; the fields below hold only the session, its handlers, the game
    /// loop object and frame bookkeeping.
    /// </summary>
    class Screen_ExplosiveGas : GameScreen
    {
        #region constructor

        /// <summary>
        /// netSession is null for a local match; the handler delegates are then left null, which is
        /// fine because LoadContent and ExitScreen only touch them when a session exists.
        /// </summary>
        public Screen_ExplosiveGas(NetworkSession netSession)
        {
            networkSession = netSession;

            if (networkSession != null)
            {
                // The delegates are stored so that the instances added in LoadContent are the same
                // ones removed in ExitScreen.
                gamerJoinedHandler = new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
                gamerLeftHandler = new EventHandler<GamerLeftEventArgs>(networkSession_GamerLeft);
                gameStartedHandler = new EventHandler<GameStartedEventArgs>(networkSession_GameStarted);
                sessionEndedHandler = new EventHandler<NetworkSessionEndedEventArgs>(networkSession_SessionEnded);
            }

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            m_RequestPause = false;
            // Restoring SCALE from SAVEDSCALE here matters because LoadContent reads global.SCALE
            // to place the play area.
            global.SCALE = global.SAVEDSCALE;
        }

        #endregion

        #region public functions

        public override void LoadContent()
        {
            // The content manager is created once and reused if LoadContent runs again;
            // UnloadContent calls Unload on it, so it depends on LoadContent having run.
            if (m_Content == null)
            {
                m_Content = new ContentManager(ScreenManager.Game.Services);
            }

            if (networkSession != null)
            {
                networkSession.GamerJoined += gamerJoinedHandler;
                networkSession.GamerLeft += gamerLeftHandler;
                networkSession.GameStarted += gameStartedHandler;
                networkSession.SessionEnded += sessionEndedHandler;
            }

            // Centres a 256-unit wide area scaled by SCALE in the back buffer, e.g. width 1280 and
            // SCALE 2 give 640 - 256 = 384. Draw recomputes PLAYAREA_X every frame from the map
            // width, so this value only holds until the first Draw.
            global.PLAYAREA_X = (Program.game.m_Graphics.PreferredBackBufferWidth / 2) - (int)(256*global.SCALE/2);
            global.PLAYAREA_Y = 0;

            // Centres a 960-pixel region horizontally, e.g. a 1280 back buffer gives an offset of
            // (1280 - 960) / 2 = 160.
            global.SCREEN_OFFSET_X = (Program.game.m_Graphics.PreferredBackBufferWidth - 960) / 2;
            global.SCREEN_OFFSET_Y = 0;

            // The session, role and host fields are assigned after Init, so any values Init gives
            // them are replaced here.
            global.m_ActiveGameInfo.Init();

            global.m_ActiveGameInfo.m_NetworkSession = networkSession;

            global.m_ActiveGameInfo.m_GameServer = false;
            global.m_ActiveGameInfo.m_GameClient = false;

            // -1 marks "no host found" and is the value left in place for a local match with no
            // session.
            global.m_ActiveGameInfo.m_HostMachineNumber = -1;

            if (networkSession != null)
            {
                global.m_ActiveGameInfo.m_PacketWriter = new PacketWriter();

                // The host becomes the server. With host migration off, the session ends when the
                // host leaves instead of moving hosting elsewhere, and that reaches
                // networkSession_SessionEnded.
                if (networkSession.IsHost == true)
                {
                    global.m_ActiveGameInfo.m_GameServer = true;
                    networkSession.AllowHostMigration = false;

                    // Machine numbers handed to remote joiners in networkSession_GamerJoined start
                    // at 1; the server itself uses -1 (set below).
                    m_NextUniqueMachineNumber = 1;
                }
                else
                {
                    global.m_ActiveGameInfo.m_GameClient = true;
                }

                // Stores the position of the host gamer within AllGamers; if several gamers report
                // IsHost, the last index found wins.
                for (int i = 0; i < networkSession.AllGamers.Count; ++i)
                {
                    if (networkSession.AllGamers[i].IsHost)
                    {
                        global.m_ActiveGameInfo.m_HostMachineNumber = i;
                    }
                }
            }

            // Only the server's own machine number is set here; nothing in this method assigns it
            // for a client.
            if (global.m_ActiveGameInfo.m_GameServer == true)
            {
                global.m_ActiveGameInfo.m_MachineNumber = -1;
            }

            // BombMain is created after the shared game info is configured; Update and Draw call
            // it every frame and would fail if LoadContent had not run.
            m_BombMain = new BombMain();
            m_BombMain.Init();
        }

        public override void UnloadContent()
        {
            // The session is disposed through the global reference, and both references are then
            // nulled so Update and the event handlers skip all network work afterwards.
            if (global.m_ActiveGameInfo.m_NetworkSession != null)
            {
                global.m_ActiveGameInfo.m_NetworkSession.Dispose();
                global.m_ActiveGameInfo.m_NetworkSession = null;
                networkSession = null;
            }

            m_Content.Unload();
        }

        public override void ExitScreen()
        {
            // The IsExiting check limits unsubscription to the first ExitScreen call, while
            // base.ExitScreen still runs on every call.
            if (IsExiting == false)
            {
                if (networkSession != null)
                {
                    networkSession.GamerJoined -= gamerJoinedHandler;
                    networkSession.GamerLeft -= gamerLeftHandler;
                    networkSession.GameStarted -= gameStartedHandler;
                    networkSession.SessionEnded -= sessionEndedHandler;
                }
            }

            base.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // false is passed instead of coveredByOtherScreen, so the base update never sees this
            // screen as covered, even while an options or pause screen sits on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Losing window focus is one of three pause sources; HandleInput and the pad check
            // below are the others, and all of them go through m_RequestPause.
            if (Program.game.IsActive == false)
            {
                m_RequestPause = true;
            }

            // The disconnected-pad check runs only in local matches; an online match never pauses
            // for a missing pad.
            if (global.m_ActiveGameInfo.m_OnlineMatch == false)
            {
                for (int i = 0; i < global.MAX_PLAYERS; ++i)
                {
                    if (global.m_ActiveGameInfo.m_PlayersActive[i] == true)
                    {
                        if (global.m_ActiveGameInfo.m_Players[i] != null)
                        {
                            if (global.m_ActiveGameInfo.m_Players[i].m_ControllerNum != -1)
                            {
                                if (global.m_ActiveGameInfo.m_Players[i].m_AIOn == false)
                                {
                                    // Each pad carries two controller slots, so ControllerNum / 2
                                    // gives the pad index. For example, slots 2 and 3 both map to
                                    // PlayerIndex.Two. AI players and players without a controller
                                    // are skipped, so only a human's missing pad pauses the game.
                                    // Slots 8 and 9 are keyboard layouts with no pad behind them.
                                    int controller = global.m_ActiveGameInfo.m_Players[i].m_ControllerNum / 2;

                                    // The controller < 4 guard keeps the cast within the four
                                    // PlayerIndex values, so slots 8 and 9 (controller 4) never
                                    // query a pad.
                                    if (controller < 4 && GamePad.GetState((PlayerIndex)controller).IsConnected == false)
                                    {
                                        m_RequestPause = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The request is cleared whether or not it is acted on. If another screen is on top,
            // the request is dropped, so a second options screen is never stacked over the first.
            if (m_RequestPause == true)
            {
                m_RequestPause = false;

                if (ScreenManager.IsScreenOnTop(this) == true)
                {
                    // An online match is not actually paused: sounds and game time keep running,
                    // and only the options screen opens.
                    if (global.m_ActiveGameInfo.m_OnlineMatch == false)
                    {
                        KeyInput.DEBUG_ISPAUSED = true;

                        if (SoundPlayer.m_Initialized == true)
                        {
                            SoundPlayer.Category_SoundEffects.Pause();
                            SoundPlayer.Category_Voice.Pause();
                        }

                        Program.game.SetPresenceMode(Presence_Paused);
                    }

                    // The cast depends on AddScreen returning the screen passed in; the renamed
                    // entry is the one at m_QuitIndex.
                    Screen_Options newOptionsScreen = (Screen_Options)ScreenManager.AddScreen(new Screen_Options());
                    newOptionsScreen.MenuEntries[newOptionsScreen.m_QuitIndex] = "End Game";
                }
            }

            // A lobby return undoes any local pause, stops both sound categories and then removes
            // screens down to level 0 before the lobby screen is added, so this screen is removed
            // too.
            if (global.m_RequestReturnToLobby == true)
            {
                global.m_RequestReturnToLobby = false;

                KeyInput.DEBUG_ISPAUSED = false;

                if (SoundPlayer.m_Initialized == true)
                {
                    SoundPlayer.Category_SoundEffects.Stop(AudioStopOptions.AsAuthored);
                    SoundPlayer.Category_Voice.Stop(AudioStopOptions.AsAuthored);
                }

                Program.game.screenManager.RemoveAllScreensUpToLevel(0);
                global.AddLobbyScreen(-1);
            }

            // A NetworkException here drops the session for good: once networkSession is null,
            // later frames skip Update and incoming messages, and the game loop goes on without
            // networking.
            if (networkSession != null)
            {
                try
                {
                    networkSession.Update();
                }
                catch (NetworkException e)
                {
                    Console.WriteLine("Network failed to update:  " + e.ToString());

                    if (networkSession != null)
                    {
                        networkSession.Dispose();
                        global.m_ActiveGameInfo.m_NetworkSession = null;
                        networkSession = null;
                    }
                }
            }

            if (IsActive == true)
            {
                KeyInput.scanKeys();
            }

            // diff is the total game time between this Update and the last one, while
            // currTimePassed is XNA's elapsed time; both go to BombMain.Loop. On the first call
            // m_LastUpdateTime is 0, so diff equals the whole TotalGameTime.
            float now = (float)gameTime.TotalGameTime.TotalSeconds;
            float diff = now - m_LastUpdateTime;

            float currTimePassed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A nonzero DEBUG_TIME_PASSED replaces both values with that fixed step; at 0 the real
            // times are used.
            if (DEBUG_TIME_PASSED != 0)
            {
                currTimePassed = DEBUG_TIME_PASSED;
                diff = DEBUG_TIME_PASSED;
            }

            // Pausing sets both times to zero rather than skipping Loop, so BombMain.Loop is still
            // called every frame.
            if (KeyInput.DEBUG_ISPAUSED == true)
            {
                currTimePassed = 0;
                diff = 0;
            }

            // The step check comes after the pause check, so a step advances exactly one frame
            // (1/60 s or the debug step) even while paused. Draw clears the flag.
            if (KeyInput.DEBUG_DOASTEP == true)
            {
                if (DEBUG_TIME_PASSED == 0)
                {
                    currTimePassed = 1f / 60f;
                    diff = 1f / 60f;
                }
                else
                {
                    currTimePassed = DEBUG_TIME_PASSED;
                    diff = DEBUG_TIME_PASSED;
                }
            }

            // The timestamp is updated even when the times were overridden, so the first diff
            // after an unpause covers one frame and not the whole paused span.
            m_LastUpdateTime = now;

            if (networkSession != null)
            {
                // Messages are handled after networkSession.Update and before BombMain.Loop, so
                // the loop runs on state from this frame's messages.
                XNANetMessages.DealWithIncomingMessages(networkSession);
            }

            m_BombMain.Loop(currTimePassed, diff);

            ++m_UpdateCount;

            // Presence is set every Update, except while a local match is paused, so it replaces
            // the paused presence as soon as the options screen closes.
            if (global.m_ActiveGameInfo.m_OnlineMatch == true)
            {
                if (global.m_ActiveGameInfo.m_RoundStarted == true)
                {
                    if (global.m_ActiveGameInfo.m_GameType == GameType.Battle)
                    {
                        Program.game.SetPresenceMode(Presence_BattleOnline);
                    }
                    else
                    {
                        Program.game.SetPresenceMode(Presence_ChallengeOnline);
                    }
                }
                else
                {
                    // Before the round starts, one player or none means waiting for players, and
                    // two or more means the selection stage.
                    if (global.m_ActiveGameInfo.GetNumPlayers() <= 1)
                    {
                        Program.game.SetPresenceMode(Presence_WaitingForPlayers);
                    }
                    else
                    {
                        Program.game.SetPresenceMode(Presence_Selecting);
                    }
                }
            }
            else if (KeyInput.DEBUG_ISPAUSED == false)
            {
                if (global.m_ActiveGameInfo.m_RoundStarted == true)
                {
                    if (global.m_ActiveGameInfo.m_GameType == GameType.Battle)
                    {
                        if (global.m_ActiveGameInfo.GetNumHumanPlayers() <= 1)
                        {
                            Program.game.SetPresenceMode(Presence_BattleSinglePlayer);
                        }
                        else
                        {
                            Program.game.SetPresenceMode(Presence_BattleLocal);
                        }
                    }
                    else
                    {
                        Program.game.SetPresenceMode(Presence_ChallengeSinglePlayer);
                    }
                }
                else
                {
                    Program.game.SetPresenceMode(Presence_Selecting);
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // The four loop passes below read per-pad entries of the input arrays, indexed 0 to 3.
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            for (int i = 0; i < 4; ++i)
            {
                // Before the round starts, Pause or Cancel opens PauseMenuScreen at once. During
                // the round, Pause only sets m_RequestPause, so Update applies the on-top check
                // and the sound and debug pause.
                if (global.m_ActiveGameInfo.m_RoundStarted == false)
                {
                    if (input.PauseGame[i] == true || (input.MenuCancel[i] == true))
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen());
                    }
                }
                else
                {
                    // Back toggles the floating name tags that Draw shows over living players.
                    if (input.ButtonBackPressed[i])
                    {
                        global.m_ShowNames = !global.m_ShowNames;
                    }

                    if (input.PauseGame[i] == true)
                    {
                        m_RequestPause = true;
                    }
                }

                // Only the host, during a round in which every living player is an AI, can end the
                // round with Y from any pad; Draw shows the matching prompt under the same
                // condition.
                if (global.m_ActiveGameInfo.m_HostMachine == true && global.m_ActiveGameInfo.m_RoundStarted == true)
                {
                    if (global.m_ActiveGameInfo.m_ObjectManager.AreAllLivingPlayersAIs() == true)
                    {
                        if (input.Menu_ButtonY[i] == true)
                        {
                            MessageRoundEnded msg = new MessageRoundEnded();
                            msg.hostquitfrommenus = true;
                            msg.Send();
                            // The message is released through SAFE_REDUCEREFANDDELETE right after
                            // Send, the same pattern used for the welcome message in
                            // networkSession_GamerJoined.
                            msg.SAFE_REDUCEREFANDDELETE(msg);
                        }
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw advances sprite animation by a fixed 1/60 s per frame rather than the real
            // elapsed time, with the same debug, pause and step overrides as Update.
            float currTimePassed = 1f / 60f;

            if (DEBUG_TIME_PASSED != 0)
            {
                currTimePassed = DEBUG_TIME_PASSED;
            }

            if (KeyInput.DEBUG_ISPAUSED == true)
            {
                currTimePassed = 0;
            }

            if (KeyInput.DEBUG_DOASTEP == true)
            {
                if (DEBUG_TIME_PASSED == 0)
                {
                    currTimePassed = 1f / 60f;
                }
                else
                {
                    currTimePassed = DEBUG_TIME_PASSED;
                }
            }

            // Clearing the step flag here ends a single-step after one Update and one Draw; the
            // next frame goes back to the paused zero time.
            KeyInput.DEBUG_DOASTEP = false;

            m_LastDrawTime = (float)gameTime.TotalGameTime.TotalSeconds;

            ++m_DrawCount;

            ScreenManager.GraphicsDevice.Clear(Color.Gray);

            int i;

            float spriteDrawSCALE = global.SCALE;
            // Sprites use SCALE, while map backgrounds and board spacing use SCALE × DSSCALE.
            float bgDrawSCALE = global.SCALE * global.DSSCALE;

            // The play width in unscaled pixels is 16 per column, plus one: MAP_WIDTH 15 gives
            // 256, and MAP_WIDTH 23 gives 384.
            int playWidth = (global.m_ActiveGameInfo.MAP_WIDTH + 1) * 16;

            // This replaces the value from LoadContent and centres on a fixed 1280×720 layout,
            // e.g. playWidth 256 and bgDrawSCALE 2 give (1280 - 512) / 2 = 384.
            global.PLAYAREA_X = (int)((1280 - (playWidth * bgDrawSCALE)) / 2);
            // The int cast comes before the halving, so the result uses integer division, e.g.
            // bgDrawSCALE 1.5 gives (int)(720 - 540) / 2 = 90.
            global.PLAYAREA_Y = (int)(720 - (360 * bgDrawSCALE)) / 2;

            //for left and right side 1-player walls.
            int shift_to_center = 0;

            // With one map, the side panels and player text move 15 screen pixels toward the board
            // on both sides; the shift is added after scaling, so it does not grow with SCALE.
            if (global.m_ActiveGameInfo.NUM_MAPS == 1)
            {
                shift_to_center = 15;
            }

            Vector2 origin = new Vector2(0, 0);

            Vector2 mapPos = new Vector2(0, 0);

            #region Background

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Deferred, SpriteBlendMode.AlphaBlend, true);

            //the entire background.
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle bonusBG = new Rectangle(0,0,viewport.Width,viewport.Height);
            
            // The full-screen background is stretched to the whole viewport in its own deferred
            // batch, so it lies beneath everything drawn afterwards.
            ScreenManager.SpriteBatch.Draw(Program.game.m_BackgroundTexture, bonusBG, Color.White);

            ScreenManager.SpriteBatch.End();

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.Immediate, SpriteBlendMode.AlphaBlend, true);

            Rectangle srcRect = new Rectangle();

            // Only two exact layouts get a map background: two maps of 15×9, or one map of 23×17.
            // Any other combination draws none.
            if (global.m_ActiveGameInfo.NUM_MAPS == 2 &&
                global.m_ActiveGameInfo.MAP_HEIGHT == 9 &&
                global.m_ActiveGameInfo.MAP_WIDTH == 15)
            {
                mapPos = new Vector2(0, 0);
                mapPos *= bgDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                srcRect = new Rectangle(0, 0, 256, 192);

                // In an Immediate batch, sprites appear in call order, so the top map comes first
                // and the bottom map (at LEVEL2_Z) is drawn over it whatever their depth values.
                ScreenManager.SpriteBatch.Draw(Program.game.BGTop, mapPos.ToInt(), srcRect, Color.White, 0, origin, bgDrawSCALE, SpriteEffects.None, 1 /* opaque */);

                mapPos = new Vector2(0, global.LEVEL2_Z);
                mapPos *= bgDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                srcRect = new Rectangle(0, 0, 256, 192);

                ScreenManager.SpriteBatch.Draw(Program.game.BGBottom, mapPos.ToInt(), srcRect, Color.White, 0, origin, bgDrawSCALE, SpriteEffects.None, .9f /* transparent */);
            }
            else if (global.m_ActiveGameInfo.NUM_MAPS == 1 &&
                global.m_ActiveGameInfo.MAP_HEIGHT == 17 &&
                global.m_ActiveGameInfo.MAP_WIDTH == 23)
            {
                // The single-map background is offset by (15, -17) and scaled by spriteDrawSCALE,
                // not bgDrawSCALE like the two-map backgrounds.
                mapPos = new Vector2(15, -17);
                mapPos *= spriteDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                srcRect = new Rectangle(0,0,737,742);

                ScreenManager.SpriteBatch.Draw(Program.game.BGMinefield_23_17, mapPos.ToInt(), srcRect, Color.White, 0, origin, spriteDrawSCALE, SpriteEffects.None, 1 /* opaque */);

                //finish line
                if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                {
                    mapPos = new Vector2(15, -17);

                    // The offset is added before scaling, so the finish line sits at (15 + 706,
                    // -17 + 106) = (721, 89) unscaled units from the play area.
                    mapPos.X += 706;
                    mapPos.Y += 106;

                    mapPos *= spriteDrawSCALE;
                    mapPos.X += global.PLAYAREA_X;
                    mapPos.Y += global.PLAYAREA_Y;

                    srcRect = new Rectangle(0, 0, 31, 551);

                    ScreenManager.SpriteBatch.Draw(Program.game.BGMinefield_FinishLine, mapPos.ToInt(), srcRect, Color.White, 0, origin, spriteDrawSCALE, SpriteEffects.None, 1 /* opaque */);
                }
            }

            ScreenManager.SpriteBatch.End();

            #endregion

            #region SideInfo

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            Texture2D infoBox = ScreenManager.HighResInfoBox;

            for (i = 0; i < 4; ++i)
            {
                // The left column holds four boxes 180 units apart, which covers 720 units of
                // height at scale 1.
                mapPos = new Vector2(-241, i * 180);
                mapPos *= spriteDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                mapPos.X += shift_to_center;

                srcRect = new Rectangle(0, 0, infoBox.Width, infoBox.Height);

                ScreenManager.SpriteBatch.Draw(infoBox, mapPos.ToInt(), srcRect, Color.White, 0, origin, spriteDrawSCALE, SpriteEffects.None, .1f /* transparent */);
            }

            for (i = 0; i < 4; ++i)
            {
                // The right column starts at the board's right edge in background scale, with the
                // same 180-unit vertical spacing as the left column.
                mapPos = new Vector2(playWidth * bgDrawSCALE, i * 180 * spriteDrawSCALE);
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                mapPos.X -= shift_to_center;

                srcRect = new Rectangle(0, 0, infoBox.Width, infoBox.Height);

                ScreenManager.SpriteBatch.Draw(infoBox, mapPos.ToInt(), srcRect, Color.White, 0, origin, spriteDrawSCALE, SpriteEffects.None, .1f /* transparent */);
            }

            ScreenManager.SpriteBatch.End();

            #endregion

            #region Game Board

            //draw non-sorted items first...

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            // Each Begin/End pair sorts only its own sprites, so the board drawn in this batch
            // always ends up beneath the object batch that follows, whatever the layer depths.
            if (global.m_ActiveGameInfo.m_GameBoard != null)
            { 
                global.m_ActiveGameInfo.m_GameBoard.Draw();
            }

            ScreenManager.SpriteBatch.End();

            //now with objects...

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            if (global.m_ActiveGameInfo.m_ObjectManager != null)
            { 
                // Object sprites are advanced here in Draw with the fixed step, so animation
                // freezes while paused and steps along with a debug step.
                global.m_ActiveGameInfo.m_ObjectManager.UpdateObjectSprites(currTimePassed);
            }

            if (global.m_ActiveGameInfo.m_GameBoard != null)
            {
                global.m_ActiveGameInfo.m_GameBoard.DrawSortedWithObjects();
            }

            ScreenManager.SpriteBatch.End();

            //foreground for level 2 bottom canvas.

            if (global.m_ActiveGameInfo.NUM_MAPS == 2 &&
                global.m_ActiveGameInfo.MAP_HEIGHT == 9 &&
                global.m_ActiveGameInfo.MAP_WIDTH == 15)
            {
                // The level-2 overlays use additive blending over the board and objects,
                // positioned like the two backgrounds above.
                ScreenManager.MySpriteBatchBegin(SpriteSortMode.Immediate, SpriteBlendMode.Additive, true);

                mapPos = new Vector2(0, 0);
                mapPos *= spriteDrawSCALE * bgDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                srcRect = new Rectangle(0, 0, 256, 192);

                ScreenManager.SpriteBatch.Draw(Program.game.OverlayTop, mapPos.ToInt(), srcRect, Color.White, 0, origin, bgDrawSCALE, SpriteEffects.None, 1 /* opaque */);

                mapPos = new Vector2(0, global.LEVEL2_Z);
                mapPos *= bgDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                srcRect = new Rectangle(0, 0, 256, 192);

                ScreenManager.SpriteBatch.Draw(Program.game.OverlayBottom, mapPos.ToInt(), srcRect, Color.White, 0, origin, bgDrawSCALE, SpriteEffects.None, .9f /* transparent */);

                ScreenManager.SpriteBatch.End();
            }

            #endregion

            #region Win Screen

            //after everything has been drawn....  entire screen write on top.

            ScreenManager.MySpriteBatchBegin(SpriteSortMode.BackToFront, SpriteBlendMode.AlphaBlend);

            // While a round runs, the timer shows the frozen winning time once a player is on the
            // right edge, and the running round time before that.
            if (global.m_ActiveGameInfo.m_RoundStarted == true)
            {
                if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
                {
                    mapPos.X = 50 * spriteDrawSCALE;
                    mapPos.Y = 15 * spriteDrawSCALE;
                    mapPos.X += global.PLAYAREA_X;
                    mapPos.Y += global.PLAYAREA_Y;

                    // The shared global StringBuilder is emptied by setting Length to 0 before
                    // each text is built, and the same buffer is reused throughout Draw.
                    global.m_StringBuilder.Length = 0;
                    global.m_StringBuilder.Append("Time: ");

                    if (GameTypes.CheckForPlayersOnRightEdgeOfPlayfield() == true)
                    {
                        global.SBAppendNumber((int)Math.Round(global.m_ActiveGameInfo.m_TimeWhenLastMinefieldRoundWasWon));
                    }
                    else
                    {
                        global.SBAppendNumber((int)Math.Round(global.m_ActiveGameInfo.m_TimeSinceRoundStarted));
                    }
  
                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, mapPos, Color.White, Color.Black);
                }
            }

            if (global.m_ActiveGameInfo.m_GameType == GameType.Minefield)
            {
                // The best-time text is right-aligned: it starts 50 pixels inside the board's
                // right edge, and its measured width is subtracted below.
                mapPos.X = (playWidth * bgDrawSCALE) - 50;
                mapPos.Y = 15 * spriteDrawSCALE;
                mapPos.X += global.PLAYAREA_X;
                mapPos.Y += global.PLAYAREA_Y;

                global.m_StringBuilder.Length = 0;

                // The best-time slot is m_NumMines / 10 - 1, so the mine count is expected to be
                // at least 10, e.g. 10 to 19 mines read slot 0 and 30 mines read slot 2.
                if (global.m_SaveInfo.m_BestTimes[(global.m_ActiveGameInfo.m_NumMines / 10) - 1] == SaveInfo.UNSET_TIME)
                {
                    global.m_StringBuilder.Append("Best Time: Unset");
                }
                else
                {
                    global.m_StringBuilder.Append("Best Time: ");
                    global.SBAppendNumber((int)Math.Round(global.m_SaveInfo.m_BestTimes[(global.m_ActiveGameInfo.m_NumMines / 10) - 1],2));
                }

                mapPos.X -= ScreenManager.GameFont.MeasureString(global.m_StringBuilder).X;

                ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, mapPos, Color.White, Color.Black);
            }

            #endregion

            #region Player Info

            origin.X = 0;

            int drawnplayers = 0;

            // There are eight player slots: even slots go in the left column and odd slots in the
            // right, with row i / 2 spaced 90 × bgDrawSCALE apart. For example, slot 5 is drawn on
            // the right in row 2.
            for (i = 0; i < 8; ++i)
            {
                float plus_left_x = (-241 * spriteDrawSCALE) + global.PLAYAREA_X;
                float plus_right_x = (playWidth * bgDrawSCALE) + global.PLAYAREA_X;
                plus_left_x += shift_to_center;
                plus_right_x -= shift_to_center;

                Vector2 start_of_all_text = new Vector2(0, global.PLAYAREA_Y);

                int local_i = i;

                if (local_i % 2 == 0)
                {
                    start_of_all_text.X = plus_left_x;
                }
                else
                {
                    start_of_all_text.X = plus_right_x;
                }

                start_of_all_text.Y += (local_i / 2) * (90 * bgDrawSCALE);

                int controller = -1;
                int playerNum = -1;

                int machineController = -1;

                if (global.m_ActiveGameInfo.m_Players[i] != null)
                {
                    controller = global.m_ActiveGameInfo.m_Players[i].m_ControllerNum;
                }

                // The controller slot splits into pad index and half: slot 5 gives playerNum 2
                // (shown as "3") and machineController 1 (the right half of ControllerPic).
                if (controller != -1)
                {
                    playerNum = controller/2;
                    machineController = controller %2;
                }

                mapPos = new Vector2(0, 0);

                // There are three panel states: an existing dead player shows the name plus "Wait
                // for next round"; an empty slot during a round shows only the wait text; an empty
                // slot before the round invites joining.
                if (global.m_ActiveGameInfo.m_Players[i] == null ||
                    global.m_ActiveGameInfo.m_Players[i].m_Dead == true)
                {
                    if (global.m_ActiveGameInfo.m_Players[i] != null ||
                        global.m_ActiveGameInfo.m_RoundStarted == true)
                    {
                        if (global.m_ActiveGameInfo.m_Players[i] != null)
                        {
                            global.m_StringBuilder.Length = 0;

                            if (global.m_ActiveGameInfo.m_Players[i].m_Name == "")
                            {
                                global.m_StringBuilder.Append(global.m_ActiveGameInfo.m_Players[i].m_GamerTag);
                                global.m_StringBuilder.Append("(x)");
                            }
                            else
                            {
                                global.m_StringBuilder.Append(global.m_ActiveGameInfo.m_Players[i].m_Name);
                            }

                            mapPos.X = 30 * spriteDrawSCALE;
                            mapPos.Y = 16 * spriteDrawSCALE;

                            ScreenManager.DrawString(ScreenManager.GameFont, global.m_ActiveGameInfo.m_Players[i].m_NameToDisplay, start_of_all_text + mapPos, Color.White, Color.Gray);
                        }

                        mapPos.X = 45 * spriteDrawSCALE;
                        mapPos.Y = 65 * spriteDrawSCALE;

                        ScreenManager.DrawString(ScreenManager.GameFont, "Wait for", start_of_all_text + mapPos, Color.White, Color.Black);
                        
                        mapPos.X = 40 * spriteDrawSCALE;
                        mapPos.Y = 85 * spriteDrawSCALE;

                        ScreenManager.DrawString(ScreenManager.GameFont, "next round.", start_of_all_text + mapPos, Color.White, Color.Black);
                    }
                    else
                    {
                        mapPos.X = 20;
                        mapPos.Y = 45;
                        mapPos *= spriteDrawSCALE;

                        Vector2 size = ScreenManager.GameFont.MeasureString("Choose");

                        // Text is centred on x = 110 units by subtracting half its unscaled width
                        // before scaling, e.g. a width of 60 gives (110 - 30) × scale.
                        mapPos.X = (110 - (size.X / 2)) * spriteDrawSCALE;

                        ScreenManager.DrawString(ScreenManager.GameFont, "Choose", start_of_all_text + mapPos, Color.White, Color.Black);

                        mapPos.X = 20;
                        mapPos.Y = 65;
                        mapPos *= spriteDrawSCALE;

                        size = ScreenManager.GameFont.MeasureString("'Add Player'");

                        mapPos.X = (110 - (size.X / 2)) * spriteDrawSCALE;

                        ScreenManager.DrawString(ScreenManager.GameFont, "'Add Player'", start_of_all_text + mapPos, Color.White, Color.Black);

                        mapPos.X = 20;
                        mapPos.Y = 85;
                        mapPos *= spriteDrawSCALE;

                        size = ScreenManager.GameFont.MeasureString("to join.");

                        mapPos.X = (110 - (size.X / 2)) * spriteDrawSCALE;

                        ScreenManager.DrawString(ScreenManager.GameFont, "to join.", start_of_all_text + mapPos, Color.White, Color.Black);
                    }
                }
                else
                {
                    ++drawnplayers;

                    mapPos.X = 30 * spriteDrawSCALE;
                    mapPos.Y = 15 * spriteDrawSCALE;

                    Vector2 stringMeasure = ScreenManager.GameFont.MeasureString(global.m_ActiveGameInfo.m_Players[i].m_NameToDisplay);

                    float scale = 190.0f / stringMeasure.X;

                    if (scale > 1.00f)
                    {
                        scale = 1.00f;
                    }

                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_ActiveGameInfo.m_Players[i].m_NameToDisplay, start_of_all_text + mapPos, Color.White, Color.Gray);

                    SpriteEffects local_effect = SpriteEffects.None;

                    float local_drawscale = 1;

                    mapPos.X = 20 * spriteDrawSCALE;
                    mapPos.Y = 50 * spriteDrawSCALE;

                    TilesInfo local_ti = CBombTI.TI;

                    // Each icon uses twice the original size of frame 0 and is drawn at scale 1.
                    // The last argument, named local_drawscale, is the layer depth, so icons sort
                    // at depth 1 in this BackToFront batch.
                    srcRect = new Rectangle(0, 0, local_ti.OrigWidth[0] * 2, local_ti.OrigHeight[0] * 2);

                    Program.game.screenManager.SpriteBatch.Draw(local_ti.Texture, (start_of_all_text + mapPos).ToInt(), srcRect, Color.White, 0, origin, 1, local_effect, local_drawscale);

                    // The 40/3 offsets are raw pixels added after scaling, so the count's gap from
                    // its icon does not change with SCALE.
                    mapPos.X += 40;
                    mapPos.Y += 3;

                    global.m_StringBuilder.Length = 0;
                    global.SBAppendNumber(global.m_ActiveGameInfo.m_Players[i].m_NumBombs);

                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Black);

                    mapPos.X = 20 * spriteDrawSCALE;
                    mapPos.Y = 85 * spriteDrawSCALE;

                    local_ti = CPowerUpGasTI.TI;

                    srcRect = new Rectangle(0, 0, local_ti.OrigWidth[0] * 2, local_ti.OrigHeight[0] * 2);

                    Program.game.screenManager.SpriteBatch.Draw(local_ti.Texture, (start_of_all_text + mapPos).ToInt(), srcRect, Color.White, 0, origin, 1, local_effect, local_drawscale);

                    mapPos.X += 40;
                    mapPos.Y += 3;

                    global.m_StringBuilder.Length = 0;
                    global.SBAppendNumber(global.m_ActiveGameInfo.m_Players[i].m_Power);

                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Black);

                    mapPos.X = 20 * spriteDrawSCALE;
                    mapPos.Y = 120 * spriteDrawSCALE;

                    local_ti = CPowerUpBeansTI.TI;

                    srcRect = new Rectangle(0, 0, local_ti.OrigWidth[0] * 2, local_ti.OrigHeight[0] * 2);

                    Program.game.screenManager.SpriteBatch.Draw(local_ti.Texture, (start_of_all_text + mapPos).ToInt(), srcRect, Color.White, 0, origin, 1, local_effect, local_drawscale);

                    mapPos.X += 40;
                    mapPos.Y += 3;

                    global.m_StringBuilder.Length = 0;
                    global.SBAppendNumber(global.m_ActiveGameInfo.m_Players[i].m_NumGas);

                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Black);

                    // Controller hints are drawn only for players whose machine number matches
                    // this machine: a pad picture for slots 0 to 7, or a key-layout text for slots
                    // 8 and 9.
                    if (global.m_ActiveGameInfo.m_Players[i].m_MachineNum == global.m_ActiveGameInfo.m_MachineNumber)
                    {
                        if (controller < 8 && controller >= 0)
                        {
                            mapPos.X = 140 * spriteDrawSCALE;
                            mapPos.Y = 50 * spriteDrawSCALE;

                            if (machineController == 0)
                            {
                                // ControllerPic holds two side-by-side halves; machineController
                                // picks the left half for 0 and the right half for 1.
                                srcRect = new Rectangle(0,0,(Program.game.ControllerPic.Width/2),(Program.game.ControllerPic.Height));
                            }
                            else
                            {
                                srcRect = new Rectangle(Program.game.ControllerPic.Width/2,0,(Program.game.ControllerPic.Width/2),(Program.game.ControllerPic.Height));
                            }

                            Rectangle rect = new Rectangle((int)(start_of_all_text.X + mapPos.X + (0 * spriteDrawSCALE)),
                                (int)(start_of_all_text.Y + mapPos.Y + (0 * spriteDrawSCALE)),
                                (int)(40 * spriteDrawSCALE),
                                (int)(80 * spriteDrawSCALE));

                            this.ScreenManager.SpriteBatch.Draw(Program.game.ControllerPic,rect, srcRect, new Color(255, 255, 255, 255));

                            mapPos.X = 190 * spriteDrawSCALE;
                            mapPos.Y = 75 * spriteDrawSCALE;

                            global.m_StringBuilder.Length = 0;
                            // The number shown is the one-based pad index, e.g. slot 6 shows "4".
                            global.SBAppendNumber(playerNum + 1);

                            ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Black);
                        }
                        else if (controller == 8)
                        {
                            mapPos.X = 90 * spriteDrawSCALE;
                            mapPos.Y = 60 * spriteDrawSCALE;

                            ScreenManager.DrawString(ScreenManager.GameFont, " Arrows\nInsert,Del", start_of_all_text + mapPos, Color.White, Color.Black);
                        }
                        else if (controller == 9)
                        {
                            mapPos.X = 110 * spriteDrawSCALE;
                            mapPos.Y = 60 * spriteDrawSCALE;

                            ScreenManager.DrawString(ScreenManager.GameFont, "I,J,K,L\n  Z,X", start_of_all_text + mapPos, Color.White, Color.Black); 
                        }
                    }

                    float local_scale = global.SCALE;

                    int local_color = global.m_ActiveGameInfo.m_Players[i].m_Color;

                    int team = global.m_ActiveGameInfo.m_Players[i].QueryPlayerTeam();

                    Color modColor = Color.White;

                    // In team games, teams 0 to 7 replace the player's own colour with a fixed
                    // team colour; any other team value keeps the player's colour.
                    if (global.m_ActiveGameInfo.m_TeamGame == true)
                    {
                        if (team == 0)
                        {
                            local_color = (int)global.COLORS.YELLOW;
                        }
                        else if (team == 1)
                        {
                            local_color = (int)global.COLORS.PINK;
                        }
                        else if (team == 2)
                        {
                            local_color = (int)global.COLORS.BLUE;
                        }
                        else if (team == 3)
                        {
                            local_color = (int)global.COLORS.GREEN;
                        }
                        else if (team == 4)
                        {
                            local_color = (int)global.COLORS.ORANGE;
                        }
                        else if (team == 5)
                        {
                            local_color = (int)global.COLORS.RED;
                        }
                        else if (team == 6)
                        {
                            local_color = (int)global.COLORS.BLACK;
                        }
                        else if (team == 7)
                        {
                            local_color = (int)global.COLORS.WHITE;
                        }
                    }

                    // The colour value is used directly as an index into m_PlayerTextures, so it
                    // must be within that array.
                    Texture2D local_tex = Program.game.m_PlayerTextures[local_color];

                    if (global.m_ActiveGameInfo.m_Players[i].m_IsAGhost == true)
                    {
                        // Scaling the whole Color fades a ghost by its transparency, e.g. 128
                        // gives a factor of about 0.5.
                        modColor *= global.m_ActiveGameInfo.m_Players[i].m_GhostTranparency / 255.0f;
                    }

                    mapPos.X = 80 * spriteDrawSCALE;
                    mapPos.Y = 50 * spriteDrawSCALE;

                    // The portrait is one 64×64 cell taken from y = 192 of the player texture.
                    srcRect = new Rectangle(0, 192, 64, 64);

                    Program.game.screenManager.SpriteBatch.Draw(local_tex, (start_of_all_text + mapPos).ToInt(), srcRect, modColor, 0, origin, local_scale, local_effect, local_drawscale);

                    mapPos.X = 105 * spriteDrawSCALE;
                    mapPos.Y = 100 * spriteDrawSCALE;

                    if (global.m_ActiveGameInfo.m_TeamGame == true)
                    {
                        global.m_StringBuilder.Length = 0;
                        global.SBAppendNumber(team+1);

                        ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Gray);
                    }

                    mapPos.X = 110 * spriteDrawSCALE;
                    mapPos.Y = 125 * spriteDrawSCALE;

                    global.m_StringBuilder.Length = 0;
                    global.m_StringBuilder.Append("Wins: ");
                    global.SBAppendNumber(global.m_ActiveGameInfo.m_Players[i].m_Wins);

                    ScreenManager.DrawString(ScreenManager.GameFont, global.m_StringBuilder, start_of_all_text + mapPos, Color.White, Color.Gray);

                    // Name tags follow the sprite's screen position: the text is centred on it,
                    // then moved 32 pixels right, e.g. a 40-pixel-wide name starts at pos.X + 12.
                    if (global.m_ShowNames == true && global.m_ActiveGameInfo.m_Players[i].m_Dead == false)
                    {
                        Vector2 dims = ScreenManager.GameFontSmall.MeasureString(global.m_ActiveGameInfo.m_Players[i].m_NameToDisplay);
                        Vector2 pos = global.m_ActiveGameInfo.m_Players[i].QuerySpriteLocationOnScreen();

                        pos.X = pos.X - (dims.X / 2);
                        pos.X = pos.X + (32);

                        Color stringColor = Color.White;
                        Color outColor = Color.Black;

                        if (global.m_ActiveGameInfo.m_Players[i].m_IsAGhost == true)
                        {
                            // Ghosts get weaker text and outline factors (0.5 and 32/255) than
                            // living players (196/255 and 49/255).
                            stringColor *= .5f;
                        }
                        else
                        {
                            stringColor *= 196.0f / 255.0f;
                        }

                        if (global.m_ActiveGameInfo.m_Players[i].m_IsAGhost == true)
                        {
                            outColor *= 32.0f / 255.0f;
                        }
                        else
                        {
                            outColor *= 49.0f / 255.0f;
                        }

                        ScreenManager.DrawString(ScreenManager.GameFontSmall, global.m_ActiveGameInfo.m_Players[i].m_NameToDisplay, pos, stringColor, outColor);
                    }
                }
            }

            // Incremented once per Draw call.
            ++global.m_TicksSinceLastSecond;

            ScreenManager.SpriteBatch.End();

            #endregion

            // The host-only prompt uses the same condition as the Y handling in HandleInput and is
            // placed at a fixed spot, lower when two maps are shown.
            if (global.m_ActiveGameInfo.m_HostMachine == true && global.m_ActiveGameInfo.m_RoundStarted == true)
            {
                if (global.m_ActiveGameInfo.m_ObjectManager.AreAllLivingPlayersAIs() == true)
                {
                    int mx = 400;
                    int my;

                    if (global.m_ActiveGameInfo.NUM_MAPS == 2)
                    {
                        my = 335;
                    }
                    else
                    {
                        my = 45;
                    }

                    Vector2 drawpos = new Vector2(mx, my);

                    global.m_StringBuilder.Length = 0;

                    global.m_StringBuilder.Append("Only AIs left. Press !$Y! to end game.");

                    ScreenManager.DrawTextWithSymbols(drawpos.ToInt(), global.m_StringBuilder, ScreenManager.GameFont, Color.White, Color.Black);
                }
            }
        }

        #endregion

        #region private fields

        /// <summary>
        /// Update chooses among these presence values every frame; Presence_Paused is set only on
        /// the local pause path.
        /// </summary>
        const GamerPresenceMode Presence_Paused = (GamerPresenceMode)48;
        const GamerPresenceMode Presence_BattleOnline = (GamerPresenceMode)6;
        const GamerPresenceMode Presence_ChallengeOnline = (GamerPresenceMode)5;
        const GamerPresenceMode Presence_WaitingForPlayers = (GamerPresenceMode)43;
        const GamerPresenceMode Presence_Selecting = (GamerPresenceMode)44;
        const GamerPresenceMode Presence_BattleSinglePlayer = (GamerPresenceMode)7;
        const GamerPresenceMode Presence_BattleLocal = (GamerPresenceMode)4;
        const GamerPresenceMode Presence_ChallengeSinglePlayer = (GamerPresenceMode)36;

        /// <summary>
        /// 0 means real frame times; any other value becomes the fixed step in both Update and
        /// Draw.
        /// </summary>
        float DEBUG_TIME_PASSED = 0;

        ContentManager m_Content;

        NetworkSession networkSession;

        EventHandler<NetworkSessionEndedEventArgs> sessionEndedHandler;
        EventHandler<GameStartedEventArgs> gameStartedHandler;
        EventHandler<GamerJoinedEventArgs> gamerJoinedHandler;
        EventHandler<GamerLeftEventArgs> gamerLeftHandler;

        /// <summary>
        /// The next machine number the server hands to a remote joiner; it increases by one per
        /// welcome and is never given back when a gamer leaves.
        /// </summary>
        public int m_NextUniqueMachineNumber;

        BombMain m_BombMain;

        /// <summary>
        /// Update and Draw each increase their own counter, and each records its own time.
        /// </summary>
        int m_UpdateCount;
        int m_DrawCount;

        float m_LastUpdateTime;
        float m_LastDrawTime;

        /// <summary>
        /// Set by focus loss, pad disconnection or the Pause button during a round; Update consumes
        /// it once per frame.
        /// </summary>
        bool m_RequestPause;

        #endregion

        #region networking helper functions

        void networkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // The session is disposed first, so Update and the other handlers see a null session
            // from here on.
            if (networkSession != null)
            {
                networkSession.Dispose();
                global.m_ActiveGameInfo.m_NetworkSession = null;
                networkSession = null;
            }

            // If the screen is still running, every screen is removed and the main menu is loaded
            // through LoadingScreen, with LoadMainMenuScreen as the completion callback.
            if (IsExiting == false)
            {
                Program.game.screenManager.RemoveAllScreensUpToLevel(0);

                LoadingScreen.Load(ScreenManager, new EventHandler<FinishedLoadingEventArgs>(LoadMainMenuScreen), false,null, -1);
            }
        }

        /// <summary>
        /// The background screen is added before the menu so that the menu sits on top of it.
        /// </summary>
        public void LoadMainMenuScreen(object sender, FinishedLoadingEventArgs e)
        {
            ScreenManager.AddScreen(new Screen_Background());
            ScreenManager.AddScreen(new Screen_MainMenu());
        }

        void networkSession_GameStarted(object sender, GameStartedEventArgs e)
        {
        }

        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Only the server sends welcomes. A local gamer on the server returns early, so no
            // "entered" message is shown for it, while clients show the message for every join.
            if (global.m_ActiveGameInfo.m_GameServer == true)
            {
                if (e.Gamer.IsLocal == true)
                {
                    return;
                }
                else
                {
                    MessageWelcome msg = new MessageWelcome();

                    // Remote joiners get consecutive numbers, e.g. the first gets 1 and the second
                    // gets 2.
                    msg.machinenumber = m_NextUniqueMachineNumber;

                    // The welcome is sent only to the gamer who joined.
                    msg.Send(e.Gamer);
                    msg.SAFE_REDUCEREFANDDELETE(msg);

                    ++m_NextUniqueMachineNumber;
                }
            }

            Program.game.AddMessageString(e.Gamer.Gamertag + " entered the game.");
        }

        void networkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            // The departure is passed to the message layer with the current session before the
            // notice is shown; once the session is disposed, this field is null.
            XNANetMessages.HandleMachineLeft(networkSession, e.Gamer);

            Program.game.AddMessageString(e.Gamer.Gamertag + " left the game.");
        }

        #endregion
    }
}
