/*
 * Plays pooled 3D sound effects by clip name and keeps the music and sound volumes in PlayerPrefs
 * between runs. Awake reads both volumes and indexes every AudioClip under Resources "Audio" by
 * name. OnDestroy writes the volumes back. PlaySoundEffect reuses an AudioSoundEffect from Pool
 * when one is free, or else creates a child object for it. Each AudioSoundEffect appends itself
 * back to Pool once its clip has finished.
 */
using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Audio
{
    public class Audiomanager : Monosingleton<Audiomanager>
    {
        public LinkedList<AudioSoundEffect> Pool = new LinkedList<AudioSoundEffect>();

        private Dictionary <string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        private static float _musicVolume;
        /// <summary>
        /// The setter always stores the value, but it reaches this object's AudioSource only when
        /// an instance exists, and then at a fifth of the value: 0.5 gives a source volume of 0.1.
        /// </summary>
        public static float MusicVolume { get { return _musicVolume; } set { _musicVolume = value; if (_instance != null) Instance.GetComponent<AudioSource>().volume = value * 0.2f; } }
        public static float SoundVolume { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Outside play mode, only the base setup runs, so no prefs are read and no clips are
            // loaded.
            if (!Application.isPlaying)
                return;

            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
            SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);

            // Clips are keyed by name, so two clips with the same name make Dictionary.Add throw.
            foreach (var clip in Resources.LoadAll<AudioClip>("Audio"))
                _clips.Add(clip.name, clip);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        }

        public void PlaySoundEffect(string name, Vector3 pos,float volume = 1f)
        {
            AudioSoundEffect effect;
            // Takes the oldest free effect, because finished effects are appended at the end of
            // Pool.
            if (Pool.Count > 0)
            {
                effect = Pool.First.Value;
                Pool.RemoveFirst();
            }
            else
                effect = new GameObject("sound") { transform = { parent = transform } }.AddComponent<AudioSoundEffect>();

            effect.transform.position = pos;

            try
            {
                effect.clip = _clips[name];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                Debug.LogError("Not found audio: " + name);
                Debug.LogException(e);
            }

            effect.spatialBlend = 1f;
            effect.rolloffMode = AudioRolloffMode.Logarithmic;
            effect.maxDistance = 7;
            // The caller's volume is scaled by the global SoundVolume: 0.8 with SoundVolume 0.5
            // gives 0.4.
            effect.volume = volume * SoundVolume;
            effect.Play();

   

        }
    }
}
