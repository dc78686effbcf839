/*
 * Green king crab that recruits other green crabs it confronts into a group it permanently leads,
 * and sends that group after whatever it attacks or is attacked by. Confront builds or grows the
 * group, while DealDamage and TakeDamage both end in HelpFriendsPls, which retargets the members.
 * A KingScepter that the king damages is handed to GiveScepter. GiveScepter pins it to leftArm
 * over several frames and grants an achievement.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class GreenKingCrab : GreenCrab
    {
        /// <summary>
        /// Bone the scepter is parented to. It must be assigned before GiveScepter runs.
        /// </summary>
        public UnityEngine.Transform  leftArm;
        /// <summary>
        /// Runs the base damage first, then sets the group on the victim.
        /// </summary>
        public override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);
            HelpFriendsPls(thing);
        }

        /// <summary>
        /// Sets the group on the attacker after the base damage is applied.
        /// </summary>
        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            base.TakeDamage(damage, Attacker);
            HelpFriendsPls(Attacker);
        }

        /// <summary>
        /// Does nothing without a group or when the attacker is a Shark. Otherwise every non-null
        /// member gets Killing state and this attacker as its target.
        /// </summary>
        private void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null && !(Attacker is Shark))
            {
                foreach (var entity in Group.LivingEntityes)
                {
                    if (entity == null) continue;
                    // && binds tighter than ||. A member is skipped if it is externally
                    // controlled, or if it is already killing something other than Food. A member
                    // that is killing while its target is Food is redirected.
                    if (entity.state == State.Killing && !(entity.TargetToEat is Food) || entity.IsContolledExternaly)
                        continue;
                    entity.state = LivingEntity.State.Killing;
                    entity.TargetToEat = Attacker;
                }
            }
        }

        /// <summary>
        /// Only green crabs are recruited. A crab already in this group is left alone.
        /// </summary>
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is GreenCrab)
            {
                var entity = other as GreenCrab;
                // A crab in some other group is taken out of that group first. The null check
                // below then decides whether it joins this one.
                if (entity.Group != Group && entity.Group != null)
                {
                    entity.Group.RemoveLivingEntity(entity);
                }
                if (entity.Group == null)
                {
                    if (Group == null)
                    {
                        // The lines after rely on CreateGroup having set this crab's Group. The
                        // king becomes its fixed leader.
                        LivingEntityGroup.CreateGroup(entity, this);
                        Group.PermanentLeader = true;
                        Group.DensityIntensity = 0.75f;
                        Group.Leader = this;
                    }
                    else
                    {
                        Group.AddLivingEntity(entity);
                        // Density grows with size. For example, 5 members give 0.5.
                        Group.Density = Group.LivingEntityes.Count*0.1f;
                    }
                }
            }
        }

        public void GiveScepter(KingScepter kingScepter)
        {
            // The achievement is checked first, so Achieve is called only while it is not yet
            // held.
            StartCoroutine(scepterMovement(kingScepter));
            if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_CONQUEROR_CRAB2))
            {
                SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_CONQUEROR_CRAB2);
            }
        }

        /// <summary>
        /// Strips the scepter's physics and its own script, then snaps it into a fixed pose under
        /// leftArm.
        /// </summary>
        private System.Collections.IEnumerator scepterMovement(KingScepter kingScepter)
        {
            Destroy(kingScepter.gameObject.GetComponent<UnityEngine.Rigidbody>());
            kingScepter.enabled = false;
            kingScepter.GetComponent<UnityEngine.Collider>().enabled = false;
            kingScepter.transform.parent = leftArm;

            kingScepter.transform.localScale = UnityEngine.Vector3.one*3.188416f;
            kingScepter.transform.localEulerAngles = new UnityEngine.Vector3(344.62f, 0, 123);
            kingScepter.transform.localPosition = new UnityEngine.Vector3(-0.77f, -0.44f, 0.5f);
            // The same pose is written again after 5 end-of-frame plus fixed-update waits, so it
            // holds through the next few physics steps.
            for (var i = 0; i < 5; i++)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
                yield return new UnityEngine.WaitForFixedUpdate();
                kingScepter.enabled = false;
                kingScepter.GetComponent<UnityEngine.Collider>().enabled = false;
                kingScepter.transform.parent = leftArm;

                kingScepter.transform.localScale = UnityEngine.Vector3.one * 3.188416f;
                kingScepter.transform.localEulerAngles = new UnityEngine.Vector3(344.62f, 0, 123);
                kingScepter.transform.localPosition = new UnityEngine.Vector3(-0.77f, -0.44f, 0.5f);
            }
        }
    }
    public class KingScepter : ActiveThing
    {
        /// <summary>
        /// Does not call the base. Only damage from a GreenKingCrab has an effect, and that effect
        /// is the handover. Other attackers leave the scepter untouched.
        /// </summary>
        public override void TakeDamage(float damage, LivingEntity attacker)
        {
            if (attacker is GreenKingCrab)
            {
                var kingCrab = attacker as GreenKingCrab;
                kingCrab.GiveScepter(this);
            }
        }
    }
}
