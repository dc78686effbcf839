using UnityEngine;

namespace Assets.Code.Generic
{
    /// <summary>
    /// Base of the one-of-a-kind scripts. Instance finds the object in the scene or creates one named
    /// after T. A root singleton survives scene loads, so it is removed only by destroying it.
    /// </summary>
    public class Monosingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    Create();
                }
                return _instance;
            }
        }

        public static bool Exists
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// Makes the object unless one is already registered: from the prefab named after T in
        /// Resources when there is one, else a new object holding just T.
        /// </summary>
        public static void Create()
        {
            if (_instance == null)
            {
                T prefab = Resources.Load<T>(typeof(T).Name);
                _instance = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name).AddComponent<T>();
            }
        }

        /// <summary>
        /// The most recently awoken copy becomes the instance.
        /// </summary>
        protected virtual void Awake()
        {
            _instance = this as T;
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
