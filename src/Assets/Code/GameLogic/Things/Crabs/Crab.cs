/*
 * Drives a ground-walking crab on top of the shared living-entity logic. Movement raycasts for
 * ground every step and stores the result in Grounded, which then decides how it walks or jumps on
 * the floor, clings to nearby surfaces, or drops. ApplyGravity and Update both read that Grounded
 * value. Update blends the walk, idle and claw animations from GoVector and speed, and heavier
 * updates are throttled to about every 0.03 s. The AI overrides for wandering, dodging, hunting
 * and fleeing set TargetRotation and GoVector, and FixedUpdate turns the body toward
 * TargetRotation with torque. Damage dealt or taken rallies nearby group members against the other
 * party, and CrabDamager collects the ActiveThings touching the claw trigger.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code;
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using System;
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class Crab : LivingEntity
    {
        public CrabDamager Damager { get; set; }

        /// <summary>
        /// Name of the idle clip currently blended in; it is swapped at random while the crab
        /// stands still.
        /// </summary>
        string RandomAnim = "Idle0";

        public float LegTime, cos;

        /// <summary>
        /// Written by Movement's ground raycast and read by the walk animation and by ApplyGravity.
        /// </summary>
        bool Grounded;

        /// <summary>
        /// Accumulates frame time so that the animation block below runs only after more than 0.03
        /// s has gathered.
        /// </summary>
        float updateTime = 0;

        protected override void Awake()
        {
            base.Awake();
        }

        float SwimSpeed = 0;

        protected override void Update()
        {
            base.Update();

            updateTime += Time.deltaTime;
            if (updateTime > 0.03f)
            {
                // A dead crab freezes its animations and skips the throttled block, but the mouth
                // blend below still runs each frame.
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }
                if (this.MediumDetail)
                {
                    // The target walk weight is 0 unless the crab is both swimming and grounded;
                    // otherwise it is 0.5 plus Magnitude divided by MovemSpeed squared.
                    float speed = IsSwimming&&Grounded ? 0.5f + Magnitude / MovemSpeed/MovemSpeed : 0f;
                    // Exponential approach at rate 5 per second; at 60 fps each frame closes about
                    // 8 percent of the gap, which smooths starts and stops.
                    SwimSpeed = SwimSpeed + (speed - SwimSpeed)*Time.deltaTime*5.0f;
                    Animation.Blend("Idle", 1.0f - SwimSpeed, 0.1f);
                    if (Mathf.Abs(GoVector.z) > 0.3)
                        Animation.Blend("Walk", SwimSpeed, 0.1f);
                    else Animation.Blend("Walk", 0, 0.1f);
                    if (GoVector.x > 0.3)
                        Animation.Blend("WalkRight", SwimSpeed, 0.1f);
                    else Animation.Blend("WalkRight", 0, 0.1f);
                    if (GoVector.x < -0.3)
                        Animation.Blend("WalkLeft", SwimSpeed, 0.1f);
                    else Animation.Blend("WalkLeft", 0, 0.1f);

                    // Playback speed follows GoVector.z, so a negative z, as when backing off,
                    // plays Walk in reverse; bigger crabs gain less from Magnitude because of the
                    // 0.3 / Scale factor.
                    Animation["Walk"].speed = (1+Magnitude*(0.3f / Scale)) * GoVector.z;
                    Animation["WalkLeft"].speed = (1 + Magnitude * (0.3f / Scale)) * Mathf.Abs(GoVector.x);
                    Animation["WalkRight"].speed = (1 + Magnitude * (0.3f / Scale)) * Mathf.Abs(GoVector.x);
                }
                if (HighDetail)
                {
                    if (!IsSwimming)
                    {
                        // The integer Range yields 0–99, so only 99 passes, about a 1 percent
                        // chance per tick to switch to one of Idle0 through Idle3.
                        if (Random.Range(0, 100) > 98)
                        {
                            Animation.Blend(RandomAnim, 0);
                            RandomAnim = "Idle" + Random.Range(0, 4);
                            Animation.Blend(RandomAnim, 1);
                        }
                    }
                    else
                    {
                        Animation.Blend(RandomAnim, 0);
                    }
                }
                updateTime = 0;
            }

            // While an Action is in progress, the mouth clip is frozen at time MouthStrenght / 3,
            // so the claw pose tracks the charge; otherwise it plays normally.
            if (MediumDetail)
            {
                bool attacked = Action != null;
                Animation.Blend("OpenMouth",attacked? 1: 0);
                Animation["OpenMouth"].speed = attacked ? 0 : 1;
                if (attacked) Animation["OpenMouth"].time = MouthStrenght / 3f;
            }
        }

        /// <summary>
        /// Applies an impulse torque along the cross product of current and target forward, and
        /// separately of up vectors, so the body turns toward TargetRotation; this runs only in
        /// simulation, for a living crab that is not stunned.
        /// </summary>
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
			if (!Monosingleton<Player>.Exists&&!Stunned && !Dead) {
                if (Mathf.Abs(Vector3.Dot(transform.forward, (TargetRotation * Vector3.forward))) > 0.01f)
                    rigidbody.AddTorque(Vector3.Cross(transform.forward, (TargetRotation * Vector3.forward)) * Gameplay.Speed * 60, ForceMode.Impulse);
                if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.01f)
                    rigidbody.AddTorque(Vector3.Cross(transform.up, (TargetRotation * Vector3.up)) * Gameplay.Speed * 40, ForceMode.Impulse);
			}
        }

        /// <summary>
        /// Only the simulation or the local player steers the body, but the ground raycast and the
        /// resulting walk, cling or fall always run; a dead crab skips everything, including
        /// base.Movement.
        /// </summary>
        protected override void Movement()
        {
            if (Dead)
                return;
            if (!Monosingleton<Player>.Exists || IsMyPlayer)
            {
                if (!Stunned)
                {
                    if (RigidControll)
                    {
                        if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 2f)
                            rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * Gameplay.Speed * 40, ForceMode.VelocityChange);
                        if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 2f)
                            rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * Gameplay.Speed * 10, ForceMode.VelocityChange);
                    }
                    else
                    {
                        if (Group != null)
                        if (!IsContolledExternaly)
                            StayWithGroup();
                        // Rolls the target back toward zero roll by up to 0.85 × Speed degrees per
                        // call, or by only 0.1 when externally controlled.
                        Vector3 euler = TargetRotation.eulerAngles;
                        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), IsContolledExternaly ? 0.1f : .85f * Gameplay.Speed);
                        var localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
                        // Cancels 10 percent of sideways and vertical local velocity each call and
                        // adds the same amount forward, so sideways drift turns into forward
                        // motion.
                        rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x)) * 0.1f * Gameplay.Speed, ForceMode.VelocityChange);
                    }
                }
            }
            RaycastHit rc;


            // Ground means a hit on layer mask 256 within half the body size straight below the
            // crab's own down.
            Grounded = Physics.Raycast(Position, transform.up * -1, out rc, Scale * .5f, 256);

            if (Grounded)
			{
                if (IsSwimming)
                {
                    // Stride drives both LegTime and the walking push, and half of it is applied
                    // along GoVector in local space.
                    float stride = 0.8f * Gameplay.Speed * CurrentSpeed;
                    LegTime += stride;
                    rigidbody.AddRelativeForce(GoVector * (stride) / 2, ForceMode.VelocityChange);
                    // A sprint while grounded is a one-shot hop forward and up that costs 0.6
                    // energy; IsSprinting is cleared so that it fires once.
                    if (IsSprinting&&Energy>0.6f)
                    {
                        Energy -= 0.6f;
                        IsSprinting = false;
                        rigidbody.AddRelativeForce((Vector3.up+GoVector) * 7.5f, ForceMode.VelocityChange);
                    }
                }
			}
            else if (Physics.Raycast(Position, transform.up * -1, out rc, Scale * 1.5f, 256))
                rigidbody.AddForce(-rc.normal * Gameplay.Speed, ForceMode.VelocityChange);
            else
            {
                // With nothing within 1.5 × Scale below, the quaternion's x component is negated
                // unless externally controlled, and the crab is pushed down; the earlier branch
                // sticks it to a surface it is close to by pushing along the negated normal.
                if (!IsContolledExternaly)
                    TargetRotation.x *= -1;
                rigidbody.AddForce(Vector3.down * Gameplay.Speed* 3, ForceMode.Impulse);
            }
            base.Movement();
        }

        /// <summary>
        /// With about a 9 percent chance per call, since only 91–99 pass, a crab more than 1 unit
        /// from the group centre turns up to 60 degrees toward the group's projected point and
        /// copies the leader's sprint flag.
        /// </summary>
        protected virtual void StayWithGroup()
        {
            if (Random.Range(0, 100) > 90 && Vector3.Distance(Position, Group.Center) > 1)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(((Group.Center + Group.Direction) - Position),transform.up), 60f);
                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }

        /// <summary>
        /// Each chance scales with Gameplay.Speed: a 15 percent chance to start walking forward, 20
        /// percent to re-aim, and 5 percent to stop if walking.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Random.Range(0f, 100f) < 15f * Gameplay.Speed)
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }

            if (Random.Range(0f, 100f) < 20f * Gameplay.Speed)
            {
                if (!IsContolledExternaly)
                {
                    RaycastHit rc;
                    // Picks above or below at random and, if a surface lies within 0.75 × Scale,
                    // leans 30 percent toward the heading reflected off it.
                    if (Physics.Raycast(Position, Random.Range(0, 100) > 50 ? transform.up : -transform.up, out rc, Scale * .75f, 256))
                    {
                        TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation * Vector3.forward, rc.normal)), 0.3f);
                    }
                }
                Vector3 r = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(r.x + Random.Range(-25f, 25f), r.y + Random.Range(-25f, 25f), r.z)), 0.5f);
            }
            if (IsSwimming && Random.Range(0f, 100f) < 5 * Gameplay.Speed)
            {
                IsSwimming = false;
            }
        }



        /// <summary>
        /// With a 10 × Speed percent chance, casts a ray somewhere between forward and straight
        /// down, as long as 1.5 × Scale + 1 + Magnitude. On a hit, it turns at most 2 × Speed
        /// degrees per step toward the surface normal, once with an up hint and once with a down
        /// hint, then sprints.
        /// </summary>
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            if (Random.Range(0f, 100f) < 10 * Gameplay.Speed && Physics.Raycast(new Ray(Position, Vector3.LerpUnclamped(Forward, -transform.up, Random.Range(0.0f, 1f))), out hit, 1.5f * Scale + 1 + Magnitude, 256))
            {
                Vector3 Normal = hit.normal;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Normal, Vector3.up), 2 * Gameplay.Speed);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Normal, Vector3.down), 2 * Gameplay.Speed);
                IsSprinting = true;
            }
        }

        /// <summary>
        /// Replaces the base drag handling: it only pushes down, with impulse 5 × Speed, when the
        /// last raycast found no ground or when the crab is above water.
        /// </summary>
        protected override void ApplyGravity()
        {
            if (!Grounded || isAboveWaterLevel)
                rigidbody.AddForce(Vector3.down * Gameplay.Speed * 5, ForceMode.Impulse);
        }

        /// <summary>
        /// A grouped crab drops any target more than 15 units from the group centre.
        /// </summary>
        protected override void EatTarget()
        {
            if (Group != null)
            {
                float distance = Vector3.Distance(TargetToEat.Position, Group.Center);
                if (distance > 15)
                {
                    TargetToEat = null;
                    return;
                }
            }

            // Against a predator more than 1.5 times its size within 1 unit, the crab backs away
            // while still facing it. It casts DamageAction about 24 percent of the time, since
            // only 76–99 pass, and at random veers by up to 90 degrees.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale *1.5&& Vector3.Distance(TargetToEat.Position,Position)<1)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Random.Range(0, 100) > 75)
                {
                    Cast(DamageAction, Random.Range(0, 100) > 50);
                }
                IsSprinting = true;
                TargetRotation =Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position,transform.up), 3 * Gameplay.Speed);
                if (Random.Range(0f, 100f) < 15f + 10f * Gameplay.Speed * Skill * Activity)
            {
                    Vector3 r = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(r.x + Random.Range(-90f, 90f), r.y + Random.Range(-90f, 90f), r.z)), 0.5f*Gameplay.Speed);
            }
            }
            else
            {
                GoVector = Vector3.forward;
                base.EatTarget();
            }
        }

        /// <summary>
        /// A threat smaller than 1.5 times its size is faced and backed away from, using the same
        /// cast and veer as in EatTarget; larger threats use the base escape with forward motion.
        /// </summary>
        protected override void Escape()
        {
            if ((TargetToEscape).Scale <Scale*  1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Random.Range(0, 100) > 75)
                {
                    Cast(DamageAction, Random.Range(0, 100) > 50);
                }
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, transform.up), 3 * Gameplay.Speed);
                if (Random.Range(0f, 100f) < 15f + 10f * Gameplay.Speed * Skill * Activity)
                {
                    Vector3 r = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(r.x + Random.Range(-90f, 90f), r.y + Random.Range(-90f, 90f), r.z)), 0.5f * Gameplay.Speed);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                base.Escape();
            }
        }

        /// <summary>
        /// Both dealing and taking damage call HelpFriendsPls, so a fight on either side draws in
        /// nearby group members.
        /// </summary>
        public override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);
            HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            base.TakeDamage(damage, Attacker);
            HelpFriendsPls(Attacker);
        }


        /// <summary>
        /// Ignores shark attackers. It retargets each group member within 3 units of the attacker
        /// that is not externally controlled and is not already killing a non-food target; members
        /// hunting food are pulled off it.
        /// </summary>
        protected void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group!=null)
            if (!(Attacker is Shark))
            {
                foreach (LivingEntity item in Group.LivingEntityes)
                {
                    if (item ==null|| (item.state == State.Killing&&!(item.TargetToEat is Food)) || item.IsContolledExternaly) continue;
                    if (Vector3.Distance(Attacker.Position, item.Position)>3) continue;
                    item.state = State.Killing;
                    item.TargetToEat = Attacker;
                }
            }
        }

        /// <summary>
        /// Lets the OpenMouth clip drive the claw's transform, so the hand follows the mouth pose
        /// set in Update.
        /// </summary>
        public void AddHand(CrabHand crabHand)
        {
            if (Animation != null)
                Animation["OpenMouth"].AddMixingTransform(crabHand.transform);
        }
    }

    /// <summary>
    /// Keeps a de-duplicated list of ActiveThings whose rigidbodies are inside this trigger, and
    /// skips the owning crab's own body.
    /// </summary>
    public class CrabDamager : MonoBehaviour
    {
        public Crab c;

        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);

        // Use this for initialization
        void Start()
        {
            // Registers on the crab, which reaches the list only through Damager; the crab field c
            // must be assigned before Start.
            c.Damager = this;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody != null)
                if (other.attachedRigidbody != c.rigidbody)
                {
                    ActiveThing at = other.attachedRigidbody.GetComponent<ActiveThing>();
                    if (!thingsIn.Contains(at))
                        thingsIn.Add(at);
                }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.attachedRigidbody != null)
                if (other.attachedRigidbody != c.rigidbody)
                {
                    ActiveThing at = other.attachedRigidbody.GetComponent<ActiveThing>();
                    if (thingsIn.Contains(at))
                        thingsIn.Remove(at);
                }
        }
    }
}

/// <summary>
/// Hooks each claw under a Crab into its animation at Start; a Crab component must exist on an
/// ancestor.
/// </summary>
public class CrabHand : MonoBehaviour
{
    void Start()
    {
        GetComponentInParent<Assets.Code.GameLogic.Things.Crabs.Crab>().AddHand(this);
    }
}
