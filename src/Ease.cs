using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens for coroutines: each frame hands the eased value to onUpdate, then ends exactly on the
/// target value and calls onComplete.
/// </summary>
public static class Ease
{
    public static IEnumerator _Vector3(Vector3 from, Vector3 to, float duration, EaseType type, Action<Vector3> onUpdate, Action onComplete = null)
    {
        // Scaled time: a tween stands still while the game is paused.
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            onUpdate(Vector3.LerpUnclamped(from, to, Evaluate(type, time / duration)));
            yield return null;
        }

        onUpdate(to);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private static float Evaluate(EaseType type, float t)
    {
        // InOut is the smoothstep curve.
        return t * t * (3f - 2f * t);
    }
}
