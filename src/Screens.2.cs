/*
 * Holds the state shared by every screen: one static class with save data, chosen controllers,
 * level lists, board constants and helpers, and one GameInfo object per match. The global helpers
 * manage the lobby screen, look up gamer tags by controller and write numbers into a shared
 * StringBuilder. GameInfo's constructor sets a default 2-map 15x9 size. InitGameBoard rebuilds the
 * board and the per-player pathfinders for a chosen size. Init allocates the per-player arrays and
 * resets match defaults, so it must run before the player-count methods. Those methods always read
 * global.m_ActiveGameInfo, not the instance they are called on.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CymeVan
{
    public static class global
    {
        public static SaveInfo m_SaveInfo = new SaveInfo();
        public static StorageDevice m_StorageDevice = null;
        /// <summary>
        /// A value of -1 means no controller has been chosen. OnInviteAccepted sets this and
        /// m_ControllerForSaveGame to the inviting gamer's index, and
        /// ReturnToPressStartAndClearSaveData puts both back to -1.
        /// </summary>
        public static int m_ControllerForMainMenu = -1;
        public static int m_ControllerForSaveGame = -1;
        /// <summary>
        /// Capacity and maximum capacity are both 256, so this builder never grows; appending past
        /// 256 characters throws ArgumentOutOfRangeException. SBAppendNumber writes into it, and
        /// text builds up until something clears it.
        /// </summary>
        public static StringBuilder m_StringBuilder = new StringBuilder(256, 256);
        public static int m_KeyboardControllerNumber = 3;
        public static bool m_NewerVersionIsAvailable = false;
        public static bool m_InLevelEditor = false;
        public static bool m_ShowNames = false;
        public static Microsoft.Xna.Framework.Audio.Cue m_WinSoundCue = null;

        public static GameInfo m_ActiveGameInfo;

        public static float m_DEBUG_NextTimeBombShouldExplode;

        public static bool m_RequestReturnToLobby;

        public static double m_RealTimePassedSinceLaunched;

        /// <summary>
        /// Set only by AddLobbyScreen and cleared by ExitLobbyScreen, so it refers to at most one
        /// lobby at a time.
        /// </summary>
        static Screen_InGame_Lobby m_LobbyScreen;

        public static int m_NumGameLevels = 0;
        public static int MAX_USER_LEVELS = 40;
        /// <summary>
        /// Fixed at MAX_USER_LEVELS slots. m_NumUserLevels counts the filled ones, and
        /// QueryNumLevels adds it to m_NumGameLevels.
        /// </summary>
        public static UserBuiltLevel[] m_UserLevels = new UserBuiltLevel[MAX_USER_LEVELS];
        public static int m_NumUserLevels = 0;

        public static UserBuiltLevel[] m_GameLevels;

        public static int NUM_BLOCK_DENSITY_SETTINGS = 20;

        public static float SCALE = 1.0f;
        public static float SAVEDSCALE = 1.0f;
        public static float FLAGSCALE = 1.2f;
        public static float DSSCALE = 2.0f;
        public static int NUM_PLAYER_LOOKS = 8;
        public static int MAX_PLAYERS = 8;
        public static int MAX_CONTROLLERS = 10;
        public static int MAX_LOCAL_PLAYERS = 4;
        public static int MAX_TEAMS = 8;

        public static int SCREEN_SEP = 32;

        //level2
        public static int LEVEL2_Z = 180;

        //board
        public static int TILE_WIDTH = 16;
        public static int TILE_HEIGHT = 16;

        //where we put all the non UI stuff on the screen.  AKA, the level.
        public static int PLAYAREA_X = 300;
        public static int PLAYAREA_Y = 0;
        public static int SCREEN_OFFSET_X = -5000;
        public static int SCREEN_OFFSET_Y = -5000;
        public static int BOARD_OFFSET_X = 16;
        public static int BOARD_OFFSET_Y = 39;
        /// <summary>
        /// Static fields initialise in textual order, and LEVEL2_Z is declared above, so this gets
        /// 180 rather than 0.
        /// </summary>
        public static int MAP0_OFFSET_Y = LEVEL2_Z;

        /// <summary>
        /// 270 equals the default 15 x 9 board times 2 maps. InitGameBoard overwrites it with width
        /// x height x maps for every new board.
        /// </summary>
        public static int MAX_BLOCKS = 270;

        public static int MAX_ELEVATORS = 40;

        public static int NUM_BLOCK_SIDES = 4;

        /// <summary>
        /// Player looks by index into m_PlayerTextures, the same order BaseObject uses for teams.
        /// </summary>
        public enum COLORS
        {
            BLUE = 0,
            YELLOW = 1,
            GREEN = 2,
            ORANGE = 3,
            PINK = 4,
            RED = 5,
            BLACK = 6,
            WHITE = 7,
        };

        //gas
        public static int TOTALTIMETOEXPLODE = 4;
        public static float m_FlameSpreadTime = (1.0f / 12.0f);

        public static int m_MinPlayers = 8;

        public static int m_TicksSinceRoundStarted = 0;
        public static int m_TicksInLastSecond = 0;
        public static int m_TicksSinceLastSecond = 0;
        public static float m_TimeLeftInSecond;

        /// <summary>
        /// Replaces any lobby reference held before. Nothing here removes an older lobby screen
        /// from the manager.
        /// </summary>
        public static void AddLobbyScreen(int controller)
        {
            m_LobbyScreen = new Screen_InGame_Lobby(controller);
            Program.game.screenManager.AddScreen(m_LobbyScreen);
        }

        /// <summary>
        /// Removes the first setup-players or how-to-play screen it finds, stopping after one
        /// because of the break. It then asks the lobby to exit after a delay rather than removing
        /// it at once. The reference is cleared, so a second call skips the lobby step.
        /// </summary>
        public static void ExitLobbyScreen()
        {
            GameScreen[] screens = Program.game.screenManager.GetScreens();
            for(int i = 0; i < screens.GetLength(0); i++)
            {
                if(screens[i].GetType() == Type.GetType("CymeVan.Screen_InGame_Lobby_SetupPlayers") ||
                   screens[i].GetType() == Type.GetType("CymeVan.Screen_HowToPlay"))
                {
                    Program.game.screenManager.RemoveScreen(screens[i]);
                    break;
                }
            }

            if(m_LobbyScreen != null)
            {
                m_LobbyScreen.LockInputAndExitScreenInABit();
                m_LobbyScreen = null;
            }
        }

        /// <summary>
        /// Only checks for the gameplay screen. LoadGameplayScreen adds that screen together with
        /// the lobby, so its presence covers both cases.
        /// </summary>
        public static bool AreWeInLobbyOrGame()
        {
            GameScreen[] screens = Program.game.screenManager.GetScreens();
            for (int i = 0; i < screens.GetLength(0); i++)
            {
                if (screens[i].GetType() == Type.GetType("CymeVan.Screen_ExplosiveGas"))
                {
                    return true;
                }
            }

            return false;
        }


        //build day int
        public static int CompiledDay()
        {
            // Returns the Build part of the executing assembly's version number, not a calendar
            // day.
            System.Reflection.Assembly CodeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName AssemblyName = CodeAssembly.GetName();
            return AssemblyName.Version.Build;
        }

        public static void InitGlobals()
        {
        }

        /// <summary>
        /// Drops all user levels and save data and forgets both chosen controllers. It does not
        /// touch m_GameLevels or m_NumGameLevels.
        /// </summary>
        public static void ReturnToPressStartAndClearSaveData()
        {
            m_UserLevels = new UserBuiltLevel[MAX_USER_LEVELS];
            m_NumUserLevels = 0;

            m_SaveInfo = new SaveInfo();

            m_ControllerForMainMenu = -1;
            m_ControllerForSaveGame = -1;

            //not sure what these are about
            Program.game.m_LoadGameRequested = false;
            Program.game.m_SaveGameRequested = false;
        }



        public static int QueryNumLevels()
        {
            return m_NumGameLevels + m_NumUserLevels;
        }

        public static int QueryMap(int z)
        {
            // z must be an exact multiple of LEVEL2_Z (180). For example, 360 gives map 2, 0 gives
            // map 0 and 200 gives -1.
            if (z % LEVEL2_Z != 0)
                return -1;

            return z / LEVEL2_Z;
        }

        /// <summary>
        /// Appends num as ASCII digits without leading zeros, going from the ten-thousands place
        /// down; adding 48 turns a digit 0-9 into '0'-'9'. Tracing 305: the 10000 and 1000 places
        /// are 0 and are skipped, 3 is appended, then non0 forces the middle '0', and the last
        /// digit gives "305". For 0, only the final unconditional '0' is written.
        /// </summary>
        public static void SBAppendNumber(int num)
        {
            bool non0 = false;

            int val = num / 10000;
            if (val != 0)
            {
                m_StringBuilder.Append((char)(val + 48));
                non0 = true;
            }
            else
                non0 = false;

            num -= val * 10000;
            val = num / 1000;
            // Once an earlier digit has been written, every later place is written even when it is
            // zero. This keeps zeros inside the number, such as the 0 in 305.
            if (val != 0 || non0)
            {
                m_StringBuilder.Append((char)(val + 48));
                non0 = true;
            }
            else
                non0 = false;

            num -= val * 1000;
            val = num / 100;
            if (val != 0 || non0)
            {
                m_StringBuilder.Append((char)(val + 48));
                non0 = true;
            }
            else
                non0 = false;

            num -= val * 100;
            val = num / 10;
            if (val != 0 || non0)
            {
                m_StringBuilder.Append((char)(val + 48));
                non0 = true;
            }
            else
                non0 = false;

            // The ones digit is always written, so the output is never empty.
            num -= val * 10;
            m_StringBuilder.Append((char)(num + 48));

        }

        /// <summary>
        /// Returns null when no signed-in gamer uses that controller index.
        /// </summary>
        public static SignedInGamer FindSignedInGamerOnController(int controller)
        {
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                if ((int)SignedInGamer.SignedInGamers[i].PlayerIndex == controller)
                {
                    return SignedInGamer.SignedInGamers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Falls back to the first signed-in gamer's tag after an assert if none matches the
        /// controller. If nobody is signed in it asserts again and returns an empty string.
        /// </summary>
        public static string FindGamertagOfSignedInGamerOnController(int controller)
        {
            for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
            {
                if ((int)SignedInGamer.SignedInGamers[i].PlayerIndex == controller)
                {
                    return SignedInGamer.SignedInGamers[i].Gamertag;
                }
            }

            MyAssert.assert(false);
            if (SignedInGamer.SignedInGamers.Count > 0)
                return SignedInGamer.SignedInGamers[0].Gamertag;
            MyAssert.assert(false);
            return "";
        }

        public static string FindGamertagOfFirstSignedInGamer()
        {
            if (SignedInGamer.SignedInGamers.Count > 0)
                return SignedInGamer.SignedInGamers[0].Gamertag;

            MyAssert.assert(false);
            return "";
        }

        /// <summary>
        /// A controller of -1 means an AI slot, which is always named "AI - Easy". For a real
        /// controller that is signed in, the name is that gamer's tag, with "(2)" added when
        /// wackycontroller is odd. For example, controller 1 signed in with wackycontroller 3 gives
        /// tag + "(2)". If that controller has no signed-in gamer, the first gamer's tag (or an
        /// empty string) gets "(x)" added.
        /// </summary>
        public static string CreateUniqueNameForPlayer(int controller, int wackycontroller)
        {
            //start with first in the list
            string name = "";
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                name = SignedInGamer.SignedInGamers[0].Gamertag;
            }


            if(controller != -1)
            {
                bool signedin = false;
                for (int i = 0; i < SignedInGamer.SignedInGamers.Count; i++)
                {
                    if ((int)SignedInGamer.SignedInGamers[i].PlayerIndex == controller)
                    {
                        signedin = true;
                        name = SignedInGamer.SignedInGamers[i].Gamertag;

                        if ((wackycontroller % 2) == 1)
                            name += "(2)";
                    }
                }
                if (!signedin)
                {
                    name += "(x)";
                }
            }

            else
            {
                name = "AI - Easy";
            }
            return name;
        }

    }


    /// <summary>
    /// Per-match state covering rules, board, AI pathfinders, network session, players, scores and
    /// end-of-round stats. The owning instance is reached through global.m_ActiveGameInfo.
    /// </summary>
    public class GameInfo
    {
        public GameType m_GameType;

        public int m_TimeLimit;
        public TimeoutType m_TimeoutType;
        public int m_BlockDensity;
        public int m_NumMines;
        public bool m_GhostModeOn;
        public bool m_FluidModeOn;
        public bool m_DropPowerupsOn;

        /// <summary>
        /// Holds one map choice per board layer; Init sets them to 0 and 2. The array always has 2
        /// entries, whatever NUM_MAPS is later set to.
        /// </summary>
        public int[] m_MapNumber = new int[2];


        public int MAP_WIDTH;
        public int MAP_HEIGHT;
        public int NUM_MAPS;
        public ObjectManager m_ObjectManager;
        public GameBoard m_GameBoard;
        public Pathfinder[] m_Pathfinder;
        public NetworkSession m_NetworkSession;
        public PacketWriter m_PacketWriter;
        public float m_LastTimeSent;
        public bool[] m_PlayersActive;
        public AIPlayerObject[] m_Players;
        public int NETWORK_TIMEOUT;
        public float DEFAULTMOVEPACKETFREQ;
        public float m_MovePacketFreq;
        public bool m_DedicatedServer;
        public int[] m_TeamScores;
        public int[] m_ControllersInUse;
        public bool m_GameServer;
        public bool m_GameClient;
        public bool m_GameStarted;
        public bool m_InReplayMode;
        public bool m_RoundStarted;
        public bool m_WaitingForGameState;
        public int m_MachineNumber;
        public int m_NextGasCloudID;
        public int[] m_RandomColors;
        public bool m_TeamGame;
        public float m_Stats_GameDuration;
        public string[] m_Stats_PlayerNames;
        public float[] m_Stats_PlayerCatchFireTimes;
        public float[] m_Stats_PlayerDeathTimes;
        public bool[] m_Stats_Survived;
        public int[] m_Stats_TeamNumber;
        public Random m_Rand;
        public bool m_HostMachine;
        public bool m_OnlineMatch;
        public float m_TimeSinceRoundStarted;
        public float m_TimeUntilNextFlood;
        public float m_TimeWhenLastMinefieldRoundWasWon;
        public int m_HostMachineNumber;

        /// <summary>
        /// Writes the machine number through global.m_ActiveGameInfo, not through this instance.
        /// Any current session is disposed before joining, because a new session is created in its
        /// place. Both controller globals are only set after JoinInvited succeeds, so a failed join
        /// leaves them unchanged. If anything in the try throws, a message box appears, and both
        /// accepting and cancelling it lead back to the main menu.
        /// </summary>
        public void OnInviteAccepted(object sender, InviteAcceptedEventArgs args)
        {
            global.m_ActiveGameInfo.m_MachineNumber = -1;

                if (m_NetworkSession != null)
                {
                    m_NetworkSession.Dispose();
                    m_NetworkSession = null;
                }

                try
                {
                    NetworkSession networkSession;
                    // The argument is the maximum number of local gamers allowed to join, here 1.
                    networkSession = NetworkSession.JoinInvited(1);

                    global.m_ControllerForSaveGame = (int)args.Gamer.PlayerIndex;
                    global.m_ControllerForMainMenu = (int)args.Gamer.PlayerIndex;

                    // LoadGameplayScreen runs when loading finishes and gets this session. Passing
                    // -1 as the controller flows through to AddLobbyScreen.
                    LoadingScreen.Load(Program.game.screenManager, new EventHandler<FinishedLoadingEventArgs>(LoadGameplayScreen), false, networkSession, -1);

                    Program.game.m_LoadGameRequested = true;
                }
                catch
                {
                    MessageBoxScreen mbs = new MessageBoxScreen("There was a problem joining the game.");
                    mbs.m_UsageText = "!\n!$A! OK";
                    mbs.Accepted += new EventHandler<MessageBoxEventArgs>(MBResult_ReturnToMainMenu);
                    mbs.Cancelled += new EventHandler<MessageBoxEventArgs>(MBResult_ReturnToMainMenu);
                    Program.game.screenManager.AddScreen(mbs);
                }
        }

        void MBResult_ReturnToMainMenu(object sender, MessageBoxEventArgs e)
        {
            // No network session is passed, so the main menu loads without one.
            LoadingScreen.Load(Program.game.screenManager, new EventHandler<FinishedLoadingEventArgs>(LoadMainMenu), false, null, -1);
        }

        public void LoadMainMenu(object sender, FinishedLoadingEventArgs e)
        {
            Program.game.screenManager.AddScreen(new Screen_Background());
            Program.game.screenManager.AddScreen(new Screen_MainMenu());

        }


        public void LoadGameplayScreen(object sender, FinishedLoadingEventArgs e)
        {
            // The gameplay screen is added before the lobby, so the lobby sits above it in the
            // screen manager. This pairing is what AreWeInLobbyOrGame relies on.
            Program.game.screenManager.AddScreen(new Screen_ExplosiveGas(e.networkSession));
            global.AddLobbyScreen(e.m_Controller);

        }



        /// <summary>
        /// Sets a default 2-map 15x9 size and an object manager, but no board. InitGameBoard must
        /// run before m_GameBoard or m_Pathfinder can be used.
        /// </summary>
        public GameInfo()
        {
            NUM_MAPS = 2;
            MAP_WIDTH = 15;
            MAP_HEIGHT = 9;

            //create initial object manager
            m_ObjectManager = new ObjectManager();
            m_NextGasCloudID = 0;
        }

        /// <summary>
        /// Changes the shared global.MAX_BLOCKS as well as this object. For example, 2 maps of 15x9
        /// gives 270. All objects are wiped before the new board is built, so nothing survives from
        /// the previous layout.
        /// </summary>
        public void InitGameBoard(GameType gametype, int maps, int width, int height)
        {
            m_GameType = gametype; 
            NUM_MAPS = maps;

            MAP_WIDTH = width;
            MAP_HEIGHT = height;
            global.MAX_BLOCKS = MAP_WIDTH * MAP_HEIGHT * NUM_MAPS;

            m_ObjectManager.WipeOutAllObjects(true);

            //create game board way before game starts
            m_GameBoard = new GameBoard(NUM_MAPS, MAP_WIDTH, MAP_HEIGHT);

            //create one Pathfinder per player on the heap for our AI
            m_Pathfinder = new Pathfinder[global.MAX_PLAYERS];
            // One pathfinder per player slot (MAX_PLAYERS, 8), each sized to the same maps, width
            // and height as the board.
            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                m_Pathfinder[i] = new Pathfinder(NUM_MAPS, MAP_WIDTH, MAP_HEIGHT);
            }


        }

        /// <summary>
        /// Allocates every per-player and per-team array at its global maximum and resets network
        /// flags and match settings to defaults. It does not rebuild the board or the object
        /// manager. m_MachineNumber and m_HostMachineNumber start at -1, meaning not yet assigned.
        /// </summary>
        public void Init()
        {
            m_PlayersActive = new bool[global.MAX_PLAYERS];
            m_Players = new AIPlayerObject[global.MAX_PLAYERS];

            //networking crap
            NETWORK_TIMEOUT = 10;
            DEFAULTMOVEPACKETFREQ = 6;

            // The move packet rate starts at the default value, so it can be changed later and
            // still be reset from DEFAULTMOVEPACKETFREQ.
            m_MovePacketFreq = DEFAULTMOVEPACKETFREQ;

            m_DedicatedServer = false;


            m_TeamScores = new int[global.MAX_TEAMS];
            m_ControllersInUse = new int[global.MAX_PLAYERS];
            m_GameServer = false;
            m_GameClient = false;
            m_GameStarted = false;
            m_RoundStarted = false;
            m_WaitingForGameState = false;

            m_MachineNumber = -1;

            //game data
            m_RandomColors = new int[global.MAX_PLAYERS];
            m_TeamGame = false;

            m_Stats_PlayerNames = new string[global.MAX_PLAYERS];
            m_Stats_PlayerCatchFireTimes = new float[global.MAX_PLAYERS];
            m_Stats_PlayerDeathTimes = new float[global.MAX_PLAYERS];
            m_Stats_Survived = new bool[global.MAX_PLAYERS];
            m_Stats_TeamNumber = new int[global.MAX_PLAYERS];

            m_Rand = new Random();

            m_HostMachine = false;
            m_OnlineMatch = false;
            m_HostMachineNumber = -1;
            m_TimeLimit = 90;

            m_GameType = GameType.Classic;
            m_MapNumber[0] = 0;
            m_MapNumber[1] = 2;


            m_TimeoutType = TimeoutType.BombsGas;
            m_BlockDensity = 8;
            m_NumMines = 50;

            m_GhostModeOn = true;
            m_FluidModeOn = false;
            m_DropPowerupsOn = true;

        }

        /// <summary>
        /// Counts occupied player slots that are neither dead nor marked for deletion. It reads
        /// global.m_ActiveGameInfo.m_Players, which Init must have allocated.
        /// </summary>
        public int GetNumPlayers()
        {
            int count = 0;

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                if (global.m_ActiveGameInfo.m_Players[i] != null && !global.m_ActiveGameInfo.m_Players[i].m_Dead && !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted())
                    count++;
            }
            return count;
        }


        /// <summary>
        /// Uses the same live-player test as GetNumPlayers but only counts slots with AI off.
        /// Together with GetNumAIPlayers it adds up to GetNumPlayers.
        /// </summary>
        public int GetNumHumanPlayers()
        {
            int count = 0;

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                if (global.m_ActiveGameInfo.m_Players[i] != null && !global.m_ActiveGameInfo.m_Players[i].m_Dead && !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted() && global.m_ActiveGameInfo.m_Players[i].m_AIOn == false)
                    count++;
            }
            return count;
        }

        public int GetNumAIPlayers()
        {
            int count = 0;

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                if (global.m_ActiveGameInfo.m_Players[i] != null && !global.m_ActiveGameInfo.m_Players[i].m_Dead && !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted() && global.m_ActiveGameInfo.m_Players[i].m_AIOn == true)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Like GetNumAIPlayers, but a slot only counts if QueryHealth is also above zero.
        /// </summary>
        public int GetNumAIPlayersNotOnFire()
        {
            int count = 0;

            for (int i = 0; i < global.MAX_PLAYERS; i++)
            {
                if (global.m_ActiveGameInfo.m_Players[i] != null && !global.m_ActiveGameInfo.m_Players[i].m_Dead && global.m_ActiveGameInfo.m_Players[i].QueryHealth() > 0 && !global.m_ActiveGameInfo.m_Players[i].QueryToBeDeleted() && global.m_ActiveGameInfo.m_Players[i].m_AIOn == true)
                    count++;
            }
            return count;
        }

    };
}
