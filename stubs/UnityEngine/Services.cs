// Stands in for the engine's services: Time, Application, Debug, PlayerPrefs, Input, Resources, Screen and Cursor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Time
    {
        internal static double _time, _fixedTime;
        internal static float _deltaTime, _unscaledDeltaTime;
        internal static bool _inFixed;

        public static float time => (float)(_inFixed ? _fixedTime : _time);
        public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;

        internal static void BeginFrame(float frameTime)
        {
            _unscaledDeltaTime = frameTime;
            _deltaTime = frameTime * timeScale;
            _time += _deltaTime;
        }

        internal static void Reset()
        {
            _time = _fixedTime = 0;
            _deltaTime = _unscaledDeltaTime = 0;
            _inFixed = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1;
        }
    }

    public sealed class Application
    {
        internal static bool _quit;

        /// <summary>
        /// Always true in this stub; in Unity it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Gives the PlayerPrefs folder and creates it on each read; Unity's path is a per-company,
        /// per-product folder that it manages itself.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(PlayerPrefs.Folder);
                return PlayerPrefs.Folder;
            }
        }

        /// <summary>
        /// Only sets a flag here; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => _quit = true;
        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public sealed class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Console.Error.WriteLine("Exception: " + exception);
        }

        /// <summary>
        /// Prints the start and direction, and ignores the color; Unity draws a line in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) => Console.WriteLine("DrawRay " + start + " " + dir);
        /// <summary>
        /// Prints a line; Unity pauses the Editor.
        /// </summary>
        public static void Break() => Console.WriteLine("Debug.Break");
    }

    public sealed class PlayerPrefs
    {
        private static string _folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "GameStandIn");
        private static Dictionary<string, string> _values;

        // Stand-in member: the folder of the prefs file (also Application.persistentDataPath).
        public static string Folder
        {
            get { return _folder; }
            set
            {
                _folder = value;
                _values = null;
            }
        }

        private static string FilePath => Path.Combine(_folder, "PlayerPrefs.json");

        private static Dictionary<string, string> Values => _values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        /// <summary>
        /// Values stay in memory until this runs; Unity also writes PlayerPrefs to disk on quit,
        /// which this stub never does.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static int GetInt(string key) => Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
    }

    // Answers from a state the host or a test sets; a change takes effect at the next frame.
    public sealed class Input
    {
        private static readonly object Gate = new object();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _pressed = new HashSet<KeyCode>(), _released = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly HashSet<int> _buttons = new HashSet<int>();
        private static Vector2 _nextScroll;
        private static HashSet<KeyCode> _frameHeld = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        private static Dictionary<string, float> _frameAxes = new Dictionary<string, float>();
        private static HashSet<int> _frameButtons = new HashSet<int>();

        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool GetKey(KeyCode key) => _frameHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        /// <summary>
        /// Returns the set value as it is, and 0 for an unknown name; Unity smooths keyboard and
        /// joystick axes and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _frameAxes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetMouseButton(int button) => _frameButtons.Contains(button);

        // Stand-in member: presses or releases a key; GetKeyDown/GetKeyUp answer true during the next frame only.
        public static void SetKey(KeyCode key, bool down)
        {
            lock (Gate)
            {
                if (down ? _held.Add(key) : _held.Remove(key))
                {
                    (down ? _pressed : _released).Add(key);
                }
            }
        }

        // Stand-in member: the value GetAxis answers.
        public static void SetAxis(string name, float value)
        {
            lock (Gate)
            {
                _axes[name] = value;
            }
        }

        // Stand-in member: presses or releases a mouse button.
        public static void SetMouseButton(int button, bool down)
        {
            lock (Gate)
            {
                _ = down ? _buttons.Add(button) : _buttons.Remove(button);
            }
        }

        // Stand-in member: the scroll delta of the next frame.
        public static void SetScroll(Vector2 delta)
        {
            lock (Gate)
            {
                _nextScroll = delta;
            }
        }

        internal static void NewFrame()
        {
            lock (Gate)
            {
                _frameHeld = new HashSet<KeyCode>(_held);
                _down = new HashSet<KeyCode>(_pressed);
                _up = new HashSet<KeyCode>(_released);
                _frameAxes = new Dictionary<string, float>(_axes);
                _frameButtons = new HashSet<int>(_buttons);
                mouseScrollDelta = _nextScroll;
                _pressed.Clear();
                _released.Clear();
                _nextScroll = default(Vector2);
            }
        }

        internal static void Reset()
        {
            lock (Gate)
            {
                _held.Clear();
                _axes.Clear();
                _buttons.Clear();
            }
            NewFrame();
        }
    }

    /// <summary>
    /// Empty here, with none of Unity's Screen members.
    /// </summary>
    public sealed class Screen
    {
    }

    public sealed class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public sealed class Resources
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        // Stand-in member: the folder holding the prefab data files (<path>.json).
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        /// <summary>
        /// Reads a JSON file under Root instead of a built asset, and caches every path, including
        /// a missing one as null, so a file added later is found only after Clear.
        /// </summary>
        public static Object Load(string path)
        {
            lock (_cache)
            {
                if (!_cache.TryGetValue(path, out Object loaded))
                {
                    string file = Path.Combine(Root, path + ".json");
                    loaded = File.Exists(file) ? LoadFile(file) : null;
                    _cache[path] = loaded;
                }
                return loaded;
            }
        }

        public static T Load<T>(string path) where T : Object => Adapt(Load(path), typeof(T)) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Load<T>(p.Substring(0, p.Length - 5)))
                .Where(o => o != null)
                .ToArray();
        }

        internal static void Clear()
        {
            lock (_cache)
            {
                _cache.Clear();
            }
        }

        private static Object Adapt(Object o, Type type)
        {
            return type.IsInstanceOfType(o) ? o : o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        private static Object LoadFile(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            JsonElement data = doc.RootElement;
            if (data.TryGetProperty("asset", out JsonElement asset))
            {
                Object o = (Object)Cloner.New(FindType(asset.GetString()));
                SetMembers(o, data, null);
                return o;
            }
            List<(Object, JsonElement)> fills = new List<(Object, JsonElement)>();
            GameObject root;
            GameObject._loadingAsset = true;
            try
            {
                root = Build(data, null, fills);
            }
            finally
            {
                GameObject._loadingAsset = false;
            }
            foreach ((Object target, JsonElement values) in fills)
            {
                SetMembers(target, values, root);
            }
            return root;
        }

        private static GameObject Build(JsonElement data, Transform parent, List<(Object, JsonElement)> fills)
        {
            object Value(string key, object fallback) => data.TryGetProperty(key, out JsonElement v) ? Convert(v, fallback.GetType(), null) : fallback;
            GameObject go = new GameObject((string)Value("name", "GameObject"));
            go._activeSelf = (bool)Value("active", true);
            go.layer = (int)Value("layer", 0);
            Transform t = go.transform;
            t._localPosition = (Vector3)Value("position", Vector3.zero);
            t._localRotation = (Quaternion)Value("rotation", Quaternion.identity);
            t._localScale = (Vector3)Value("scale", Vector3.one);
            if (parent is not null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (data.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null)
                    {
                        Debug.LogError("Resources: unknown component type " + typeName);
                        continue;
                    }
                    fills.Add((type == typeof(Transform) ? t : go.AddComponent(type), c));
                }
            }
            if (data.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Build(child, t, fills);
                }
            }
            return go;
        }

        private static Type FindType(string name)
        {
            lock (_types)
            {
                if (_types.TryGetValue(name, out Type found))
                {
                    return found;
                }
                // Referenced assemblies (the game's plug-ins) load lazily: load them before the search.
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (AssemblyName reference in loaded.GetReferencedAssemblies())
                    {
                        try { Assembly.Load(reference); } catch (Exception) { }
                    }
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(x => x != null).ToArray();
                    }
                    found = types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                    if (found != null)
                    {
                        _types[name] = found;
                        return found;
                    }
                }
                return null;
            }
        }

        private static void SetMembers(object target, JsonElement values, GameObject root)
        {
            foreach (JsonProperty p in values.EnumerateObject())
            {
                if (p.Name != "type" && p.Name != "asset")
                {
                    SetMember(target, p.Name, p.Value, root);
                }
            }
        }

        // Sets a field or writable property by name (private ones and auto-property backing fields too).
        private static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, AnyInstance) ?? t.GetField("<" + name + ">k__BackingField", AnyInstance);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, AnyInstance);
                if (p != null && p.GetSetMethod(true) != null)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return;
                }
            }
            Debug.LogError("Resources: " + target.GetType().Name + " has no member " + name);
        }

        private static object Convert(JsonElement e, Type type, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    Object placeholder = (Object)Cloner.New(type);
                    placeholder._name = e.GetString();
                    return placeholder;
                }
                if (e.TryGetProperty("res", out JsonElement res))
                {
                    return Adapt(Load(res.GetString()), type);
                }
                GameObject go = root;
                foreach (string part in e.GetProperty("ref").GetString().Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    go = go?._transform._children.Select(c => c._go).FirstOrDefault(c => c._name == part);
                }
                return go == null || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(string))
            {
                return e.GetString();
            }
            if (type.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
            }
            if (type == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                float[] n = type.Namespace == "UnityEngine" && type.IsValueType ? e.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;
                if (type == typeof(Vector2))
                {
                    return new Vector2(n[0], n[1]);
                }
                if (type == typeof(Vector3))
                {
                    return new Vector3(n[0], n[1], n[2]);
                }
                if (type == typeof(Vector4))
                {
                    return new Vector4(n[0], n[1], n[2], n[3]);
                }
                if (type == typeof(Quaternion))
                {
                    return Quaternion.Euler(n[0], n[1], n[2]);
                }
                if (type == typeof(Color))
                {
                    return n.Length > 3 ? new Color(n[0], n[1], n[2], n[3]) : new Color(n[0], n[1], n[2]);
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object[] items = e.EnumerateArray().Select(x => Convert(x, element, root)).ToArray();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Length);
                    Array.Copy(items, array, items.Length);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            object plain = Cloner.New(type);
            SetMembers(plain, e, root);
            return plain;
        }
    }
}
