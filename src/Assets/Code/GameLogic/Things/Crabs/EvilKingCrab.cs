/*
 * A boss crab that stays near its spawn point, recruits lone EvilCrabs into a group it leads, and
 * rallies that whole group against attackers regardless of distance. Because IsBoss is true,
 * things it finishes drop no meat in ActiveThing's death handling. When it dies, its scepter is
 * released as a free physics object.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Crabs
{
	public class EvilKingCrab : EvilCrab
	{
		public KingScepter scepter;
		protected override void Awake()
		{
		    base.Awake();
		    // The spawn position becomes Home, which FixedUpdate turns toward on every step.
		    Home = transform.position;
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
		/// Unlike the version in Crab, this has no distance limit, so every eligible group member
		/// is retargeted.
		/// </summary>
		void HelpFriendsPls(ActiveThing Attacker)
		{
            if (Group != null)
            if (!(Attacker is Shark))
                foreach (LivingEntity item in Group.LivingEntityes)
                {
                    if (item == null || (item.state == State.Killing && !(item.TargetToEat is Food)) || item.IsContolledExternaly) continue;
                    item.state = State.Killing;
                    item.TargetToEat = Attacker;
                }
		}

		protected override void Start()
		{
		    base.Start();
		    // Turns the scepter into a loose physics object: it gets a new non-kinematic
		    // Rigidbody, an enabled collider, and the map root as parent, so it no longer follows
		    // the dead crab.
		    OnDeath += () =>
		                   {
		                       scepter.gameObject.AddComponent<Rigidbody>();
                               scepter.enabled = true;
                               scepter.transform.parent = transform.parent;
		                       scepter.GetComponent<Rigidbody>().isKinematic = false;
		                       scepter.GetComponent<Collider>().enabled = true;
		                   };
		}

        protected override void EatTarget()
        {
            base.EatTarget();
            if (TargetToEat is Crab)
                HelpFriendsPls(TargetToEat);
        }

        /// <summary>
        /// Makes ActiveThing skip the meat drop for any victim whose last damage came from this
        /// crab.
        /// </summary>
        public override bool IsBoss
        {
            get { return true; }
        }

	    /// <summary>
	    /// Left empty so the permanent leader never steers toward its own group's centre.
	    /// </summary>
	    protected override void StayWithGroup()
	    {
	        
	    }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // Per fixed step there is about a 1 percent chance to call Active.Activate, and only
            // while alive and while the group is missing or has fewer than 20 members.
            if (!Dead&& Random.Range(0f, 100f) > 99f && (Group == null || Group.LivingEntityes.Count < 20))
            {
                Active.Activate(this);
            }
            // Applied even when dead, it turns up to 2 × Speed degrees per step toward Home.
            TargetRotation = Quaternion.RotateTowards(TargetRotation,
                                                      Quaternion.LookRotation((Home - Position), transform.up), Gameplay.Speed * 2);
        }

        /// <summary>
        /// An ungrouped EvilCrab either forms a new group with this crab as permanent leader and
        /// density 0.065, or joins the existing one.
        /// </summary>
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is EvilCrab)
            {
                var crab = other as EvilCrab;
                if (crab.Group == null)
                {
                    if (Group == null)
                    {
                        LivingEntityGroup.CreateGroup(crab, this);
                        Group.PermanentLeader = true;
                        Group.DensityIntensity = 0.065f;
                        Group.Leader = this;
                    }
                    else
                    {
                        Group.AddLivingEntity(crab);
                    }
                }
            }
        }
	}
}
