/*
 * Keeps video settings in PlayerPrefs as floats under keys of the form "Graphics." plus the
 * setting name, and falls back to the defaults here when a key is unset. Quality and Set store the
 * value at once and then raise their event. LODDistance only stores, and FogDistance can only be
 * read. ApplyVideo replays the stored values so the subscribers apply them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// Video settings kept in PlayerPrefs. Every write is saved at once and announced through
    /// OnChange or OnQualityChange, even when the value stays the same.
    /// </summary>
    public static class Graphics
    {
        public enum Setting { BLOOM, DEPTH_BLUR, DISPLAY_FPS, INVERT_Y, OBSCURANCE, OCCULUSION, SUNSHAFTS }

        // Effects count as on above 0.5.
        private static readonly Dictionary<Setting, float> Defaults = new Dictionary<Setting, float>
        {
            { Setting.BLOOM, 1f },
            { Setting.DEPTH_BLUR, 0f },
            { Setting.DISPLAY_FPS, 0f },
            { Setting.INVERT_Y, 0f },
            { Setting.OBSCURANCE, 0f },
            { Setting.OCCULUSION, 1f },
            { Setting.SUNSHAFTS, 1f },
        };
        /// <summary>
        /// Quality is stored as a float; the getter truncates it to an int, so 2.7 would read as 2.
        /// </summary>
        private const int DefaultQuality = 3;
        private const float DefaultLODDistance = 1f;
        private const float DefaultFogDistance = 0.5f;

        public static event Action<Setting, float> OnChange;
        public static event Action<int> OnQualityChange;

        /// <summary>
        /// Quality level from 0 (lowest) to 5.
        /// </summary>
        public static int Quality
        {
            // The int default 3 is read back as the float 3.0 and then cast.
            get { return (int)PlayerPrefs.GetFloat("Graphics.Quality", DefaultQuality); }
            set
            {
                Store("Graphics.Quality", value);
                // With no subscriber, the value is only stored.
                if (OnQualityChange != null)
                {
                    OnQualityChange(value);
                }
            }
        }

        public static float LODDistance
        {
            get { return PlayerPrefs.GetFloat("Graphics.LODDistance", DefaultLODDistance); }
            // This setter raises no event, unlike Quality and Set.
            set { Store("Graphics.LODDistance", value); }
        }

        public static float FogDistance
        {
            get { return PlayerPrefs.GetFloat("Graphics.FogDistance", DefaultFogDistance); }
        }

        public static float Get(Setting setting)
        {
            // Every Setting member has a default, so the lookup in Defaults finds an entry for
            // each of the seven settings.
            return PlayerPrefs.GetFloat("Graphics." + setting, Defaults[setting]);
        }

        public static void Set(Setting setting, float value)
        {
            Store("Graphics." + setting, value);
            if (OnChange != null)
            {
                OnChange(setting, value);
            }
        }

        /// <summary>
        /// Announces the quality and every setting again so all listeners apply the stored values.
        /// </summary>
        public static void ApplyVideo()
        {
            if (OnQualityChange != null)
            {
                OnQualityChange(Quality);
            }
            // Goes through all seven settings and sends the stored value of each, or its default.
            foreach (Setting setting in Defaults.Keys)
            {
                if (OnChange != null)
                {
                    OnChange(setting, Get(setting));
                }
            }
        }

        private static void Store(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            // Writes the prefs to disk after every single change.
            PlayerPrefs.Save();
        }
    }
}
