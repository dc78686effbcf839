/*
 * Schooling predator with doubled turn speeds that fights as a group. Dealing or taking damage
 * rallies the other piranhas in its group onto the same creature, unless that creature is a shark.
 * Only the leader decides whether the school gets scared, and then it sends the members escaping.
 * Followers stay near the group's center and front, and they drop prey that has drifted more than
 * 5 units from the center.
 */
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;
using Food = Assets.Code.Things.Food;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Piranha : Predator
    {
        protected override void SetTurnSpeeds(out float min, out float max)
        {
            base.SetTurnSpeeds(out min, out max);
            min *= 2;
            max *= 2;
        }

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
        /// Members that are hunting food are redirected, but members already killing a non-food
        /// target keep it. Externally controlled members are left alone.
        /// </summary>
        private void HelpFriendsPls(ActiveThing Attacker)
        {
            if(Group != null && !(Attacker is Shark))
                foreach (var l in Group.LivingEntityes)
                {
                    Piranha p = l as Piranha;
                    if(p == null || (p.state == State.Killing && !(p.TargetToEat is Food)) || p.IsContolledExternaly)
                        continue;
                    p.state = State.Killing;
                    p.TargetToEat = Attacker;
                }
        }

        

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if(other is Meat)
                TargetToEat = other;
        }

        protected override void EatTarget()
        {
            if (Group != null)
            {
                // Only followers give up distant prey; the leader keeps chasing whatever the
                // distance.
                if (Group.Leader != this && Vector3.Distance(TargetToEat.Position, Group.Center) > 5)
                {
                    TargetToEat = null;
                }
            }
            base.EatTarget();
        }

        protected override void StayWithGroup()
        {
            if(Group.Leader == this)
                return;
            var should = false;
            // A follower farther than 1 from the center swims back. Otherwise it turns only when
            // it is nearer the rear point (center minus direction) than the front point. It steers
            // toward the front point by Speed*15 degrees per call.
            if (Vector3.Distance(Position, Group.Center) > 1)
            {
                should = true;
                IsSwimming = true;
            }
            if (!should && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
            {
                should = true;
            }
            if(should)
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), GameLogic.UI.Settings.Gameplay.Speed * 15);
        }

        /// <summary>
        /// A follower in a group never gets scared on its own and returns false. Only the leader's
        /// result counts, and a true result pushes every member not yet scared into Escaping.
        /// </summary>
        protected override bool ShouldGetScared(LivingEntity other)
        {
            if (Group != null)
                if (Group.Leader == this)
                {
                    var ret = base.ShouldGetScared(other);
                    if (ret)
                        foreach (var v in Group.LivingEntityes)
                            if (v.state != State.Scared)
                            {
                                v.state = State.Escaping;
                                v.TargetToEscape = other;
                                // Each switched member turns away from the threat.
                                Piranha p = v as Piranha;
                                if (p != null)
                                    p.OnGotScared();
                            }
                    return ret;
                }
                else
                {
                    return false;
                }
            else
            {
                return base.ShouldGetScared(other);
            }
        }
    }
}
