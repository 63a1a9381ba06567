/*
 * The screen polls the sign-in state of the gamers each frame and rebuilds its menu entries to
 * match: a sign-in entry, system link entries, or Xbox LIVE entries plus system link ones.
 * Selecting an entry routes to a handler that checks trial mode and online privileges for LIVE
 * options, then starts an asynchronous NetworkSession create, find or join. Each of these shows a
 * NetworkBusyScreen whose OperationCompleted event calls the matching End step. A created or
 * joined session goes to LoadLobbyScreen, which loads through LoadingScreen using the controller
 * recorded by OnSelectEntry. Every failure shows a message box and writes the exception message to
 * the console.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace CymeVan
{
    /// <summary>
    /// Menu screen for signing in and for creating or joining network sessions.
    /// </summary>
    public class ScreenLiveMainMenu : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Index of the controller that last selected an entry, written by OnSelectEntry and read
        /// by LoadLobbyScreen when it hands the session to LoadingScreen. It holds -1 until a
        /// selection is made.
        /// </summary>
        private int m_LastControllerToPressAMenuButton;

        #endregion

        #region Enums

        /// <summary>
        /// Menu states that drive which entries exist; only the State setter turns a state into
        /// entries.
        /// </summary>
        private enum LiveMainMenuState
        {
            /// <summary>
            /// Initial value, so the first assignment from Update always differs from it and builds
            /// the first set of entries.
            /// </summary>
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLive
        }

        #endregion

        /// <summary>
        /// Constructor; the menu contents are filled in when the sign-in state is known.
        /// </summary>
        public ScreenLiveMainMenu()
        {
            // -1 marks that no controller has selected an entry yet.
            m_LastControllerToPressAMenuButton = -1;
        }

        private LiveMainMenuState state = LiveMainMenuState.Empty;
        private LiveMainMenuState State 
        {
            get
            {
                return state;
            }
            set
            {
                // Update assigns State every frame, so without this early return the entries would
                // be removed and added again on every frame rather than only when the sign-in
                // state changes.
                if (state == value)
                    return;

                state = value;

                if ( MenuEntries != null )
                {
                    // Every case removes the old entries with their callbacks first, so entries
                    // from the previous state never carry over. Empty has no case and leaves the
                    // entries as they are.
                    switch (state)
                    {
                        case LiveMainMenuState.SignedOut:
                            {
                                while (MenuEntries.Count > 0) RemoveMenuEntry(0);
                                // A signed-out player can only sign in; no session entries exist
                                // until a gamer appears.
                                AddMenuEntry("Sign In", OnSelect_SignIn);
                            }
                            break;

                        case LiveMainMenuState.SignedInLocal:
                            {
                                while (MenuEntries.Count > 0) RemoveMenuEntry(0);
                                // Local-only gamers get just system link, which needs no LIVE
                                // connection. The order of AddMenuEntry calls sets the entry order
                                // on screen.
                                AddMenuEntry("Create System Link Session", OnSelect_SystemLink_CreateSession);
                                AddMenuEntry("Join System Link Session", OnSelect_SystemLink_JoinSession);
                            }
                            break;

                        case LiveMainMenuState.SignedInLive:
                            {
                                while (MenuEntries.Count > 0) RemoveMenuEntry(0);
                                // Quick Match is listed first, followed by the LIVE create and
                                // join entries and then the same two system link entries offered
                                // in the local state.
                                AddMenuEntry("Quick Match", OnSelect_Live_QuickMatch);
                                AddMenuEntry("Create Xbox LIVE Session", OnSelect_Live_CreateSession);
                                AddMenuEntry("Join Xbox LIVE Session", OnSelect_Live_JoinSession);
                                AddMenuEntry("Create System Link Session", OnSelect_SystemLink_CreateSession);
                                AddMenuEntry("Join System Link Session", OnSelect_SystemLink_JoinSession);
                            }
                            break;
                    }
                }
            }
        }

        #region Update and Render

        /// <summary>
        /// Update the menu entries to match the sign-in state of the gamers.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // One gamer on LIVE is enough. For example, with two gamers signed in, one local and
            // one on LIVE, the loop stops at the LIVE one and the state becomes SignedInLive.
            bool gamerIsOnline = false;

            // SignedInGamer.SignedInGamers and Gamer.SignedInGamers name the same static
            // collection inherited from Gamer, so the count and the loop see the same gamers.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.IsSignedInToLive)
                    {
                        gamerIsOnline = true;
                        break;
                    }
                }

                // No gamer on LIVE gives SignedInLocal. No gamer at all takes the else branch and
                // gives SignedOut.
                State = gamerIsOnline ? LiveMainMenuState.SignedInLive : LiveMainMenuState.SignedInLocal;
            }
            else
            {
                State = LiveMainMenuState.SignedOut;
            }

            // The entries are brought up to date before the base menu update runs for this frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Accept press of the B button to purchase the game
        /// </summary>
        protected void MessageBox_PurchaseGame_Accepted(object sender, MessageBoxEventArgs e)
        {
            // Hooked to the Cancelled event of the trial message box, so it runs on the B choice
            // labelled Purchase Game. The purchase attempt goes to the controller that dismissed
            // the box.
            ScreenManager.AttemptToBuyGame(e.controller);
        }

        /// <summary>
        /// Handle the selection of the quick match command.
        /// </summary>
        protected void OnSelect_Live_QuickMatch(object sender, MenuInputEventArgs e)
        {
            // The trial check comes before the privilege check, so a trial player sees the
            // purchase offer whatever their privileges are.
            if (Guide.IsTrialMode)
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("Online play not available in trial mode.");
                // The usage text labels A as Ok and B as Purchase Game. Only Cancelled is
                // subscribed, so the Ok choice just closes the box.
                messagebox.m_UsageText = "!\n!$A! Ok     !$B!Purchase Game";
                messagebox.Cancelled += MessageBox_PurchaseGame_Accepted;
                ScreenManager.AddScreen(messagebox);
                return;
            }

            // The gamer is looked up on the controller that made the selection. If that controller
            // has no signed-in gamer, the result is null and the not-allowed box shows, even when
            // a gamer on another controller is on LIVE.
            SignedInGamer gamer = global.FindSignedInGamerOnController(e.controller);

            if ( gamer != null && gamer.Privileges.AllowOnlineSessions )
            {
                // Privileges passed, so the quick match search starts with a single local gamer.
                QuickMatchSession();
            }
            else
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("You are not allowed to play online.");
                messagebox.m_UsageText = "!\n!$A! Ok";
                this.ScreenManager.AddScreen(messagebox);
            }
        }
        /// <summary>
        /// Same trial and privilege gating as quick match, then creates a PlayerMatch session, the
        /// LIVE session type.
        /// </summary>
        protected void OnSelect_Live_CreateSession(object sender, MenuInputEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("Online play not available in trial mode.");
                messagebox.m_UsageText = "!\n!$A! Ok     !$B!Purchase Game";
                messagebox.Cancelled += MessageBox_PurchaseGame_Accepted;
                ScreenManager.AddScreen(messagebox);
                return;
            }

            SignedInGamer gamer = global.FindSignedInGamerOnController(e.controller);

            if (gamer != null && gamer.Privileges.AllowOnlineSessions )
            {
                CreateSession(NetworkSessionType.PlayerMatch);
            }
            else
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("You are not allowed to play online.");
                messagebox.m_UsageText = "!\n!$A! Ok";
                this.ScreenManager.AddScreen(messagebox);
            }
        }
        /// <summary>
        /// Same trial and privilege gating as quick match, then opens a results screen for
        /// PlayerMatch sessions.
        /// </summary>
        protected void OnSelect_Live_JoinSession(object sender, MenuInputEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("Online play not available in trial mode.");
                messagebox.m_UsageText = "!\n!$A! Ok     !$B!Purchase Game";
                messagebox.Cancelled += MessageBox_PurchaseGame_Accepted;
                ScreenManager.AddScreen(messagebox);
                return;
            }

            SignedInGamer gamer = global.FindSignedInGamerOnController(e.controller);

            if ( gamer != null && gamer.Privileges.AllowOnlineSessions )
            {
                // Unlike quick match, the player chooses from the found sessions on the results
                // screen.
                FindSession(NetworkSessionType.PlayerMatch);
            }
            else
            {
                MessageBoxScreen messagebox = new MessageBoxScreen("You are not allowed to play online.");
                messagebox.m_UsageText = "!\n!$A! Ok";
                this.ScreenManager.AddScreen(messagebox);
            }
        }
        /// <summary>
        /// System link skips the trial and privilege checks. Any GamerPrivilegeException is still
        /// caught inside CreateSession.
        /// </summary>
        protected void OnSelect_SystemLink_CreateSession(object sender, MenuInputEventArgs e)
        {
            CreateSession(NetworkSessionType.SystemLink);
        }
        /// <summary>
        /// Goes straight to the results screen for SystemLink sessions.
        /// </summary>
        protected void OnSelect_SystemLink_JoinSession(object sender, MenuInputEventArgs e)
        {
            FindSession(NetworkSessionType.SystemLink);
        }
        /// <summary>
        /// Opens the sign-in guide for one pane, without limiting it to online profiles. Any
        /// exception from the guide is ignored, so the menu stays as it was and the entry can be
        /// chosen again. Update picks up a new sign-in on a later frame.
        /// </summary>
        protected void OnSelect_SignIn(object sender, MenuInputEventArgs e)
        {
            try
            {
                // Prompt for sign-in.
                Guide.ShowSignIn(1, false);
            }
            catch ( Exception )
            {
            }
        }

        #endregion

        #region Handle Actions

        /// <summary>
        /// Backing out closes this screen with no further handling.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
        }

        protected override void OnSelectEntry(int entryIndex, int controller)
        {
            // Only the controller is kept here; the entry callbacks do the work. The value is read
            // later when a session reaches LoadLobbyScreen.
            m_LastControllerToPressAMenuButton = controller;
        }

        #endregion


        #region Network Session Setup/Joining

        /// <summary>
        /// Searches PlayerMatch sessions for one local gamer, with null search properties, so
        /// sessions are not filtered on properties. Completion is reported through the busy
        /// screen's OperationCompleted event rather than an AsyncCallback, so the callback and
        /// state arguments are null.
        /// </summary>
        void QuickMatchSession()
        {
            try
            {
                // Search for sessions
                IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType.PlayerMatch,
                                                                1, null, null, null);
                // Show the "Searching for sessions" screen.
                NetworkBusyScreen searchingForSession;
                searchingForSession = new NetworkBusyScreen("Searching for a session...", result);
                // QuickMatchSearchCompleted ends the find and either joins the first result or
                // reports no matches.
                searchingForSession.OperationCompleted += QuickMatchSearchCompleted;
                this.ScreenManager.AddScreen(searchingForSession);
            }
            catch (NetworkException e)
            {
                // Load simplified error message dialog box
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed searching for the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                // Both buttons route to the same empty handler, so either choice just dismisses
                // the box.
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to search for session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to search " +
                                                                "for a session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
            }
        }
        /// <summary>
        /// Create a new game session, either over a local system link or online.
        /// </summary>
        void CreateSession(NetworkSessionType sessionType)
        {
            // Set the client machine number to correspond to the Host
            global.m_ActiveGameInfo.m_MachineNumber = -1;

            try
            {
                // These properties are attached to the new session. The searches in this screen
                // pass null properties, so these values do not filter the finds made here.
                NetworkSessionProperties properties = new NetworkSessionProperties();
                properties[0] = global.CompiledDay();
                properties[1] = 1;

                // Create a new session.
                IAsyncResult result = NetworkSession.BeginCreate(sessionType, 4, 31, 0,
                                                                properties, null, null);
                // Show the "Creating session" screen.
                NetworkBusyScreen creatingSession = new NetworkBusyScreen("Creating a session...", result);

                // The busy screen holds the IAsyncResult from BeginCreate, which allows 4 local
                // gamers, 31 gamers in all and 0 private slots. SessionCreated ends the create
                // when the operation finishes.
                creatingSession.OperationCompleted += SessionCreated;
                this.ScreenManager.AddScreen(creatingSession);
            }
            catch (NetworkException e)
            {
                // Load simplified error message dialog box
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed creating the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to create session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to create " +
                                                                "a session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Insufficient privilege to create session:  " + e.Message);
            }
        }
        /// <summary>
        /// Search for an existing network session.
        /// </summary>
        void FindSession(NetworkSessionType sessionType)
        {
            // Create the session results screen.
            SearchResultsScreen sessionResultsScreen = new SearchResultsScreen(sessionType);
            // The results screen is added before the busy screen, so it sits beneath it while the
            // search runs and receives the results when the search finishes.
            sessionResultsScreen.ScreenManager = this.ScreenManager;
            this.ScreenManager.AddScreen(sessionResultsScreen);

            try
            {
                // sessionType decides whether this searches LIVE player matches or system link
                // sessions, for one local gamer and with no property filter.
                IAsyncResult result = NetworkSession.BeginFind(sessionType, 1, null, null, null);

                // Show the "Searching for sessions" screen.
                NetworkBusyScreen searchingForSession;
                searchingForSession = new NetworkBusyScreen("Searching for a session...", result);
                // Completion goes to the results screen's SessionsFound, not to a handler on this
                // screen.
                searchingForSession.OperationCompleted += sessionResultsScreen.SessionsFound;
                this.ScreenManager.AddScreen(searchingForSession);
            }
            catch (NetworkException e)
            {
                // Load simplified error message dialog box
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed searching for the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to search for session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to search " +
                                                                "for a session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
            }
        }

        /// <summary>
        /// Called when a session has been found for QuickMatch.
        /// </summary>
        void QuickMatchSearchCompleted(object sender, OperationCompletedEventArgs e)
        {
            // availableSessions stays null when EndFind throws a NetworkException, and the null
            // check below then shows the no-matches box.
            AvailableNetworkSessionCollection availableSessions = null;
            try
            {
                availableSessions = NetworkSession.EndFind(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                // A search that failed finds no sessions, so the "No matches" box below shows.
                System.Console.WriteLine("Failed to search for session:  " + ex.Message);
            }

            // Only the first session is tried. For example, with three sessions found, index 0 is
            // joined and the other two are ignored.
            if (availableSessions != null && availableSessions.Count > 0)
            {
                try
                {
                    // Join the session.
                    IAsyncResult result = NetworkSession.BeginJoin(availableSessions[0], null, null);
                    // Show the "Joining session" screen.
                    NetworkBusyScreen joiningSession;
                    joiningSession = new NetworkBusyScreen("Joining the session...", result);
                    // QuickMatchSessionJoined ends the join and moves to the lobby on success.
                    joiningSession.OperationCompleted += QuickMatchSessionJoined;
                    this.ScreenManager.AddScreen(joiningSession);
                }
                catch (NetworkException ex)
                {
                    // Load simplified error message dialog box
                    MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                    messageBox.m_UsageText = "!\n!$A! OK";
                    messageBox.Accepted += FailedMessageBox;
                    messageBox.Cancelled += FailedMessageBox;
                    this.ScreenManager.AddScreen(messageBox);
                    System.Console.WriteLine("Failed to join session:  " + ex.Message);
                }
                catch (GamerPrivilegeException ex)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to " +
                                                                    "join a session.");
                    messageBox.m_UsageText = "!\n!$A! OK";
                    messageBox.Accepted += FailedMessageBox;
                    messageBox.Cancelled += FailedMessageBox;
                    this.ScreenManager.AddScreen(messageBox);
                    System.Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
                }
            }
            else                   
            {
                // Shown both for an empty result and for a find that threw, since both leave no
                // session to join.
                MessageBoxScreen messageBox = new MessageBoxScreen("No matches were found.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
            }
        }

        /// <summary>
        /// Called when a new session has been created.
        /// </summary>
        void SessionCreated(object sender, OperationCompletedEventArgs e)
        {
            // networkSession stays null if EndCreate throws, so the error box shows and the lobby
            // is skipped.
            NetworkSession networkSession = null;

            try
            {
                // End the async create phase started by CreateSession.
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                // Load simplified error message dialog box
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed creating the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to create session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to create " +
                                                                "a session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Insufficient privilege to create session:  " + ex.Message);
            }

            // Host migration is turned on and joining during play is turned off only after a
            // successful create, before the session is handed to the lobby.
            if (networkSession != null)
            {
                // Host migration allowed
                networkSession.AllowHostMigration = true;

                // No player join in progress
                networkSession.AllowJoinInProgress = false;

                // Hands the session on together with the controller recorded in OnSelectEntry.
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// Called when a session has been joined.
        /// </summary>
        void QuickMatchSessionJoined(object sender, OperationCompletedEventArgs e)
        {
            // networkSession stays null if EndJoin throws, so only the error box shows.
            NetworkSession networkSession = null;

            try
            {
                //  End the async join phase started by QuickMatchSearchCompleted.
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                // Load simplified error message dialog box
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Failed to join session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to " +
                                                                "join a session.");
                messageBox.m_UsageText = "!\n!$A! OK";
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);
                System.Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                // The joined session goes through the same lobby path as a created one. Its host
                // and join settings are left unchanged here.
                LoadLobbyScreen(networkSession);
            }
        }

        #endregion

        #region ScreenLoading

        /// <summary>
        /// Adds the gameplay screen and shows the game lobby screen.
        /// </summary>
        void LoadGameplayScreen(object sender, FinishedLoadingEventArgs e)
        {
            // add the gameplay screen
            ScreenManager.AddScreen(new Screen_ExplosiveGas(e.networkSession));

            // create the lobby screen
            global.AddLobbyScreen(e.m_Controller);
        }

        /// <summary>
        /// Loads the game lobby screen.
        /// </summary>
        void LoadLobbyScreen(NetworkSession networkSession)
        {
            // Both callers already check for null, so the guard only matters for new callers.
            // LoadingScreen.Load is given LoadGameplayScreen as its callback, and that callback
            // reads a session and a controller from its FinishedLoadingEventArgs.
            if (networkSession != null)
            {
                // Show the lobby screen.
                LoadingScreen.Load(ScreenManager, LoadGameplayScreen, false, networkSession, m_LastControllerToPressAMenuButton );
            }
        }

        #endregion

        #region Error dialog

        /// <summary>
        /// Empty on purpose as the handler for both Accepted and Cancelled, so dismissing any
        /// failure box changes no state on this screen.
        /// </summary>
        void FailedMessageBox(object sender, EventArgs e)
        {
        }
        #endregion

    }
}
