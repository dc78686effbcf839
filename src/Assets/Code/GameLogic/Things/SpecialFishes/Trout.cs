/*
 * Grouped Blue fish that stays close to its school, and only the leader decides whether to flee.
 * Followers swim back when more than 1 unit from the group's center and sprint beyond 2. Otherwise
 * they turn toward the group's front whenever they sit nearer its rear.
 */
using Assets.Code.Things;
using Assets.Code.Things.SpecialFishes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Trout : Blue
    {
        protected override void StayWithGroup()
        {
            if(Group.Leader == this)
                return;
            var should = false;
            var distance = Vector3.Distance(Position, Group.Center);
            if (distance > 1)
            {
                should = true;
                IsSwimming = true;
                // Sprinting is only switched on here, never off.
                if (distance > 2)
                    IsSprinting = true;
            }
            if (!should && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
            {
                should = true;
            }
            if(should)
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), GameLogic.UI.Settings.Gameplay.Speed * 15);
        }
        
        
        /// <summary>
        /// In a group, a follower skips its own check and returns false. A true result from the
        /// leader sets every member not already scared to Escaping from the same threat.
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
                                OnGotScared();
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
