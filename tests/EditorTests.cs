/*
 * Drives the level editor as the keyboard player through the shared fixture, with a fresh
 * temporary storage folder for each test. The constructor and Dispose reset the storage device and
 * user-level count on the game thread. Dispose also puts back trial mode and the save controller,
 * which tests change. OpenEditor and Edit walk the menus and wait on the options screen, while
 * Pick and Tile read editor state through Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CymeVan.Tests
{
    /// <summary>
    /// The level editor from the main menu, driven by the keyboard (controller 4).
    /// </summary>
    [Collection("game")]
    public class EditorTests : IDisposable
    {
        readonly GameFixture m_Game;
        /// <summary>
        /// xUnit builds a new instance for each test, and the GUID keeps one test's save files out
        /// of the next test's folder.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "cymevan-" + Guid.NewGuid());

        public EditorTests(GameFixture game)
        {
            m_Game = game;
            Environment.SetEnvironmentVariable("CYMEVAN_STORAGE", m_Folder);
            m_Game.Run(delegate ()
            {
                global.m_StorageDevice = null;
                global.m_NumUserLevels = 0;
            });
        }

        public void Dispose()
        {
            m_Game.Run(delegate ()
            {
                Guide.IsTrialMode = true;
                global.m_ControllerForSaveGame = -1;
                global.m_StorageDevice = null;
                global.m_NumUserLevels = 0;
            });
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Editor looks up the screen stack, so it may only be read inside a Run callback, on the
        /// game thread.
        /// </summary>
        static Screen_LevelEditor Editor { get { return GameFixture.Screen<Screen_LevelEditor>(); } }

        /// <summary>From the title (which clears the user levels) to the editor's options.</summary>
        void OpenEditor(Action atMainMenu)
        {
            m_Game.ToMainMenu();
            // This runs once the title has cleared the user levels, so anything seeded here is
            // still there when the editor reads it.
            m_Game.Run(atMainMenu);
            m_Game.Choose("Level Editor");
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_LevelEditor_Options>() != null));
        }

        void Edit()
        {
            m_Game.Choose("Edit");
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_LevelEditor_Options>() == null));
        }

        /// <summary>Cycles the keyboard's object with M until it is the one wanted.</summary>
        void Pick(EditorObject wanted)
        {
            // Reflection reaches the private per-controller array; index 3 belongs to the
            // keyboard, controller 4.
            FieldInfo current = typeof(Screen_LevelEditor).GetField("m_CurrentObject", BindingFlags.NonPublic | BindingFlags.Instance);
            // At most 12 presses, so an object that never comes up fails the assert below instead
            // of looping forever.
            for (int i = 0; i < 12 && m_Game.Run(() => ((EditorObject[])current.GetValue(Editor))[3]) != wanted; i++)
                m_Game.Press(Keys.M);
            Assert.Equal(wanted, m_Game.Run(() => ((EditorObject[])current.GetValue(Editor))[3]));
        }

        (EditorObject, int) Tile(int map, int x, int y)
        {
            return m_Game.Run(() => (Editor.m_Level.m_Tiles[map, x, y], Editor.m_Level.m_ExtraNumber[map, x, y]));
        }

        [Fact]
        public void PlacementFollowsTheRulesNumbersSpawnsAndPairsElevators()
        {
            OpenEditor(delegate () { });
            Edit();
            Pick(EditorObject.SpawnPoint);
            // Spawn points are numbered in the order placed: the first, at (0,0), gets 0 and the
            // next one to the right gets 1.
            m_Game.Press(Keys.A, Keys.Right, Keys.A);
            Assert.Equal((EditorObject.SpawnPoint, 0), Tile(0, 0, 0));
            Assert.Equal((EditorObject.SpawnPoint, 1), Tile(0, 1, 0));

            // No hole on the ground floor; one upstairs; then no block under it.
            Pick(EditorObject.Hole);
            m_Game.Press(Keys.A);
            Assert.Equal(EditorObject.SpawnPoint, Tile(0, 1, 0).Item1);
            m_Game.Press(Keys.X, Keys.A);
            Assert.Equal(EditorObject.Hole, Tile(1, 1, 0).Item1);
            Pick(EditorObject.SolidBlock);
            m_Game.Press(Keys.X, Keys.A);
            Assert.Equal(EditorObject.SpawnPoint, Tile(0, 1, 0).Item1);

            // An elevator on A's press and its twin where A is let go.
            Pick(EditorObject.Elevator);
            m_Game.Press(Keys.Right);
            // A goes down with the cursor at x = 2 and comes up at x = 4, after two presses of
            // Right, so both tiles must hold the same object and the same number.
            m_Game.KeyDown(Keys.A);
            m_Game.Frames(2);
            m_Game.Press(Keys.Right, Keys.Right);
            m_Game.KeyUp(Keys.A);
            Assert.Equal(EditorObject.Elevator, Tile(0, 2, 0).Item1);
            Assert.Equal(Tile(0, 2, 0), Tile(0, 4, 0));

            m_Game.Press(Keys.B);
            Assert.Equal(EditorObject.Clear, Tile(0, 4, 0).Item1);
        }
    
        [Fact]
        public void ANamedAndAppliedLevelIsSavedAndPlaysFromTheLobby()
        {
            m_Game.Run(() => Guide.IsTrialMode = false);
            OpenEditor(() => global.m_ControllerForSaveGame = 0);
            Edit();
            Pick(EditorObject.SolidBlock);
            // Three Downs and three Rights put the cursor on (3,3), where the block goes that the
            // round later finds; Escape brings up the options.
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right, Keys.A, Keys.Escape);

            // The on-screen keyboard stand-in reads the name from the console.
            Console.SetIn(new StringReader("My\u0001Map Name That Is Long\n"));
            // The name expected below has the control character dropped and is cut to 15
            // characters, so "MyMap Name That Is Long" becomes "MyMap Name That".
            m_Game.Choose("Name: New");
            Assert.True(m_Game.WaitUntil(() => Editor.m_Level.m_Name == "MyMap Name That"));

            m_Game.Choose("Apply Changes");
            Assert.Equal(1, m_Game.Run(() => global.m_NumUserLevels));
            // Waiting for the request flag to clear means the save has run before the file is
            // looked for in the container's subfolder.
            Assert.True(m_Game.WaitUntil(() => !Program.game.m_SaveGameRequested));
            Assert.True(File.Exists(Path.Combine(m_Folder, "Explosive Gas Options and User Levels", "savegame.bin")));

            // Leave the editor for the main menu, then Play Game.
            m_Game.Press(Keys.Escape);
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_MainMenu>() != null));
            m_Game.Choose("Play Game");
            Assert.True(m_Game.WaitUntil(() => GameFixture.Screen<Screen_InGame_Lobby>() != null));
            m_Game.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right);
            Assert.Equal("Map: MyMap Name That", m_Game.Run(() => GameFixture.Screen<Screen_InGame_Lobby>().MenuEntries[5]));
            m_Game.Choose("Start Game");
            m_Game.Press(Keys.Enter);
            Assert.True(m_Game.WaitUntil(() => global.m_ActiveGameInfo.m_RoundStarted));
            // The block placed at (3,3) on map 0 shows that the round uses the edited level.
            Assert.Equal(ObjectType.Block, m_Game.Run(() => global.m_ActiveGameInfo.m_GameBoard.GetTileObjectType(0, 3, 3)));
        }

        [Fact]
        public void DeletingALevelShiftsTheLaterOnesDown()
        {
            m_Game.Run(() => Guide.IsTrialMode = false);
            OpenEditor(delegate ()
            {
                // Fills three user levels from the first game level and names them A, B and C
                // through Substring.
                for (int i = 0; i < 3; i++)
                {
                    global.m_UserLevels[i] = global.m_GameLevels[0];
                    global.m_UserLevels[i].m_Name = "ABC".Substring(i, 1);
                }
                global.m_NumUserLevels = 3;
            });
            // Right moves to the second level, B, which the last assert shows was removed, with C
            // shifted down to index 1.
            m_Game.Press(Keys.Right);
            m_Game.Choose("Delete Map");
            Assert.Equal("Delete this map?", m_Game.Find<MessageBoxScreen>().m_Message);
            m_Game.Press(Keys.Enter);
            Assert.Equal(2, m_Game.Run(() => global.m_NumUserLevels));
            Assert.Equal(new[] { "A", "C" }, m_Game.Run(() => new[] { global.m_UserLevels[0].m_Name, global.m_UserLevels[1].m_Name }));
        }
    }
}
