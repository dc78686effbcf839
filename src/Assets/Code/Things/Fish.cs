/*
 * Fish behaviour built on LivingEntity. Start sets drag, finds the jaw and head, adds a neck
 * rigidbody in Simulation mode, and picks turn speeds and a speed factor from the difficulty.
 * Update eases the swim and idle animation weights, poses the open-mouth animation and turns the
 * body toward TargetRotation, while FixedUpdate, without a Player, varies turn speed at random and
 * tries to form groups. Movement applies steering torque or forward force, LateUpdate bends jaw
 * and head by code after animation, and Confront joins fish of the same exact type into groups.
 */
using System.Collections.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using UnityEngine;

namespace Assets.Code.Things
{
    public class Fish : LivingEntity
    {
        public Rigidbody NeckRigidbody { get; private set; }

        public CharacterJoint NeckJoint { get; set; }

        /// <summary>
        /// Static, so shared by all fish; Start sets both drag and angular drag to 0.75 * 1.25 =
        /// 0.9375, and Movement also scales torque and force by DragBoost.
        /// </summary>
        public static float Drag = .75f;
        public static float DragBoost = 1.25f;

        private float _wiggle;
        public float Wiggle
        {
            get { return _wiggle; }
            set { _wiggle = value; }
        }
        float updateTime;
        protected GameObject _head;
        protected Jaw _jaw;

        private float SwimSpeed;
        private float TurnSpeed = 1;
        private float MinTurnSpeed = 1;
        private float MaxTurnSpeed = 5;


        protected override void Start()
        {
            GetComponent<Rigidbody>().drag = Drag*DragBoost;
            GetComponent<Rigidbody>().angularDrag = Drag * DragBoost;
            base.Start();
            _jaw = GetComponentInChildren<Jaw>();
            if (_jaw != null)
            {
                _head = _jaw.transform.parent.gameObject;
                if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.GameMode == Gameplay.Mode.Simulation)
                {
                    NeckRigidbody = _head.AddComponent<Rigidbody>();
                    NeckRigidbody.useGravity = false;
                    // Mass follows size squared over 5, so Scale 2 gives 0.8; the OnScale handler
                    // keeps it that way after resizing.
                    NeckRigidbody.mass = (_scale*_scale)/5;
                    NeckRigidbody.isKinematic = true;
                    NeckRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                    // The neck starts kinematic and becomes physical only while rigid control is
                    // on.
                    OnRigidControllChange += b => NeckRigidbody.isKinematic = !b;
                    OnScale += f => NeckRigidbody.mass = (f*f)/5;
                }
            }
            if (HasOpenMouthAnimation)
            {
                // Limits OpenMouth to the head and its children, so it layers over Swim and Idle.
                Animation["OpenMouth"].AddMixingTransform(_head.transform);
            }
            
            // The out arguments overwrite MinTurnSpeed and MaxTurnSpeed, and the call also sets
            // TotalSpeedModifier.
            SetTurnSpeeds(out MinTurnSpeed, out MaxTurnSpeed);
            Home = transform.position;
        }

        /// <summary>
        /// Starts from 1, 5 and 0.8 and lets the difficulty checks below overwrite them in order;
        /// Hard and every level above it share the last set.
        /// </summary>
        protected virtual void SetTurnSpeeds(out float min, out float max)
        {
            min = 1;
            max = 5;
            TotalSpeedModifier = .8f;
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty == Gameplay.Difficult.Harmonic)
            {
                min = .5f;
                max = 3f;
                TotalSpeedModifier = .5f;
            }
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty == Gameplay.Difficult.Normal)
            {
                min = 2;
                max = 10;
                TotalSpeedModifier = 1f;
            }
            if (JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.Difficulty >= Gameplay.Difficult.Hard)
            {
                min = 4;
                max = 12.5f;
                TotalSpeedModifier = 1.2f;
            }
        }
        private float TotalSpeedModifier = 1;
        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            // Animation is refreshed only once more than 0.03 s has gathered; the timer then
            // resets to zero, except on the dead path, which stops all clips and returns.
            if (updateTime > .03f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }
                if (MediumDetail)
                {
                    // Target weight is 0 when not swimming; otherwise it is 0.25 plus Magnitude /
                    // MovemSpeed², plus 0.5 when sprinting.
                    float swimAnim = IsSwimming ? .25f + (Magnitude / MovemSpeed / MovemSpeed) + (IsSprinting ? .5f : 0) : 0  ;
                    // Eases toward the target by updateTime * 5 of the gap: with 0.04 s gathered
                    // it moves 20 % of the way.
                    SwimSpeed += (swimAnim - SwimSpeed) * updateTime * 5f;
                    Animation.Blend("Idle", 1f - SwimSpeed);
                    Animation.Blend("Swim", SwimSpeed);
                    // Larger fish play Swim slower: SwimSpeed 0.75 at Scale 1 gives 1 + 0.75 / 8 ≈
                    // 1.09, plus 0.8 while sprinting.
                    Animation["Swim"].speed = 1 + (SwimSpeed / (3 + (Scale * 5))) + (IsSprinting ? .8f : 0);
                }

                updateTime = 0;
            }

            if (MediumDetail)
            {
                if (HasOpenMouthAnimation)
                {
                    var mouthOpen = Action != null;
                    Animation.Blend("OpenMouth", mouthOpen ? 1 : 0);
                    // While an action is on, the clip is frozen and its time is set from
                    // MouthStrenght, so a strength of 0.9 holds the pose 0.3 s into OpenMouth.
                    Animation["OpenMouth"].speed = mouthOpen ? 0 : 1;
                    if (mouthOpen)
                    {
                        Animation["OpenMouth"].time = MouthStrenght/3;
                    }
                }
            }
            // Turning runs without a Player, or for the local player's own fish only while it is
            // free to act.
            if (!Player.Exists || (IsMyPlayer && !Stunned && !Dead && Bitten.Count == 0 && !RigidControll))
                RotateToTargetFree();
                
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!Player.Exists)
            {
                // The chance per physics step is 5 * Gameplay.Speed percent.
                if (Random.Range(0f, 100f) < 5*Gameplay.Speed)
                {
                    // Turn speed takes a random walk: at Normal (2 to 10), a TurnSpeed of 4 moves
                    // by a value from -2 to 10 and is clamped back into 2 to 10, so steps upward
                    // are larger.
                    TurnSpeed = Mathf.Clamp(TurnSpeed + Random.Range(-MinTurnSpeed, MaxTurnSpeed), MinTurnSpeed,
                                            MaxTurnSpeed);
                    FindGroupBigDistance();
                }
            }

        }
        /// <summary>
        /// Grouping needs MakeGroups, no current group, a non-corridor map and a 3% roll. The first
        /// other visible fish of exactly the same type either starts a group with this fish or
        /// takes it in. The group size is not capped here.
        /// </summary>
        protected virtual void FindGroupBigDistance()
        {
            if (!Map.Instance.IsKoridor)
            {
                if (MakeGroups && Random.Range(0f, 100f) > 97 && Group == null)
                {
                    if (Branch != null)
                    {
                        List<ActiveThing> used;
                        used = Branch.ObjectsVisible;
                        for (int i = 0; i < used.Count; i++)
                        {
                            Fish fish = used[i] as Fish;
                            if (fish != null && fish != this)
                            {
                                // This is an exact runtime type match, so a subclass never groups
                                // with its base type or with another subclass.
                                if (fish.GetType() == GetType())
                                {
                                    if (fish.Group == null)
                                    {
                                        LivingEntityGroup.CreateGroup(this, fish);
                                    }
                                    else
                                    {
                                        fish.Group.AddLivingEntity(this);
                                    }
                                    break;
                                }
                            }
                        }       
                    }
                }
            }
        }
        protected virtual void RotateToTargetFree()
        {
            // Zeroing angular velocity leaves rotation to MoveRotation alone.
            if (RigidControll) return;
                rigidbody.angularVelocity = Vector3.zero;
                Vector3 rota = TargetRotation.eulerAngles;
                // Pulls the target's roll back to zero at 30 degrees per second under external
                // control, and 25.5 otherwise.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(rota.x, rota.y, 0)), 30*Time.deltaTime*(IsContolledExternaly ? 1 : .85f));
                if (!IsContolledExternaly && !Player.Exists)
                {
                    if (state == State.Swimming || state == State.Killing)
                    {
                        // Turn rate is 30 * (0.3 + 0.8 / Scale) * TurnSpeed degrees per second:
                        // Scale 1 with TurnSpeed 5 gives 165, and Scale 4 gives 75; other states
                        // turn at an eighth of that.
                        rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation,
                                                                    Time.deltaTime*30*(.3f + .8f/Scale)*TurnSpeed));
                    }
                    else
                    {
                        rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation,
                                                                    Time.deltaTime*30*(.3f + .8f/Scale)*TurnSpeed/8));
                    }
                }
                else
                {
                    // Externally controlled fish, or any fish when a Player exists, turn with a
                    // fixed factor of 6, which is 198 degrees per second at Scale 1.
                    rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation,
                                                                Time.deltaTime*30*(.3f + .8f/Scale)*6));
                }
         
        }

        /// <summary>
        /// Runs after animation, so these rotations override the animated jaw and head pose.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!Dead && _joint == null)
            {
                if (HighDetail)
                {
                    if (!HasOpenMouthAnimation)
                    {
                        if (_jaw != null)
                        {
                            // The Lerp fraction is MouthStrenght * 0.5; at strength 0 the jaw
                            // keeps its animated rotation.
                            _jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation,
                                                                           Quaternion.Euler(new Vector3(0, 250, 0)),
                                                                           MouthStrenght*.5f);
                        }
                        if (_head != null)
                        {
                            _head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation,
                                                                            Quaternion.Euler(new Vector3(0, -60, -180)),
                                                                            MouthStrenght*.25f);
                        }   
                    }
                }
            }
            // While the joint holds a body, jaw and head open further for larger prey: a held
            // scale of 1.5 against an own scale of 1 gives a jaw fraction of 0.3 + 0.5 * 0.5 =
            // 0.55.
            if (_joint != null && _joint.connectedBody != null)
            {
                if (_jaw != null)
                {
                    _jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation,
                                                                   Quaternion.Euler(new Vector3(0, 250, 0)),
                                                                   .3f +
                                                                   .5f*
                                                                   Mathf.Clamp01(_joint.connectedBody.transform.localScale.x -
                                                                                 _scale));
                }
                
                if (_head != null)
                {
                    _head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation,
                                                                    Quaternion.Euler(new Vector3(0, -60, -180)),
                                                                    .25f +
                                                                    .3f*
                                                                    Mathf.Clamp01(_joint.connectedBody.transform.localScale.x -
                                                                                  _scale));
                }
            }
        }

        protected override void Movement()
        {
            base.Movement();

            // Dead fish, and fish other than the local player's when a Player exists, get no
            // steering or force beyond the base movement.
            if (Dead) return;


            if (Player.Exists)
            {
                if(!IsMyPlayer)
                return;
            }

           
            if (!Stunned && !isAboveWaterLevel)
            {
                if (RigidControll && !Player.Exists)
                {
                    if (_wiggle > 0)
                    {
                        _wiggle -= Time.fixedDeltaTime;
                        // Struggle torque alternates with cos(time * 20) and shrinks with size
                        // cubed, clamped to 1 to 20: Scale 2 gives 500 * 1.25 / 8 ≈ 78.
                        rigidbody.AddRelativeTorque(0, Mathf.Cos(Time.time*20)*500*DragBoost/Mathf.Clamp(Scale*Scale*Scale,1,20), 0, ForceMode.VelocityChange);
                    }
                    else
                    {
                        // Without wiggle, the target drifts toward the current rotation, and
                        // torque along each cross product turns the forward and up axes toward it;
                        // each push applies only while the size of the matching dot product
                        // exceeds 0.3.
                        TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, Time.deltaTime*2);
                        if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation*Vector3.forward)) > 0.3f)
                        {
                            rigidbody.AddTorque(
                                Vector3.Cross(transform.forward, TargetRotation*Vector3.forward)*Gameplay.Speed*5*DragBoost,
                                ForceMode.VelocityChange);
                        }
                        if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
                        {
                            rigidbody.AddTorque(
                                Vector3.Cross(transform.up, TargetRotation * Vector3.up) * Gameplay.Speed * 5 * DragBoost,
                                ForceMode.VelocityChange);
                        }
                    }
                }
                else if (!RigidControll)
                {
                    if (Group != null)
                    {
                        if (!IsContolledExternaly)
                        {
                            StayWithGroup();
                        }
                    }


                    // Bends velocity toward the facing while keeping its magnitude: each step
                    // blends fixedDeltaTime * 1.5 of the way, which is 3 % at a 0.02 s step.
                    rigidbody.velocity = rigidbody.velocity * (1 - Time.fixedDeltaTime * 1.5f) + Time.fixedDeltaTime * 1.5f * transform.forward*rigidbody.velocity.magnitude;
                }
            }
            if (IsSwimming && !isAboveWaterLevel)
            {
                // Example: DragBoost 1.25, Speed 1, CurrentSpeed 1, TotalSpeedModifier 1 and no
                // sprint give 0.005375, so the force below adds about 0.134 velocity along
                // GoVector per step; sprinting at Energy 1 multiplies it by 6 and drains Energy by
                // the same amount.
                float speedModify = DragBoost*0.0043f*Gameplay.Speed*CurrentSpeed*(IsSprinting ? 5*(.2f + Energy) : 1)*TotalSpeedModifier;
                if (IsSprinting)
                {
                    Energy -= speedModify;
                }

                rigidbody.AddRelativeForce(GoVector * speedModify * 25 * (1 - Slow), ForceMode.VelocityChange);
            }
        }

        protected virtual void StayWithGroup()
        {
            // Runs with a 19 % chance per call (0 to 99, above 80). It steers only when the fish
            // is farther than Density from the centre and nearer the point behind the group
            // (Center - Direction) than the point ahead of it.
            if (Random.Range(0, 100) > 80)
                if (Vector3.Distance(Position, Group.Center) > Group.Density && (Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction)))
                {
                    // Turns toward the point ahead of the group by at most (10 + Activity) * 9
                    // degrees, which is 90 at Activity 0, and sets the fish swimming.
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), (10 + Activity )* 9);
                    IsSwimming = true;
                }
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);


            // Groups form only with a fish of the exact same type: if that fish has no group, the
            // two start a new one, and an existing group is joined only while it has fewer than
            // LivingEntityGroup.MAX members.
            if (MakeGroups)
            {
                if (other.GetType() == GetType())
                {
                    if (Group == null)
                    {
                        Fish fish = other as Fish;
                        if (Group == null)
                        {
                            if (fish.Group == null)
                            {
                                LivingEntityGroup.CreateGroup(this, fish);
                            }
                            else if (fish.Group.LivingEntityes.Count < LivingEntityGroup.MAX)
                            {
                                fish.Group.AddLivingEntity(this);
                            }
                        }
                        else
                        {
                            if (fish.Group != null && fish.Group.LivingEntityes.Count + Group.LivingEntityes.Count <= LivingEntityGroup.MAX)
                                LivingEntityGroup.MergeGroups(Group, fish.Group);
                        }

                    }
                }
            }

        }


        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);

            // Re-aims with a 15 % chance per call, or 35 % while swimming, tilting the target by 0
            // to 29 degrees toward a 15-degree pitch with the same yaw and no roll.
            float randomRotationChance = 15;
            if (state == State.Swimming)
            {
                randomRotationChance+=20;
            }

            if (Random.Range(0, 100) < randomRotationChance)
            {
                Vector3 target = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(15, target.y, 0)),
                                                          Random.Range(0, 30));
            }

        }
    }
}
