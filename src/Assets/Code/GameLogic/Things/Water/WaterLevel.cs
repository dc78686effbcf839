/*
 * Tracks the water surface and spawns splashes. Each physics step copies its y position into the
 * static ActiveThing.WaterLevel.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net.Packets;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Water
{
    public class WaterLevel : MonoBehaviour
    {
        private void FixedUpdate()
        {
            ActiveThing.WaterLevel = transform.position.y;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody != null)
            {
                var entity = other.attachedRigidbody.GetComponent<LivingEntity>();
                if (entity != null)
                {
                    Vector3 p = entity.transform.position;
                    // Magnitude is clamped to 1..10.9 and truncated to choose SplashEffect1 to
                    // SplashEffect10. For example, 0.4 gives 1 and 12 gives 10.
                    Monosingleton<GFX>.Instance.Spawn("SplashEffect" + ((int)Mathf.Clamp(entity.Magnitude, 1, 10.9f)), new Vector3(p.x, ActiveThing.WaterLevel, p.z), Quaternion.LookRotation(Vector3.up));
                }
            }
        }
    }
}
