/*
 * Base class for timed creature actions spawned from prefabs. Setting Thing runs Setup, which
 * parents the action under the creature's eater and enables the eater. Start freezes the animation
 * and releases any bite joint the creature still holds. LateUpdate counts _lenght in seconds, and
 * subclasses move the clip through Progress, which samples it and destroys the action once past
 * its length. Thing must be set before Start and the update methods run, since they all read it.
 */
using UnityEngine;
using System;
using Assets.Code.Generic;

namespace Assets.Code.GameLogic.Things.Actions
{
    [RequireComponent(typeof(Animation))]
	public class ThingAction : MonoBehaviour 
    {
        public enum Type
        {
            Bite,
            Eat,
            Claw
        }

        public ThingAction.Type _Type;
        /// <summary>
        /// Seconds the action must have run before it may release after Continue.
        /// </summary>
        public float _minimalLenght = 0.75f;

        protected Animation anim;

        protected bool _continue;
        protected float _lenght;

        private LivingEntity _thing;

        protected virtual void Start()
        {
            anim = GetComponent<Animation>();
            // Speed 0 stops playback, so the clip only moves when Progress is set.
            anim[anim.clip.name].speed = 0f;

            // An existing bite is undone: both Bitten entries are removed, collision is turned
            // back on, the bite coroutine is stopped and the joint is destroyed.
            if (Thing._joint != null)
            {
                if (Thing._joint.connectedBody != null)
                {
                    ActiveThing target = Thing._joint.connectedBody.GetComponent<ActiveThing>();

                    // The connected body may belong to a child object, so the search falls back to
                    // the parents.
                    if (target == null)
                        target = Thing._joint.connectedBody.GetComponentInParent<ActiveThing>();

                    Thing.Bitten.Remove(target);
                    target.Bitten.Remove(Thing);
                    Physics.IgnoreCollision(Thing.GetComponent<Collider>(), target.GetComponent<Collider>(), ignore: false);
                }

                if (Thing.bittenCoroutine != null)
                    Thing.StopCoroutine(Thing.bittenCoroutine);

                Thing.DestroyJoint();
            }

            if (Thing.IsMyPlayer)
            {
                Thing.TargetRotation = Thing.transform.rotation;
            }
        }


        protected virtual void OnDestroy()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        protected virtual void LateUpdate()
        {
            _lenght += Time.deltaTime;
        }

		public virtual float Progress
        {
            get
            {
                return anim[anim.clip.name].time;
            }
            set
            {
                anim[anim.clip.name].time = value;
                anim.Sample();

                // The clip is sampled first, so the final pose is shown before the object is
                // destroyed.
                if (value > anim[anim.clip.name].length)
                {
                    Destroy(gameObject);
                }
            }
        }

        public LivingEntity Thing
        {
            get
            {
                return _thing;
            }
            // Every assignment runs Setup again, including the subclass overrides.
            set
            {
                _thing = value;
                Setup();
            }
        }

        protected virtual void Setup()
        {
            if (Thing._eater == null)
            {
                throw new Exception("Null Eater " + Thing);
            }

            transform.parent = Thing._eater.transform;

            Thing._eater.enabled = true;
        }

        /// <summary>
        /// Disabling the action, which also happens when it is destroyed, turns the eater trigger
        /// off again.
        /// </summary>
        void OnDisable()
        {
            Thing._eater.enabled = false;
        }

        public virtual void Continue()
        {
            _continue = true;
        }

        /// <summary>
        /// An action counts as charging until Continue is called.
        /// </summary>
        public bool IsCharging()
        {
            return !_continue;
        }
	}
}
