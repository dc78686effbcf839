/*
 * Active that spends a little experience, or a whole level, to spawn PrefabToSpawn at the user and
 * add it to the user's group. If the user has no group, it creates one that the user leads
 * permanently. The cooldown is set by the base call even when nothing spawns.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Maps;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{
    public class Pop : Active
    {
        public LivingEntity PrefabToSpawn;

        public override float Cooldown
        {
            get { return .5f; }
        }

        public override void Activate(LivingEntity e)
        {
            base.Activate(e);

            var success = false;
            // exp(25) is 25/2000 = 0.0125, and experience must be strictly above it, so exactly
            // 0.0125 falls through to the level branch.
            if (e.Experience > exp(25))
            {
                e.Experience -= exp(25);
                success = true;
            }else if (e.Level >= 2)
            {
                e.Level--;
                // Drops a level and sets experience to GetRequiredExp() minus 0.0125, as read
                // after the decrement.
                e.Experience = e.GetRequiredExp() - exp(25);
                success = true;

            }

            // Entities not controlled externally succeed even when neither branch paid, so the
            // notice below can only be reached by an externally controlled entity that lacks the
            // cost.
            if (!e.IsContolledExternaly)
            {
                success = true;
            }
            
               

            if (success)
            {
                var nPCGenerator = Map.Instance.GetComponent<NpcGenerator>();
                var livingEntity = NpcGenerator.Spawn(PrefabToSpawn, e.transform.position, true);
                if (e.Group == null)
                {
                    LivingEntityGroup.CreateGroup(e, livingEntity);
                    e.Group.PermanentLeader = true;
                    e.Group.DensityIntensity = 0.1f;
                    e.Group.Leader = e;
                }
                else
                {
                    e.Group.AddLivingEntity(livingEntity);
                    // Density scales with member count, so four members give 0.4.
                    e.Group.Density = e.Group.LivingEntityes.Count*.1f;
                }
            }
            else if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == e)
            {
                NotifyDialogue.ShowNotify("You don't have enough experience.");

            }

        }

        private float exp(int i)
        {
            return i/2000f;
        }
    }
}
