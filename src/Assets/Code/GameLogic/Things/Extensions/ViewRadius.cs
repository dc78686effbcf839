/*
 * Keeps the list of things a living entity currently notices, re-checked about three times a
 * second in physics steps. Things from the entity's branch's visible list that come inside a
 * sphere of radius GroupRange, centred 0.4 GroupRange ahead of the entity, are added and passed to
 * Confront. Listed things that turn invisible or leave that sphere are passed to Miss and dropped.
 * With GroupRange 10 the sphere reaches 14 units ahead and 6 behind. The component deactivates its
 * GameObject when a Player exists, so the checks run only without one.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class ViewRadius : MonoBehaviour
    {
        /// <summary>
        /// Checks per second; FixedUpdate compares the gathered time with 1/3 s, so each check
        /// falls on the first physics step past a third of a second.
        /// </summary>
        private const float UpdatePerSec = 3;
        public bool Active { get; set; }

        private float _updateTime;
        public LivingEntity Main;

        public List<ActiveThing> thingsIn;

        private void Awake()
        {
            Main = GetComponentInParent<LivingEntity>();
            // Registers itself on the owning entity before any deactivation below, so the link
            // exists either way.
            Main.View = this;
            if (Player.Exists)
            {
                gameObject.SetActive(false);
            }
            thingsIn = new List<ActiveThing>();
        }

        private void FixedUpdate()
        {
            _updateTime += Time.fixedDeltaTime;
            if (_updateTime > 1/UpdatePerSec)
            {
                _updateTime = 0;
                if (Main.Branch != null)
                {
                    // At most one thing leaves per check, because the loop breaks after any
                    // removal instead of continuing over a list it has just shortened.
                    for (int i = 0; i < thingsIn.Count; i++)
                    {
                        ActiveThing thing = thingsIn[i];
                        // Destroyed Unity objects compare equal to null, so such entries are
                        // dropped here without a Miss call.
                        if (thing != null)
                        {
                            if (thing.Invisible || Vector3.Distance(thing.Position, Main.Position + Main.Forward*Main.GroupRange*.4f) > Main.GroupRange)
                            {
                                Main.Miss(thing);
                                thingsIn.Remove(thing);
                                break;
                            }
                        }
                        else
                        {
                            thingsIn.RemoveAt(i);
                            break;
                        }
                    }
                    for (int i = 0; i < Main.Branch.ObjectsVisible.Count; i++)
                    {
                        ActiveThing thing = Main.Branch.ObjectsVisible[i];
                        if (thing != null)
                        {
                            if (thing != Main && !thing.Invisible)
                            {
                                // The enter test uses the same shifted centre as the leave
                                // test, so a thing let in is not dropped on the next tick.
                                if (Vector3.Distance(thing.Position, Main.Position + Main.Forward*Main.GroupRange*.4f) < Main.GroupRange)
                                {
                                    // The Contains check keeps Confront to one call for each entry
                                    // into the sphere.
                                    if (!thingsIn.Contains(thing))
                                    {
                                        thingsIn.Add(thing);
                                        Main.Confront(thing);
                                    }
                                }
                            }
                        }
                    }  
                }
            }
        }

        void OnDrawGizmos()
        {
            if (Main != null)
                Gizmos.DrawWireSphere(transform.position + transform.forward*Main.GroupRange*.4f, Main.GroupRange);
        }
    }
}
