using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Code;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Insects;
using Assets.Code.GameLogic;
using Assets.Code.Maps;
using Assets.Code.Things.Foods;
using UnityEngine;
using UnityEngine.SceneManagement;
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
        /// <summary> Sockets the test opened, closed before the engine is reset. </summary>
        protected readonly List<IDisposable> Open = new List<IDisposable>();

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

        protected void AssertCleanLog()
        {
            Assert.DoesNotContain("Exception", ConsoleText);
            Assert.DoesNotContain("Error:", ConsoleText);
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

        /// <summary> A spot in the open water of the host's map. </summary>
        protected static readonly Vector3 Spot = new Vector3(20f, -20f, 20f);

        /// <summary> The damage the thing takes from now on. </summary>
        protected static List<float> Hits(ActiveThing thing)
        {
            var damage = new List<float>();
            thing.OnTakeDamage += (d, attacker) => damage.Add(d);
            return damage;
        }

        protected static GameObject Make(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.parent = parent != null ? parent.transform : null;
            return go;
        }

        /// <summary> Clicks the object's tk2d item, or a new one sending method to the object. </summary>
        protected static void Click(Component target, string method = null)
        {
            var item = target.GetComponent<tk2dUIItem>();
            if (method != null)
            {
                item = Make(method, target.gameObject).AddComponent<tk2dUIItem>();
                item.sendMessageTarget = target.gameObject;
                item.SendMessageOnClickMethodName = method;
            }
            item.SimulateClick();
        }

        protected static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Step();
            Input.SetKey(key, false);
        }

        protected static LivingEntity Fish(string name)
        {
            return Resources.Load<LivingEntity>("NPCS/" + name);
        }

        /// <summary>
        /// The River map with its camera placed, as the loading screen leaves it; without generators
        /// nothing but the test's objects lives there.
        /// </summary>
        protected static Map LoadMap(bool generators = true)
        {
            // The population counts are static and outlive the previous test's objects (food destroyed
            // before its Start counted it, a fish renamed after its Awake counted it).
            Plancton.Amount = Bumph.Amount = Shrimp.Amount = Insect.Amount = 0;
            LivingEntity.FishAmountList.Clear();
            SceneManager.LoadScene("River map");
            Step();
            InGameCamera.Instance.PositionToMap();
            if (!generators)
            {
                Map.Instance.GetComponent<NpcGenerator>().SpawnNPCs = false;
                Map.Instance.GetComponent<FoodGenerator>().enabled = false;
            }
            return Map.Instance;
        }

        protected static LivingEntity Creature(string name, Vector3 position)
        {
            return NpcGenerator.Spawn(Fish(name), position);
        }

        /// <summary> Spawns the player's fish as MyFishState does once the respawn is paid, by default before the start camera. </summary>
        protected static LivingEntity Play(string name, Vector3? position = null)
        {
            LivingEntity fish = Creature(name, position ?? Map.Instance.StartCameraRoot.position + Vector3.forward * 3);
            fish.gameObject.AddComponent<PlayerController>();
            Step();
            return fish;
        }

        protected static int FreePort(SocketType type, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, type, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        /// <summary> A pair of connected loopback sockets: (the test's end, the other end). </summary>
        protected (Socket, Socket) SocketPair()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var near = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            near.Connect((IPEndPoint)listener.LocalEndpoint);
            Socket far = listener.AcceptSocket();
            listener.Stop();
            Open.Add(near);
            Open.Add(far);
            return (near, far);
        }

        /// <summary>
        /// Closes the sockets, then destroys every object so the IO loops end, and runs what those
        /// loops queued for the main thread before the next test starts.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (IDisposable open in Open)
            {
                open.Dispose();
            }
            Engine.Reset();
            System.Threading.Thread.Sleep(20);
            RunOnUnity.RunFrame(delegate { });
            Step();
            Engine.Reset();
            Console.SetOut(_oldConsole);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
