/*
 * Grows fruit on a spring joint when no Player exists. While no fruit is held, it counts down
 * respawnDelay seconds, spawns a fruit at MinSize at the joint anchor and connects it, then
 * enlarges it each physics step until MaxSize. A break of the weak joint, or the fruit object
 * being destroyed, makes Current null and starts the next countdown.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.Things
{
    /// <summary>
    /// The spring joint added at runtime needs a Rigidbody on this object.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class FruitSpawn : MonoBehaviour
    {
        public Fruit PrefabFruit;
        private SpringJoint joint;

        [SerializeField]
        private Fruit Current;
        [SerializeField]
        private float _delay;
        private bool spawning;
        private float GrowRate = 1;
        [SerializeField]
        private float respawnDelay = 30;

        void Start()
        {
            if (Player.Exists)
            {
                // A disabled behaviour gets no FixedUpdate calls, so nothing spawns while a Player
                // exists.
                enabled = false;
            }
        }
        void CreateJoint()
        {
            joint = gameObject.AddComponent<SpringJoint>();
            joint.spring = 200;
            joint.damper = 1;
            joint.minDistance = 0.01f;
            joint.maxDistance = 0.05f;
            joint.breakForce = 1f;
            joint.breakTorque = 1;
        }

        void FixedUpdate()
        {
            if (Current == null)
            {
                if (!spawning)
                {
                    spawning = true;
                    _delay = respawnDelay;
                }
                _delay -= Time.fixedDeltaTime;
                if (_delay <= 0)
                {
                    // Unity removes a joint once it breaks, so a fresh one is added before each
                    // spawn that follows a break.
                    if (joint == null)
                    {
                        CreateJoint();
                    }
                    Current = (Instantiate(PrefabFruit.gameObject, transform.position + joint.anchor, Quaternion.identity) as GameObject).GetComponent<Fruit>();
                    Current.Scale = PrefabFruit.MinSize;
                    joint.connectedBody = Current.rigidbody;
                    spawning = false;
                }
            }
            else
            {
                if (Current.Scale < Current.MaxSize)
                {
                    // Growth happens per physics step: 0.005 with GrowRate 1 and Speed 1, so 50
                    // steps add 0.25.
                    Current.Scale += 0.005f*GrowRate*Gameplay.Speed;
                }
            }
        }

        void OnJointBreak(float breakForce)
        {
            Current = null;
        }
    }
}
