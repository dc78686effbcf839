/*
 * While the in-game camera is inside this object's collider bounds, eases the camera's FogReduce
 * toward this object's value on each physics step, and back toward 0 otherwise; disabling resets
 * it to 0.
 */
using System;
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class FogReducer : MonoBehaviour
{
    public float FogReduce = 0.5f;
    void FixedUpdate()
    {
        if (InGameCamera.Exists)
        {
            if (GetComponent<Collider>().bounds.Contains(InGameCamera.Instance.transform.position))
            {
                // Moves fixedDeltaTime * 2 of the gap per step, which is 4 % at a 0.02 s step.
                InGameCamera.Instance.FogReduce = Mathf.Lerp(InGameCamera.Instance.FogReduce, FogReduce,
                                                              Time.fixedDeltaTime*2);
                Debug.Log("Reducing");
            }
            else
            {
                InGameCamera.Instance.FogReduce = Mathf.Lerp(InGameCamera.Instance.FogReduce, 0, Time.fixedDeltaTime*2);
            }
        }
    }

    void OnDisable()
    {
        if (InGameCamera.Exists)
        {
            InGameCamera.Instance.FogReduce = 0;
        }
    }
}
