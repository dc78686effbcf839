/*
 * Wraps an AudioSource that it adds on Awake and forwards the clip and 3D playback settings to it.
 * Play starts the source and, for a non-looping source, waits for the clip's length before
 * appending this effect to Audiomanager's Pool, where PlaySoundEffect can reuse it.
 */
using System.Collections;
using UnityEngine;
using Assets.Code.GameLogic.Audio;
using Assets.Code.Generic;

public class AudioSoundEffect : MonoBehaviour {

    AudioSource _source;

	// Use this for initialization
	void Awake () {
	
        _source = gameObject.AddComponent<AudioSource>();

	}

    public AudioClip clip {
        get {
            return _source.clip;
        }
        set
        {
            _source.clip = value;
        }
    }

    public float spatialBlend
    {
        get
        {
            return _source.spatialBlend;
        }
        set
        {
            _source.spatialBlend = value;
        }
    }

    public AudioRolloffMode rolloffMode
    {
        get
        {
            return _source.rolloffMode;
        }
        set
        {
            _source.rolloffMode = value;
        }
    }

    public float maxDistance
    {
        get
        {
            return _source.maxDistance;
        }
        set
        {
            _source.maxDistance = value;
        }
    }

    public float volume
    {
        get
        {
            return _source.volume;
        }
        set
        {
            _source.volume = value;
        }
    }
	
    public void Play() {
        _source.Play();

        // Looping sources are never returned to the pool. A null clip counts as zero length, so
        // the effect is pooled after the next frame's wait.
        if (!_source.loop)
            StartCoroutine(AddToPool(_source.clip != null ? _source.clip.length : 0f));
    }

    IEnumerator AddToPool(float time)
    {
        yield return new WaitForSeconds(time);
        // The object stays in the scene, and the pool only records it as available again.
        Monosingleton<Audiomanager>.Instance.Pool.AddLast(this);
    }
}
