// Stands in for the engine's player loop, object lifetime (Instantiate, Destroy) and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    // Stand-in entry points for the host and tests: the frame loop and the scene builder.
    public static class Engine
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<GameObject> _incoming = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> _starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        internal static string _pendingScene;
        internal static string _sceneName = "";
        internal static long _frame;
        private static double _fixedDebt;
        private static int _mainThread;

        public static float FrameTime { get; set; } = 0.02f;

        public static Func<string, bool> SceneBuilder { get; set; }

        internal static void Register(GameObject go)
        {
            if (_mainThread == 0 || _mainThread == Environment.CurrentManagedThreadId)
            {
                go._registered = true;
                _objects.Add(go);
            }
            else
            {
                // Unity throws when a GameObject is created off the main thread. This stub instead
                // holds the object here and adds it to the scene at the start of the next Step.
                lock (_incoming)
                {
                    _incoming.Add(go);
                }
            }
        }

        public static void Step()
        {
            _mainThread = Environment.CurrentManagedThreadId;
            _frame++;
            GameObject[] incoming;
            lock (_incoming)
            {
                incoming = _incoming.ToArray();
                _incoming.Clear();
            }
            foreach (GameObject go in incoming)
            {
                go._registered = true;
                _objects.Add(go);
            }
            foreach (GameObject go in incoming)
            {
                go.RefreshState();
            }
            Input.NewFrame();
            Time.BeginFrame(FrameTime);
            RunStarts();
            _fixedDebt += Time._deltaTime;
            while (Time.fixedDeltaTime > 0 && _fixedDebt >= Time.fixedDeltaTime - 1e-6)
            {
                float dt = Time.fixedDeltaTime;
                _fixedDebt -= dt;
                Time._fixedTime += dt;
                Time._inFixed = true;
                CallAll(MonoBehaviour.FixedUpdateMsg);
                Physics.Simulate(dt);
                Resume(0);
                Time._inFixed = false;
                RunStarts();
            }
            CallAll(MonoBehaviour.UpdateMsg);
            Resume(1);
            CallAll(MonoBehaviour.LateUpdateMsg);
            Resume(2);
            while (_destroyQueue.Count > 0)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            if (_pendingScene != null)
            {
                LoadPendingScene();
            }
            Compact();
        }

        public static void Run(Func<bool> keepRunning)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (!Application._quit && (keepRunning == null || keepRunning()))
            {
                Step();
                next += FrameTime;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else if (wait < -1)
                {
                    next = clock.Elapsed.TotalSeconds;
                }
            }
        }

        public static IEnumerable<T> ActiveComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in _objects)
            {
                if (!go._destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go._components)
                    {
                        if (c is T t && !c._destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found;
        }

        public static void Reset()
        {
            _mainThread = Environment.CurrentManagedThreadId;
            lock (_incoming)
            {
                _objects.AddRange(_incoming);
                _incoming.Clear();
            }
            // objects made while others are destroyed (a singleton read in OnDestroy) are destroyed too
            while (_objects.Count > 0)
            {
                GameObject[] all = _objects.ToArray();
                _objects.Clear();
                foreach (GameObject go in all)
                {
                    if (go._transform._parent is null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            _behaviours.Clear();
            _starts.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _pendingScene = null;
            _sceneName = "";
            _frame = 0;
            _fixedDebt = 0;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            Application._quit = false;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        private static void RunStarts()
        {
            while (_starts.Count > 0)
            {
                MonoBehaviour[] batch = _starts.ToArray();
                _starts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb._startQueued = false;
                    if (mb._live && !mb._started)
                    {
                        mb._started = true;
                        mb.Send(MonoBehaviour.StartMsg);
                    }
                }
            }
        }

        // A script switched on while a message goes round gets that message from the next round on.
        internal static int _round;

        private static void CallAll(int message)
        {
            int round = ++_round;
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._live && mb._started && mb._liveSince != round)
                {
                    mb.Send(message);
                }
            }
        }

        private static void Resume(int phase)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!c._done && c.Ready(phase))
                {
                    c.Advance();
                }
            }
        }

        private static void Compact()
        {
            _objects.RemoveAll(o => o._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            _coroutines.RemoveAll(c => c._done);
        }

        // Destroys an object now: OnDisable and OnDestroy to its scripts, then it reads as null.
        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here. Unity refuses it and logs an error
            // to the console.
            if (o._destroyed || o is Transform)
            {
                return;
            }
            if (o is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                go.CollectTree(tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        c.Refresh(false);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                        {
                            mb.Send(MonoBehaviour.OnDestroyMsg);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    g._destroyed = true;
                    g._components.ForEach(c => c._destroyed = true);
                }
                go._transform._parent?._children.Remove(go._transform);
            }
            else if (o is Component component)
            {
                component.Refresh(false);
                if (component is MonoBehaviour mb && mb._awoken)
                {
                    mb.Send(MonoBehaviour.OnDestroyMsg);
                }
                component._destroyed = true;
                component._go._components.Remove(component);
            }
            else
            {
                o._destroyed = true;
            }
        }

        private static void LoadPendingScene()
        {
            string scene = _pendingScene;
            _pendingScene = null;
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._keep && go._transform._parent is null)
                {
                    DestroyNow(go);
                }
            }
            Compact();
            _sceneName = scene;
            // Unity checks the scene name before unloading anything, and it keeps the current
            // scene when the name is unknown. This stub has already destroyed the scene's objects
            // by the time it finds the name unknown.
            if (SceneBuilder == null || !SceneBuilder(scene))
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded: the scene builder does not know it.");
            }
        }
    }

    // Copies objects for Instantiate, as the engine's serializer does.
    internal static class Cloner
    {
        private const BindingFlags AllDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object New(Type type)
        {
            bool hasDefault = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return hasDefault ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original)._go;
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                List<Component> sources = new List<Component>();
                GameObject root = Build(src, null, map, sources);
                root._name = src._name + "(Clone)";
                root._transform._localPosition = position ?? src._transform.position;
                root._transform._localRotation = rotation ?? src._transform.rotation;
                foreach (Component c in sources)
                {
                    CopyFields(c, map[c], map, 0);
                }
                root.RefreshState();
                return map[original];
            }
            Object copy = (Object)New(original.GetType());
            CopyFields(original, copy, null, 0);
            copy._name = original._name + "(Clone)";
            return copy;
        }

        private static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src._name);
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            Transform t = go._transform;
            t._localPosition = src._transform._localPosition;
            t._localRotation = src._transform._localRotation;
            t._localScale = src._transform._localScale;
            if (parent is not null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            map[src] = go;
            map[src._transform] = t;
            foreach (Component c in src._components)
            {
                if (!(c is Transform) && !c._destroyed)
                {
                    Component n = (Component)New(c.GetType());
                    go.Attach(n);
                    map[c] = n;
                    sources.Add(c);
                }
            }
            foreach (Transform child in src._transform._children)
            {
                Build(child._go, t, map, sources);
            }
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
            }
        }

        // A field's value for the copy: references into the copied tree point at the clones.
        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer instead gives a serialized
            // string an empty value, and gives a serialized array, list or [Serializable] class
            // field a new empty instance.
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map != null && map.TryGetValue(o, out Object clone) ? clone : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(Copy(item, map, depth + 1));
                }
                return copy;
            }
            if (t.Namespace == "System.Collections.Generic")
            {
                return Activator.CreateInstance(t, value);
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            // Values nested deeper than this come back null. Unity's serializer stops nesting at
            // ten levels, and this depth count also rises at each array or list element.
            if (depth > 7)
            {
                return null;
            }
            object result = New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        // Serialized fields: public or [SerializeField] ones of the game's classes; every field of the engine's own classes.
        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (Fields)
            {
                if (!Fields.TryGetValue(type, out FieldInfo[] fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour))
                        {
                            continue;
                        }
                        bool engine = t.Assembly == typeof(Object).Assembly;
                        foreach (FieldInfo f in t.GetFields(AllDeclared))
                        {
                            bool serialized = engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly);
                            if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && Storable(f.FieldType, engine))
                            {
                                list.Add(f);
                            }
                        }
                    }
                    fields = list.ToArray();
                    Fields[type] = fields;
                }
                return fields;
            }
        }

        private static bool Storable(Type t, bool engine)
        {
            // Any struct passes here, so a field of a custom struct without [Serializable] is
            // copied, though Unity's serializer leaves it out. Jagged arrays and lists of lists
            // also pass here, and Unity does not serialize those.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Storable(t.GetElementType(), engine);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Storable(t.GetGenericArguments()[0], engine);
            }
            if (t.Namespace == "System.Collections.Generic")
            {
                return engine;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string _name;

        public string name => _name;
    }

    public class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine._pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { _name = Engine._sceneName };
    }
}
