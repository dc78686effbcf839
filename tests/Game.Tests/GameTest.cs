using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh engine per test: prefs and settings in a temporary folder, the host's scenes, and the
    /// console captured so a test can read what the UI wrote.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter _console = new StringWriter();
        readonly TextWriter _oldConsole = Console.Out;

        protected GameTest()
        {
            Engine.Reset();
            Directory.CreateDirectory(Folder);
            PlayerPrefs.Folder = Folder;
            Engine.SceneBuilder = Scenes.Build;
            Time.timeScale = 1f;
            UnityEngine.Random.InitState(1);
            Console.SetOut(_console);
        }

        protected string ConsoleText
        {
            get { return _console.ToString(); }
        }

        protected static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
            }
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of frames and at least
        /// ten seconds (network threads may be slow on a busy machine).
        /// </summary>
        protected static void StepUntil(Func<bool> condition, int maxFrames = 500)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; (i < maxFrames || clock.ElapsedMilliseconds < 10000) && !condition(); i++)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Console.SetOut(_oldConsole);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
