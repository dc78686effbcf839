/*
 * Shared base for predatory fish. It decides when to counterattack, which visible creatures count
 * as prey, and when a bump or a piece of meat or bone starts a hunt. Each of these sets state to
 * Killing and fills TargetToEat. How long it keeps counterattacking depends on the difficulty,
 * which is read once at Start.
 */
using System.Net.Mime;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public abstract class Predator : Fish
    {
        /// <summary>
        /// Divisor for the health floor below which the predator stops counterattacking. It is 2
        /// normally and 4 on Hard, so on Hard it keeps fighting down to a quarter of max health.
        /// </summary>
        private float RunUnderHP = 2;
        
        protected override void Start()
        {
            base.Start();
            if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
            {
                RunUnderHP = 4;
            }
        }

        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            base.TakeDamage(damage, Attacker);
            if (Health > MaxHealth / RunUnderHP)
            {
                // The attacker qualifies if it is at most 1.3 times this scale or has less health.
                // For example, MaxHealth 100 on normal difficulty needs Health above 50.
                if (Attacker.Scale <= Scale * 1.3f || Attacker.Health < Health)
                {
                    state = State.Killing;
                    TargetToEat = Attacker;
                }
            }
        }

        public override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);
        }

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            // Searches only when the base search found nothing, and takes the first eligible
            // entity in view.
            if (TargetToEat == null)
            {
                for (var i = 0; i < View.thingsIn.Count; i++)
                {
                    var thing = View.thingsIn[i] as LivingEntity;
                    if(CanEatThisThing(thing))
                    {
                        TargetToEat = thing;
                        return;
                    }
                }
            }
        }

        protected virtual bool CanEatThisThing(LivingEntity thing)
        {
            if(thing == null)
                return false;
            Vector3 direction = thing.Position - Position;
            float distance = direction.magnitude;
            RaycastHit hit;
            // Anything on layer mask 256 between the two hides the target, so prey behind such
            // geometry is ignored.
            if(Physics.Raycast(new Ray(Position, direction.normalized), out hit, distance, 256))
                return false;
            // In a group the size ceiling grows with density: Scale 1 and Density 0.5 allow prey
            // under 1.5. Alone, prey must lie between 0.3 and 1.5 times its own scale. Its own
            // type is never prey.
            if (Group != null)
                return thing is LivingEntity && thing.Scale < Scale * Group.Density * 3 && thing.GetType() != GetType();
            return thing is LivingEntity && thing.Scale < Scale * 1.5f && thing.Scale > Scale * 0.3f && thing.GetType() != GetType();
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (Gameplay.Instance.Difficulty >= Gameplay.Difficult.Hard)
            {
                if (other is Meat || other is Bone)
                {
                    // Leaves the food alone when the player's current creature belongs to this
                    // predator's group.
                    if(PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null && PlayerController.Instance.CurrentLivingEntity.Group != null && PlayerController.Instance.CurrentLivingEntity.Group == Group)
                        return;
                    // Only a predator with no current task claims the food; an existing target or
                    // fight is kept.
                    if (state != State.Scared && state != State.Killing && TargetToEat == null)
                    {
                        TargetToEat = other;
                        state = State.Killing;
                    }
                }
            }
        }

        protected override void OnCollisionEnter(Collision c)
        {
            base.OnCollisionEnter(c);
            if(IsContolledExternaly)
                return;
            if (Health > MaxHealth / 2)
            {
                if (c.collider.attachedRigidbody != null)
                {
                    var other = c.collider.attachedRigidbody.GetComponent<Fish>();
                    if (other != null && other.GetType() != GetType())
                    {
                        if (other.Scale < Scale * 1.3f)
                        {
                            state = State.Killing;
                            TargetToEat = other;
                        }
                    }
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (state == State.Killing)
            {
                Gizmos.color = Color.red;
                if(TargetToEat != null)
                    Gizmos.DrawLine(Position, TargetToEat.Position);
            }
        }
    }
}
