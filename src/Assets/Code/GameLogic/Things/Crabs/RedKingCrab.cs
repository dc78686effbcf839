/*
 * Red king crab that gathers red crabs it meets into a group it permanently leads. Its damage
 * dealt or taken sends idle group members after the other party. Unlike the green king, it never
 * takes crabs from other groups and never changes group density after creating the group.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class RedKingCrab : RedCrab
    {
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

        private void HelpFriendsPls(ActiveThing Attacker)
        {
            // Shark attackers never trigger the call for help.
            if (Group != null && !(Attacker is Shark))
            {
                foreach (var entity in Group.LivingEntityes)
                {
                    if (entity == null) continue;
                    // && binds before ||. Members chasing a non-Food target or under external
                    // control keep their current behavior.
                    if (entity.state == State.Killing && !(entity.TargetToEat is Food) || entity.IsContolledExternaly)
                        continue;
                    entity.state = LivingEntity.State.Killing;
                    entity.TargetToEat = Attacker;
                }
            }
        }
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            // Only red crabs with no group join. A crab that already belongs to any group is
            // ignored.
            if (other is RedCrab)
            {
                var entity = other as RedCrab;
                if (entity.Group == null)
                {
                    if (Group == null)
                    {
                        // Depends on CreateGroup assigning this crab's Group before the leader
                        // settings below.
                        LivingEntityGroup.CreateGroup(entity, this);
                        Group.PermanentLeader = true;
                        Group.DensityIntensity = 0.1f;
                        Group.Leader = this;                        
                    }
                    else
                    {
                        Group.AddLivingEntity(entity);
                    }
                }
            }
        }


    }
}
