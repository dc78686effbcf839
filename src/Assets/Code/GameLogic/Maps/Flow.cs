/*
 * Pushes every rigidbody that stays inside this trigger along the forward direction cached at
 * Start. The push is scaled by Intensity and increases with the body's drag.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Maps
{
    [ExecuteInEditMode]
    public class Flow : MonoBehaviour
    {

        public float Intensity = 1f;
        public ParticleSystem p;
        public ParticleSystem p2;
        public ParticleSystem p3;
        Vector3 forward;
        void Start()
        {
            forward = transform.forward;
        }

        void OnTriggerStay(Collider other)
        {
            // With Intensity 1 and drag 0.9, each call adds 1 × 1.0 × 0.1 = 0.1 velocity change.
            if (other.attachedRigidbody)
                other.attachedRigidbody.AddForce(forward * Intensity * (0.1f + other.attachedRigidbody.drag)*0.1f,ForceMode.VelocityChange);
        }
    }


}
