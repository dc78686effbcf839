using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.UI.Settings
{
    /// <summary>
    /// Key bindings and mouse intensity, kept in PlayerPrefs and read once when the object wakes.
    /// </summary>
    public class Controls : Monosingleton<Controls>
    {
        public enum Setting { Forward, Backward, Sprint, Action0, Action1, Action2 }

        // Action0 eats, Action1 bites, Action2 fires the active ability.
        private static readonly Dictionary<Setting, KeyCode> Defaults = new Dictionary<Setting, KeyCode>
        {
            { Setting.Forward, KeyCode.W },
            { Setting.Backward, KeyCode.S },
            { Setting.Sprint, KeyCode.LeftShift },
            { Setting.Action0, KeyCode.Mouse0 },
            { Setting.Action1, KeyCode.Mouse1 },
            { Setting.Action2, KeyCode.E },
        };
        private const float DefaultMouseIntensity = 0.5f;

        public float MouseIntensity;

        private readonly Dictionary<Setting, int> _keys = new Dictionary<Setting, int>();

        protected override void Awake()
        {
            base.Awake();
            MouseIntensity = PlayerPrefs.GetFloat("Controls.MouseIntensity", DefaultMouseIntensity);
            foreach (KeyValuePair<Setting, KeyCode> binding in Defaults)
            {
                _keys[binding.Key] = (int)PlayerPrefs.GetFloat("Controls." + binding.Key, (int)binding.Value);
            }
        }

        /// <summary>
        /// The bound key as a KeyCode number.
        /// </summary>
        public int Get(Setting setting)
        {
            return _keys[setting];
        }

        public void Set(Setting setting, KeyCode key)
        {
            _keys[setting] = (int)key;
            PlayerPrefs.SetFloat("Controls." + setting, (int)key);
            PlayerPrefs.Save();
        }
    }
}
