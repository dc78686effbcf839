// Stands in for the engine's rendering, animation and audio classes: data holders that keep what they are given and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // The first enabled camera in the scene.
        public static Camera main
        {
            get
            {
                // No tag is checked here; Unity only returns an enabled camera tagged MainCamera.
                foreach (Camera camera in Engine.ActiveComponents<Camera>())
                {
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        private static int _lastRenderId;

        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Rendering.ReflectionProbeMode mode { get; set; }
        public Rendering.ReflectionProbeRefreshMode refreshMode { get; set; }
        public int resolution { get; set; } = 128;
        public int cullingMask { get; set; } = -1;
        public float intensity { get; set; } = 1f;

        // Nothing is rendered; returns a new render id as the engine does.
        public int RenderProbe()
        {
            return ++_lastRenderId;
        }
    }

    public class Renderer : Component
    {
        private Material _sharedMaterial;
        private bool _ownsMaterial;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        // This renderer's own material: the shared one is copied on first read.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _sharedMaterial != null)
                {
                    _sharedMaterial = Instantiate(_sharedMaterial);
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = true;
            }
        }

        // No mesh here: an empty box at the object's position.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LODGroup : Component
    {
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class Texture2D : Object
    {
    }

    // Keeps the values and keywords it is given; Get returns what Set stored.
    public class Material : Object
    {
        private Dictionary<string, Vector4> _properties = new Dictionary<string, Vector4>();
        private HashSet<string> _keywords = new HashSet<string>();

        public int renderQueue { get; set; } = 2000;

        public bool HasProperty(string propertyName)
        {
            // Only names given to a Set method count here; Unity reports true for every property
            // that the material's shader declares.
            return _properties.ContainsKey(propertyName);
        }

        public void SetColor(string name, Color color)
        {
            _properties[name] = new Vector4(color.r, color.g, color.b, color.a);
        }

        public Color GetColor(string name)
        {
            Vector4 v = GetVector(name);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetFloat(string name, float value)
        {
            _properties[name] = new Vector4(value, 0f, 0f, 0f);
        }

        public float GetFloat(string name)
        {
            return GetVector(name).x;
        }

        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        public void SetVector(string name, Vector4 vector)
        {
            _properties[name] = vector;
        }

        public Vector4 GetVector(string name)
        {
            _properties.TryGetValue(name, out Vector4 v);
            return v;
        }

        public void EnableKeyword(string keyword)
        {
            _keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            _keywords.Remove(keyword);
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        // A view of the system's emission settings; writes go to the system.
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public bool isPlaying { get; private set; }

        // Nothing is drawn; only the playing state is kept.
        public void Play()
        {
            isPlaying = true;
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    // Playback state of one clip of an Animation.
    public sealed class AnimationState
    {
        private readonly AnimationClip _clip;
        private readonly List<Transform> _mixingTransforms = new List<Transform>();

        internal AnimationState(AnimationClip clip)
        {
            _clip = clip;
        }

        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }

        public float length
        {
            get { return _clip.length; }
        }

        public void AddMixingTransform(Transform mix)
        {
            _mixingTransforms.Add(mix);
        }
    }

    // Holds clips and their states; Play, Blend and Stop set state fields, nothing is animated.
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip[] _animations = new AnimationClip[0];
        [NonSerialized] private Dictionary<string, AnimationState> _states;

        public AnimationClip clip { get; set; }

        // The state of the named clip (the default clip or one in the clip list), made on first use; null for an unknown name.
        public AnimationState this[string name]
        {
            get
            {
                _states ??= new Dictionary<string, AnimationState>();
                if (!_states.TryGetValue(name, out AnimationState state))
                {
                    AnimationClip found = clip != null && clip.name == name ? clip : Array.Find(_animations, c => c != null && c.name == name);
                    if (found == null)
                    {
                        return null;
                    }
                    state = new AnimationState(found);
                    _states[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Enables the named state at full weight and stops the others on its layer.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in _states.Values)
            {
                if (other != state && other.layer == state.layer)
                {
                    other.enabled = false;
                    other.weight = 0f;
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        // Stops every state and rewinds it.
        public void Stop()
        {
            if (_states != null)
            {
                foreach (AnimationState state in _states.Values)
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
        }

        // Nothing is faded over time here: the weight is set at once.
        public void Blend(string animation, float targetWeight, float fadeLength = 0.3f)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                state.enabled = true;
                state.weight = targetWeight;
            }
        }

        // No pose is applied here.
        public void Sample()
        {
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public bool isPlaying { get; private set; }

        // No sound is made; only the playing state is kept.
        public void Play()
        {
            // isPlaying stays as set here, since nothing plays out; in Unity it turns false when a
            // non-looping clip reaches its end.
            isPlaying = clip != null;
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSettings
    {
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1
    }

    public sealed class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
    }

    // Editor drawing aids: nothing is drawn.
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }

    // The engine's key codes (its numeric values).
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, Mouse0 = 323, Mouse1 = 324
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum ReflectionProbeMode
    {
        Realtime = 1
    }

    public enum ReflectionProbeRefreshMode
    {
        ViaScripting = 2
    }

    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
