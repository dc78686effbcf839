/*
 * Makes a tail segment lag behind its own past rotations. Each LateUpdate the current world
 * rotation is pushed into a fixed-size history. The segment is then turned toward the oldest
 * stored rotation, limited by MaxDegree and blended by strenght. This only runs while the parent
 * LivingEntity exists and is alive.
 */
using Assets.Code;
using UnityEngine;

public class Tail : MonoBehaviour
{
    [HideInInspector]
    public LivingEntity Thing;
    public Vector3 lookVector = new Vector3(0, 1, 0);
    public Vector3 directionVector = new Vector3(0, 0, 1);
    public float MaxDegree = 45f;
    public float strenght = 0.75f;
    /// <summary>
    /// History length in frames. It sets the array size at first enable, and the lag is about this
    /// many frames.
    /// </summary>
    public int memory = 10;
    private Quaternion Default;
    private Quaternion[] Rotations;
    private float Lerp;

    void Start()
    {
        Thing = GetComponentInParent<LivingEntity>();
        if (Thing != null)
        {
            Thing.AddTail(this);
            Default = transform.rotation;
        }
    }

    void OnEnable()
    {
        if (Rotations == null)
        {
            // The array is allocated once. Every enable refills it with the current rotation, so
            // no stale pose snaps back.
            Rotations = new Quaternion[memory];
        }
        for (int i = 0; i < memory; i++)
        {
            Rotations[i] = transform.rotation;
        }
    }

    private void LateUpdate()
    {
        if (Thing != null && !Thing.Dead)
        {
            var self = transform.rotation;
            // Shifting first and then writing slot 0 keeps the newest rotation at index 0 and the
            // oldest at memory - 1.
            Push();
            Rotations[0] = self;

            // Turns at most MaxDegree toward the rotation from memory - 1 frames ago, then moves
            // strenght (0.75) of the way there.
            transform.rotation = Quaternion.Lerp(self, Quaternion.RotateTowards(self, Rotations[memory - 1], MaxDegree), strenght);
        }
    }

    private void Push()
    {
        for (int i = memory - 1; i >= 1; i--)
        {
            Rotations[i] = Rotations[i - 1];
        }
    }
}
