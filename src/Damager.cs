/*
 * MonoBehaviour whose Start and Update are both empty, so it has no effect at runtime.
 */
using UnityEngine;

public class Damager : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
