// Stands in for the engine's object model: Object, GameObject, components, Transform, coroutines and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool _destroyed;

        public string name { get { return NameHolder._name; } set { NameHolder._name = value; } }
        private Object NameHolder => this is Component c && c._go is not null ? c._go : this;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c._go : target as GameObject;
            if (go != null)
            {
                go.transform.root._go._keep = true;
            }
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine._objects)
            {
                if (!go._destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go._components)
                    {
                        if (c is T t)
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x._destroyed;
            bool yNull = y is null || y._destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !(exists is null) && !exists._destroyed;
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go._transform;
        public T GetComponent<T>() => _go.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            T[] all = _go.GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (t._go.activeInHierarchy && t._go.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>();

        // Called when the object's live state (registered and active in hierarchy) may have changed.
        internal virtual void Refresh(bool goLive)
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Refresh(_go is not null && _go.Live);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal const int AwakeMsg = 0, OnEnableMsg = 1, OnDisableMsg = 2, StartMsg = 3, FixedUpdateMsg = 4, UpdateMsg = 5, LateUpdateMsg = 6, OnDestroyMsg = 7;
        /// <summary>
        /// Only these eight messages are found and sent here; Unity also sends others, such as
        /// OnApplicationQuit, OnValidate and the collision and trigger messages.
        /// </summary>
        private static readonly string[] Messages = { "Awake", "OnEnable", "OnDisable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> Scripts = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<(Type, string), (MethodInfo, bool)> Handlers = new Dictionary<(Type, string), (MethodInfo, bool)>();
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal bool _awoken, _live, _started, _startQueued;
        private MethodInfo[] _script;
        private List<Coroutine> _routines;

        private MethodInfo[] Script
        {
            get
            {
                if (_script == null)
                {
                    lock (Scripts)
                    {
                        if (!Scripts.TryGetValue(GetType(), out _script))
                        {
                            _script = new MethodInfo[Messages.Length];
                            for (int i = 0; i < Messages.Length; i++)
                            {
                                for (Type t = GetType(); t != typeof(MonoBehaviour) && _script[i] == null; t = t.BaseType)
                                {
                                    _script[i] = t.GetMethod(Messages[i], Declared, null, Type.EmptyTypes, null);
                                }
                            }
                            Scripts[GetType()] = _script;
                        }
                    }
                }
                return _script;
            }
        }

        internal void Send(int message)
        {
            MethodInfo m = Script[message];
            if (m != null)
            {
                Call(m, null);
            }
        }

        internal void SendNamed(string method, object value)
        {
            (MethodInfo m, bool takesValue) handler;
            lock (Handlers)
            {
                if (!Handlers.TryGetValue((GetType(), method), out handler))
                {
                    for (Type t = GetType(); t != typeof(MonoBehaviour) && handler.m == null; t = t.BaseType)
                    {
                        foreach (MethodInfo candidate in t.GetMethods(Declared))
                        {
                            if (candidate.Name == method && candidate.GetParameters().Length <= 1)
                            {
                                handler = (candidate, candidate.GetParameters().Length == 1);
                                break;
                            }
                        }
                    }
                    Handlers[(GetType(), method)] = handler;
                }
            }
            // A method name that no script answers is skipped silently here; Unity's SendMessage,
            // with its default RequireReceiver option, logs an error when no receiver is found.
            if (handler.m != null)
            {
                Call(handler.m, handler.takesValue ? new[] { value } : null);
            }
        }

        private void Call(MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal int _liveSince;

        internal override void Refresh(bool goLive)
        {
            if (_destroyed)
            {
                return;
            }
            if (goLive && !_awoken)
            {
                _awoken = true;
                Engine._behaviours.Add(this);
                Send(AwakeMsg);
                goLive = _go.Live;
            }
            bool on = goLive && _enabled && _awoken;
            if (on && !_live)
            {
                _live = true;
                _liveSince = Engine._round;
                Send(OnEnableMsg);
                if (!_started && !_startQueued)
                {
                    _startQueued = true;
                    Engine._starts.Add(this);
                }
            }
            else if (!on && _live)
            {
                _live = false;
                Send(OnDisableMsg);
            }
            if (!goLive)
            {
                StopAllCoroutines();
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(routine);
            (_routines ??= new List<Coroutine>()).Add(c);
            Engine._coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (_routines != null)
            {
                foreach (Coroutine c in _routines)
                {
                    if (c._root == routine)
                    {
                        c._done = true;
                    }
                }
                _routines.RemoveAll(c => c._done);
            }
        }

        public void StopAllCoroutines()
        {
            if (_routines != null)
            {
                foreach (Coroutine c in _routines)
                {
                    c._done = true;
                }
                _routines.Clear();
            }
        }
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static bool _loadingAsset;
        internal readonly List<Component> _components = new List<Component>();
        internal readonly Transform _transform;
        internal bool _activeSelf = true, _registered, _keep;

        public GameObject(string name)
        {
            _name = name;
            _transform = new Transform();
            Attach(_transform);
            if (!_loadingAsset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here; Unity only accepts layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent is null || _transform._parent._go.activeInHierarchy);
        internal bool Live => _registered && !_destroyed && activeInHierarchy;

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!r._type.IsAbstract && GetComponent(r._type) == null)
                {
                    AddComponent(r._type);
                }
            }
            Component c = (Component)Cloner.New(type);
            Attach(c);
            c.Refresh(Live);
            return c;
        }

        internal void Attach(Component c)
        {
            c._go = this;
            _components.Add(c);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(found, includeInactive);
            }
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in _transform._children)
            {
                if (includeInactive || child._go._activeSelf)
                {
                    child._go.Collect(found, includeInactive);
                }
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                RefreshState();
            }
        }

        // Stand-in member: calls the named method (0 or 1 parameter, private too) on every script of the object.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i] is MonoBehaviour mb && !mb._destroyed)
                {
                    mb.SendNamed(methodName, value);
                }
            }
        }

        internal void RefreshState()
        {
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].Refresh(Live);
            }
            for (int i = 0; i < _transform._children.Count; i++)
            {
                _transform._children[i]._go.RefreshState();
            }
        }

        internal void CollectTree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in _transform._children)
            {
                child._go.CollectTree(tree);
            }
        }
    }

    public class Transform : Component
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 position
        {
            get { return _parent is null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        /// <summary>
        /// Scales are multiplied per axis here, ignoring rotation; Unity derives lossyScale from
        /// the world matrix, so a rotated child under a non-uniformly scaled parent gets a
        /// different value there.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? _localScale : Scale(_parent.lossyScale, _localScale);
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Quaternion rotation
        {
            get { return _parent is null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromToRotation(Vector3.right, value); } }
        /// <summary>
        /// SetParent is internal in this stub, so outside code reparents through this setter, which
        /// keeps the world pose; Unity also exposes SetParent publicly.
        /// </summary>
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        internal Transform root => _parent is null ? this : _parent.root;
        public int childCount => _children.Count;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// A root transform reports 0 here; Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent is null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root transform is left unmoved here; Unity reorders it among the scene's root
            // objects.
            if (_parent is not null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Scale(_localScale, point);
            return _parent is null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent is null ? point : _parent.InverseTransformPoint(point);
            Vector3 q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        // Moves this transform under another one; keepWorld keeps its world position, rotation and scale.
        internal void SetParent(Transform newParent, bool keepWorld)
        {
            if (ReferenceEquals(newParent, _parent))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (keepWorld)
            {
                position = pos;
                rotation = rot;
                _localScale = newParent is null ? scale : DivScale(scale, newParent.lossyScale);
            }
            _go.RefreshState();
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        private static Vector3 DivScale(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // The shortest rotation turning direction from into direction to.
        private static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            to = to.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.forward, from);
                axis = axis.magnitude < 1e-6f ? Vector3.up : axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0);
            }
            Vector3 c = Vector3.Cross(from, to);
            float w = 1 + dot;
            float n = (float)Math.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z + w * w);
            return new Quaternion(c.x / n, c.y / n, c.z / n, w / n);
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator _root;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        private object _wait;
        private double _resumeAt;
        private long _frame;

        internal Coroutine(IEnumerator routine)
        {
            _root = routine;
            _stack.Push(routine);
        }

        // Phase 0: after a fixed step; 1: after Update; 2: end of frame.
        internal bool Ready(int phase)
        {
            return _wait switch
            {
                Coroutine other => other._done,
                WaitForFixedUpdate _ => phase == 0,
                WaitForEndOfFrame _ => phase == 2,
                WaitForSeconds _ => phase == 1 && _frame != Engine._frame && Time._time >= _resumeAt - 1e-6,
                _ => phase == 1 && _frame != Engine._frame,
            };
        }

        // Runs the routine (and the routines it yields) up to its next wait.
        internal void Advance()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _done = true;
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    _done = _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = Engine._frame;
                if (_wait is WaitForSeconds seconds)
                {
                    _resumeAt = Time._time + seconds._seconds;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public readonly int lines;

        public MultilineAttribute(int lines)
        {
            this.lines = lines;
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type _type;

        /// <summary>
        /// Only one required type is taken here; Unity also has constructors that name two or three
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            _type = requiredComponent;
        }
    }
}
