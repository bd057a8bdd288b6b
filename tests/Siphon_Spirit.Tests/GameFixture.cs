using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Siphon_Spirit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Siphon_Spirit.Screens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Siphon_Spirit.Tests
{
    // Runs the game once, windowed, under the X display the tests run in, with its saves in a
    // temporary home; tests play it through xdotool as a player does.
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// The process id keeps two test runs from sharing one saves folder.
        /// </summary>
        public static string Home = Path.Combine(Path.GetTempPath(), "siphon-tests-" + Environment.ProcessId);
        public static string Saves = Path.Combine(Home, "Documents", "Siphon Spirit", "Saves");
        private Thread thread;
        private static string window;
        private static ConcurrentQueue<Action> gameThreadActions;

        public GameFixture()
        {
            // Set before the game starts, so the game resolves its Documents folder, and so its
            // saves, under the temporary home.
            Environment.SetEnvironmentVariable("HOME", Home);
            Directory.CreateDirectory(Saves);
            // Written before the game starts, so it reads these options instead of making its own.
            File.WriteAllLines(Path.Combine(Saves, "Options.sav"), new[] { "1", "1", "False", "1", "False" });
            // Relative paths such as "Content/cutscenes/..." then resolve in the build output.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            thread = new Thread(() => { using (Game1 game = new Game1()) { game.Run(); } });
            // A background thread lets the test process end even if the game never exits.
            thread.IsBackground = true;
            thread.Start();
            // The first start loads all content, hence the longer 300 s limit.
            WaitFor(() => ScreenManager.CurrentScreenType == ScreenManager.ScreenType.Intro && !ScreenManager.ChangingScreens, 300);
            window = Xdo("search", "--name", "Siphon Spirit").Split('\n')[0];
            // Key events reach only the focused window; IsActive confirms the game has noticed the
            // focus.
            Xdo("windowfocus", window);
            WaitFor(() => Game1.Instance.IsActive);
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                Game1.Instance.Exit();
                // Waits at most 5 s so a game that does not exit cannot hold up the run.
                thread.Join(5000);
            }
        }

        public static string Xdo(params string[] args)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            // Each call blocks until xdotool exits; its output, such as a window id, comes back
            // trimmed.
            p.WaitForExit();
            return output.Trim();
        }

        public static void WaitFor(Func<bool> condition, int seconds = 15)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test on timeout instead of hanging; the condition is polled every 20
                // ms.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Thread.Sleep(20);
            }
        }

        public static void Move(int x, int y)
        {
            Xdo("mousemove", "--window", window, x.ToString(), y.ToString());
            // A pause so the game reads the new position before the next step.
            Thread.Sleep(100);
        }

        // SDL under Xvfb takes a warped pointer only with a relative step after it
        public static void Hover(int x, int y, int pause = 150)
        {
            // One pixel short, then one pixel right, ends the pointer exactly at x.
            Move(x - 1, y);
            Xdo("mousemove_relative", "--", "1", "0");
            Thread.Sleep(pause);
        }

        // Presses are held until the game has seen them down and up, so none is lost on a busy machine
        public static void Click(int x, int y)
        {
            Move(x, y);
            Xdo("mousedown", "1");
            WaitFor(() => Controls.currentMouseState.LeftButton == ButtonState.Pressed);
            Xdo("mouseup", "1");
            WaitFor(() => Controls.currentMouseState.LeftButton == ButtonState.Released);
        }

        public static void Key(string key)
        {
            Xdo("keydown", key);
            // With no Keys value to check, this waits for any key, so it needs all others
            // released.
            WaitFor(() => Controls.GetDownKeys().Length > 0);
            Xdo("keyup", key);
            WaitFor(() => Controls.GetDownKeys().Length == 0);
        }

        // Waits until the given screen shows and takes input
        public static void WaitScreen(ScreenManager.ScreenType type)
        {
            WaitFor(() => ScreenManager.CurrentScreenType == type && !ScreenManager.ChangingScreens);
            // The extra 200 ms lets the new screen begin taking input after the change ends.
            Thread.Sleep(200);
        }

        public const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        // A field the game keeps to itself, of an object or (given a type) a static one
        public static T Field<T>(object owner, string name)
        {
            // A Type owner means a static field; a wrong name makes GetField return null and the
            // read throw.
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, All).GetValue(owner is Type ? null : owner);
        }

        // The screen the game shows now
        public static Screen Current()
        {
            return Field<List<Screen>>(typeof(ScreenManager), "currentScreen")[0];
        }

        // Runs an action in the game's own Update, on its thread, and waits for it
        public static void OnGameThread(Action action)
        {
            // The component is added on first use; tests run one at a time, so a single caller
            // creates it.
            if (gameThreadActions == null)
            {
                gameThreadActions = new ConcurrentQueue<Action>();
                Game1.Instance.Components.Add(new GameThread());
            }
            bool done = false;
            // An action that throws never sets done, so the wait times out after 15 s.
            gameThreadActions.Enqueue(() => { action(); done = true; });
            WaitFor(() => done);
        }

        private class GameThread : GameComponent
        {
            public GameThread() : base(Game1.Instance) { }

            public override void Update(GameTime gameTime)
            {
                // Everything queued is run within one frame's Update.
                while (gameThreadActions.TryDequeue(out Action action))
                    action();
            }
        }
    }

    /// <summary>
    /// Every class marked [Collection("Game")] shares the one GameFixture and game.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
