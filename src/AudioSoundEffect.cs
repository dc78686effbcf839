using System.Collections;
using UnityEngine;
using Assets.Code.GameLogic.Audio;
using Assets.Code.Generic;

/// <summary>
/// Wraps one AudioSource so a pooled sound object can be reconfigured and replayed; callers only
/// touch it through these properties.
/// </summary>
public class AudioSoundEffect : MonoBehaviour {

    AudioSource s;

	// Use this for initialization
	void Awake () {
	
        s = gameObject.AddComponent<AudioSource>();

	}

    public AudioClip clip {
        get {
            return s.clip;
        }
        set
        {
            s.clip = value;
        }
    }

    public float spatialBlend
    {
        get
        {
            return s.spatialBlend;
        }
        set
        {
            s.spatialBlend = value;
        }
    }

    public AudioRolloffMode rolloffMode
    {
        get
        {
            return s.rolloffMode;
        }
        set
        {
            s.rolloffMode = value;
        }
    }

    public float maxDistance
    {
        get
        {
            return s.maxDistance;
        }
        set
        {
            s.maxDistance = value;
        }
    }

    public float volume
    {
        get
        {
            return s.volume;
        }
        set
        {
            s.volume = value;
        }
    }
	
    /// <summary>
    /// A non-looping sound returns itself to the manager's pool once its clip has finished; a
    /// looping sound is never returned. With no clip it is returned on the next wait of zero
    /// seconds.
    /// </summary>
    public void Play() {
        s.Play();

        if (!s.loop)
            StartCoroutine(AddToPool(s.clip != null ? s.clip.length : 0f));
    }

    IEnumerator AddToPool(float time)
    {
        yield return new WaitForSeconds(time);
        // The object stays alive in the pool; the next PlaySoundEffect call takes it from the
        // front and reconfigures it.
        Monosingleton<Audiomanager>.Instance.Pool.AddLast(this);
    }
}
