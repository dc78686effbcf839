/*
 * Base food type. Each instance joins the static AllFood set and raises OnFoodAppeared in Start,
 * and leaves the set in OnDestroy. Once dead, unless it can be sucked in, it releases its
 * SplitsInto parts next to itself and removes itself; its experience value is BonusValue.
 */
using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

namespace Assets.Code.Things
{
	public class Food : ActiveThing
	{
	    public static HashSet<Food> AllFood = new HashSet<Food>();
	    public bool CanBeSuckedIn = false;
		[Range(0.1f, 30)]public float BonusValue = 1;
		public List<Food> SplitsInto;

	    public static event System.Action<Food> OnFoodAppeared;

        public float Magnitude { get; set; }

	    protected override void Start()
	    {
	        base.Start();
	        AllFood.Add(this);
            rigidbody = GetComponent<Rigidbody>();
	        if (OnFoodAppeared != null) OnFoodAppeared(this);
	    }
        
		protected override void FixedUpdate()
		{
            base.FixedUpdate();
			if (Dead && !CanBeSuckedIn) {
				if (SplitsInto.Count > 0) {
					// Copies spawn along the food's forward axis at offsets of -0.5, -0.3, -0.1
					// and so on, times Scale, so at Scale 2 the first two sit 1.0 and 0.6 units
					// behind; parts that are already children are only activated and take no
					// offset.
					float Spawns = -0.5f;
					foreach (Food e in SplitsInto) {
						Food ne = e;
						if (ne.transform.parent == transform)
							ne.gameObject.SetActive(true);
						else {
                            ne = ((GameObject)Instantiate(e.gameObject, transform.position + transform.forward * Scale * Spawns, transform.rotation)).GetComponent<Food>();
							Spawns += 0.2f;
						}
						// Moving every part under this food's parent keeps it in the scene after
						// Remove.
						ne.gameObject.transform.parent = transform.parent;
					}
				}
				Remove();
			}
		}

		private void OnValidate()
		{
			// In the editor, a food with parts takes as its BonusValue the sum of the parts'
			// absolute values.
			if (SplitsInto.Count > 0)
			{
				BonusValue = 0;
				foreach (Food e in SplitsInto)
				{
					if (e.transform.parent == transform)
					{
						BonusValue += Mathf.Abs(e.BonusValue);
					}
					else
					{
						BonusValue += Mathf.Abs(e.BonusValue);
					}
				}
			}
		}

		public override float GetExpValue()
		{
			return BonusValue;
		}
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AllFood.Remove(this);
        }
	}
}
