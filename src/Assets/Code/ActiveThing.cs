/*
 * Holds the shared state of every physics-driven creature or item, ties its mass, health and
 * transform to one scale value, and removes dead bodies while spawning meat. The simulation branch
 * of FixedUpdate, which covers gravity above water, drifting corpses and meat drops, runs only
 * when no Monosingleton<Player> exists. When one does exist, FixedUpdate only samples the
 * transform, and it predicts a position only for the entity that PlayerController currently
 * controls. RecalculatePositionUpdate raises WasUpdate whenever the predicted pose moves enough,
 * and the flag stays raised until ClearUpdate is called. Start must set Scale before Health,
 * because MaxHealth is derived from the current scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code
{
    public class ActiveThing : Thing
    {
        [Range(.0f, .99f)]
        public float Armor;
        [HideInInspector]
        public Rigidbody rigidbody;
        [HideInInspector]
        public bool Dead;
        public Action<ActiveThing, float> OnDealDamage;
        public Action<ActiveThing, float> BeforeDealDamage;

        /// <summary>
        /// Set only by the simulation branch of FixedUpdate. ApplyGravity and the corpse-removal
        /// check read it, so it is stale whenever a Monosingleton&lt;Player&gt; exists.
        /// </summary>
        protected bool isAboveWaterLevel;
        public Action OnDeath;
        public LivingEntity LastDamage;
        /// <summary>
        /// The drag captured in Start, which ApplyGravity restores whenever the body is back below
        /// WaterLevel.
        /// </summary>
        float _defaultDrag;
        public bool Invisible;

        /// <summary>
        /// Static, so one surface height is shared by every ActiveThing.
        /// </summary>
        public static float WaterLevel = -500;

        public event Action<float> OnGrow;

        public event Action<float> OnScale;

        public event Action<float, ActiveThing> OnTakeDamage;

        /// <summary>
        /// Resets the flag that RecalculatePositionUpdate raises; until this is called, WasUpdate
        /// stays true even if nothing has moved since.
        /// </summary>
        public void ClearUpdate()
        {
            WasUpdate = false;
        }

        public bool WasUpdate { get; set; }

        public Vector3 Position { get; set; }

        public Vector3 Rotation { get; set; }

        public Vector3 Forward { get; private set; }

        public float MinSize = .2f;
        public float MaxSize = 1.33f;

        [Range(0.1f, 2f)]
        public float HealthStat = 1;

        protected float _scale = 1;
        private float _health = 1;

        [HideInInspector]
        public List<ActiveThing> Bitten = new List<ActiveThing>();

        /// <summary>
        /// The setter clamps to [-50000, MaxHealth], so overhealing is capped. Zero still counts as
        /// alive, because death requires a strictly negative value.
        /// </summary>
        public float Health
        {
            get { return _health; }
            set
            {
                _health = Mathf.Clamp(value, -50000f, MaxHealth);
				// Dead is checked before it is refreshed below, so OnDeath and the mass cut fire
				// once, on the alive-to-negative transition, and not on later hits to a corpse.
				if (!Dead && _health < 0)
				{
                    if (!Monosingleton<Player>.Exists)
                        if (rigidbody != null)
                            rigidbody.mass /= 6f;
                    if (OnDeath!=null)
					    OnDeath();
				}
                Dead = _health < 0;
            }
        }

        public float MaxHealth
        {
            get
            {
                return CalculateMaxHP(_scale, HealthStat);
            }
        }

        /// <summary>
        /// Grows with the square of scale: scale 1 and stat 1 gives 0.12 + 0.33 = 0.45, while scale
        /// 2 gives 0.12 + 1.32 = 1.44.
        /// </summary>
        public static float CalculateMaxHP(float scale, float healthStat)
        {
            return (0.12f + scale*scale*0.33f)*healthStat;
        }

        public virtual float Scale
        {
            get { return _scale; }
            set
            {
                // Clamped to [MinSize, 50]. Mass follows scale squared, so scale 2 gives mass 4,
                // or 0.2 for Food, which divides by 20.
                _scale = Mathf.Clamp(value, MinSize, 50f);
                if (OnScale != null)
                    OnScale(_scale);
                // Mass is only touched in the simulation case; the rigidbody is fetched lazily
                // because Scale can be set before Start has run.
                if (!Monosingleton<Player>.Exists)
                {
                    if (rigidbody == null)
                        rigidbody = GetComponent<Rigidbody>();
                    rigidbody.mass = (_scale*_scale)/(this is Food ? 20 : 1);
                }
                
                transform.localScale = new Vector3(_scale, _scale, _scale);
            }
        }
        public MapQuadTree Branch { get; set; }

        /// <summary>
        /// Caches the spawn pose so Position and Rotation are valid before the first FixedUpdate.
        /// </summary>
        protected override void Awake()
        {
            Position = transform.position;
            Rotation = transform.localRotation.eulerAngles;
            Refe = GetComponent<ResourceReference>();
            base.Awake();
        }

        protected virtual void Start()
        {
            transform.parent = Map.Instance.Root.transform;
            rigidbody = GetComponent<Rigidbody>();
            // Must come before the Health assignment, since MaxHealth reads _scale; the order
            // makes the new thing start at full health for its size.
            Scale = transform.localScale.x;
            Health = MaxHealth;
            if (rigidbody!=null)
            {
                // Overwrites the Scale setter's mass with plain scale squared, without the Food
                // division.
                rigidbody.mass = (Scale*Scale);
                _defaultDrag = rigidbody.drag;
            }
            gameObject.layer = 10;

        }



        public NetworkInterpolator Interpolator { get; set; }

        public ResourceReference Refe { get; set; }

        protected virtual void FixedUpdate()
        {
            if (Monosingleton<Player>.Exists)
            {
                Position = transform.position;
                if (PlayerController.Instance!=null)
                    if (PlayerController.Instance.CurrentLivingEntity == this)
                    {
                        RecalculatePositionUpdate();
                    }
            }
            else
            {
                RecalculatePositionUpdate();
                // Treated as above water once the top third of the body, measured by Scale / 3
                // from the centre, is past WaterLevel.
                isAboveWaterLevel = Position.y + (Scale / 3) > WaterLevel;
                ApplyGravity();
                // Corpses: crabs are pushed down, most other things drift slowly up, and Food is
                // left alone.
                if (!Monosingleton<Player>.Exists && Dead)
                {
                    if (this is Food)
                        return;
                    if (this is GameLogic.Things.Crabs.Crab)
                    {
                        rigidbody.AddForce(Vector3.down, ForceMode.Impulse);
                    }
                    else
                    {
                        rigidbody.velocity += Vector3.up * Time.deltaTime * 0.25f;
                    }
                    // Removed once it is overkilled past 75 percent of max health, or once it
                    // surfaces; at scale 1 the first limit is 0.45 × 0.75, so health below
                    // -0.3375.
                    if (_health < -(MaxHealth * .75f) || isAboveWaterLevel)
                    {
                        // Nothing is dropped if nobody damaged it or if the killer reports IsBoss.
                        if (LastDamage != null)
                            if (!LastDamage.IsBoss)
                            {
                                float value = GetExpValue();
                                // Spends the experience value on meat pieces, choosing the biggest
                                // tier it exceeds. For example, 15 first picks Meat1 because it is
                                // over 9 but not over 27, then subtracts that piece's BonusValue
                                // and loops until 0.1 or less is left.
                                while (value > 0.1)
                                {
                                    var resource = "Meat3";
                                    if (value > 4)
                                        resource = "Meat2";
                                    if (value > 9)
                                        resource = "Meat1";
                                    if (value > 27)
                                        resource = "BigMeat";
                                    Food food =
                                        ((GameObject)
                                         Instantiate(Resources.Load("Food/Meat/" + resource),
                                                     transform.position + Forward*Random.Range(-Scale, Scale),
                                                     Quaternion.identity)).GetComponent<Food>();
                                    value -= food.BonusValue;
                                }
                            }
                        Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Scale times Scale clamped to [0.5, 1.2], times 12, with a difficulty bonus of +0.25 on
        /// Normal and +0.5 on Hard. For example, scale 1 on Normal gives 1 × 1 × 12 × 1.25 = 15.
        /// </summary>
        public virtual float GetExpValue()
        {
            float cost = 1;
            if (Libaries.Generic.JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty == Gameplay.Difficult.Normal) cost += 0.25f;
            if (Libaries.Generic.JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty == Gameplay.Difficult.Hard) cost += 0.5f;
            return Scale * Mathf.Clamp(Scale, .5f, 1.2f) * 12F * cost;
        }


        /// <summary>
        /// Above water, drag is removed and a downward velocity change of one third is added each
        /// step; below, the stored drag applies and no extra force is added.
        /// </summary>
        protected virtual void ApplyGravity()
        {
            rigidbody.drag = isAboveWaterLevel ? 0 : _defaultDrag;
            if (isAboveWaterLevel)
                if (rigidbody != null)
                    rigidbody.AddForce(Vector3.down / 3, ForceMode.VelocityChange);
        }

        /// <summary>
        /// Predicts the position 0.03 s ahead from velocity. It publishes a new pose only when that
        /// prediction moves more than 0.01 or the Euler angles differ by more than 5, which keeps
        /// WasUpdate quiet for idle things.
        /// </summary>
        protected virtual void RecalculatePositionUpdate()
        {
            var headPoint = transform.position + rigidbody.velocity*.03f;
            var headRotation = transform.localRotation.eulerAngles;
            if (Vector3.Distance(headPoint, Position) > 0.01f||Vector3.Distance(Rotation, headRotation)>5f)
            {
                WasUpdate = true;
                Position = headPoint;
                Rotation = headRotation;
                Forward = transform.forward;
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
        }


        public virtual void Grow(float amount)
        {
            Scale += amount;
			if (OnGrow != null)
            	OnGrow(amount);

        }

        /// <summary>
        /// Damage is clamped to [0, 2 × MaxHealth], so negative damage cannot heal. The attacker is
        /// recorded first, so the death branch in FixedUpdate knows who decides the meat drop.
        /// </summary>
        public virtual void TakeDamage(float damage, LivingEntity attacker)
        {
            LastDamage = attacker;
            damage = Mathf.Clamp(damage, 0, MaxHealth * 2);
            Health -= damage;

            if (OnTakeDamage != null)
                OnTakeDamage(damage, attacker);
        }

        /// <summary>
        /// Runs the delay on the map object, so the timer does not depend on this component staying
        /// enabled.
        /// </summary>
        public void DestroySelf(float time)
        {
            Map.Instance.StartCoroutine(_destroy(this, time));
        }

        static IEnumerator _destroy(ActiveThing at, float time)
        {
            yield return new WaitForSeconds(time);
            // Unity's overloaded null check skips removal if the object was already destroyed
            // during the wait.
            if (at != null)
                at.Remove();
        }
    }
}
