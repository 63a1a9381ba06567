using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CymeVan.Tests
{
    /// <summary>
    /// Runs the one game a test process may hold, started as Program.Main starts it, on its own
    /// thread, with the gamepad stand-in attached first; tests hand it work that runs between its
    /// frames and press keys through MonoGame's own keyboard state.
    /// </summary>
    public class GameFixture : IDisposable
    {
        readonly ConcurrentQueue<Action> m_Work = new ConcurrentQueue<Action>();
        readonly Thread m_Thread;

        class Pump : GameComponent
        {
            readonly ConcurrentQueue<Action> m_Work;
            public Pump(Game game, ConcurrentQueue<Action> work) : base(game) { m_Work = work; UpdateOrder = 1000; }
            public override void Update(GameTime gameTime)
            {
                Action action;
                if (m_Work.TryDequeue(out action))
                    action();
            }
        }

        public GameFixture()
        {
            Type.GetType("StartupHook, GamepadHook").GetMethod("Initialize").Invoke(null, null);
            m_Thread = new Thread(delegate ()
            {
                global.InitGlobals();
                global.m_ActiveGameInfo = new GameInfo();
                Program.game = new ExplosiveGasGame();
                Program.game.Components.Add(new Pump(Program.game, m_Work));
                Program.game.Run();
            });
            m_Thread.Start();
            Assert.True(WaitUntil(() => Screen<Screen_PressStart>() != null));
            StartScreens = Run(() => Array.ConvertAll(Program.game.screenManager.GetScreens(), s => s.GetType()));
            StartedInReplay = Run(() => global.m_ActiveGameInfo.m_InReplayMode);
        }

        /// <summary>The screen stack once Press Start first showed, and whether the demo ran.</summary>
        public Type[] StartScreens { get; private set; }
        public bool StartedInReplay { get; private set; }

        /// <summary>Runs f on the game's thread after its screens' update for that frame.</summary>
        public T Run<T>(Func<T> f)
        {
            TaskCompletionSource<T> result = new TaskCompletionSource<T>();
            m_Work.Enqueue(delegate ()
            {
                try { result.SetResult(f()); }
                catch (Exception e) { result.SetException(e); }
            });
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(30)), "the game stopped running");
            return result.Task.Result;
        }

        public void Run(Action a)
        {
            Run(() => { a(); return 0; });
        }

        /// <summary>Checks the condition once a frame, by default for up to ten seconds.</summary>
        public bool WaitUntil(Func<bool> condition, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (Run(condition))
                    return true;
            }
            return false;
        }

        /// <summary>The first screen of type T on the stack; call it on the game's thread.</summary>
        public static T Screen<T>() where T : GameScreen
        {
            return Array.Find(Program.game.screenManager.GetScreens(), s => s is T) as T;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Run(delegate () { });
        }

        static readonly List<Keys> s_Keys = (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public void KeyDown(params Keys[] keys)
        {
            Run(() => s_Keys.AddRange(keys));
        }

        public void KeyUp(params Keys[] keys)
        {
            Run(() => s_Keys.RemoveAll(k => Array.IndexOf(keys, k) >= 0));
            Frames(2);
        }

        /// <summary>Holds the keys down for the given frames, then lets them go.</summary>
        public void Hold(int frames, params Keys[] keys)
        {
            KeyDown(keys);
            Frames(frames);
            KeyUp(keys);
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                Hold(2, key);
        }

        /// <summary>Leaves whatever runs for the title's Press Start, then goes to the main menu.</summary>
        public void ToMainMenu()
        {
            Run(() => LoadingScreen.Load(Program.game.screenManager, Program.game.LoadPressStartScreen, false, null, -1));
            Assert.True(WaitUntil(() => Screen<Screen_PressStart>() != null));
            Press(Keys.Enter, Keys.Enter);
            Assert.True(WaitUntil(() => Screen<Screen_MainMenu>() != null));
        }

        /// <summary>Moves the keyboard's selection on the top menu to the entry, then selects it.</summary>
        public void Choose(string entry)
        {
            MenuScreen menu = Run(() => (MenuScreen)Program.game.screenManager.GetScreens().Last());
            int moves = Run(() => menu.MenuEntries.IndexOf(entry) - menu.selectedEntry[global.m_KeyboardControllerNumber]);
            Assert.True(Run(() => menu.MenuEntries.Contains(entry)), entry);
            for (int i = 0; i < Math.Abs(moves); i++)
                Press(moves > 0 ? Keys.Down : Keys.Up);
            Press(Keys.Enter);
        }

        /// <summary>Main menu, Play Game: the lobby, with the keyboard player on slot 6.</summary>
        public void ToLobby()
        {
            ToMainMenu();
            Press(Keys.Enter);
            Assert.True(WaitUntil(() => Screen<Screen_InGame_Lobby>() != null));
        }

        public T Find<T>() where T : GameScreen
        {
            return Run(() => Screen<T>());
        }

        public void Dispose()
        {
            Run(() => Program.game.Exit());
            m_Thread.Join();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
