/*
 * Passive that builds PassiveValue while a Bite action is charging and lets it decay otherwise.
 * DamageStat is scaled by 1 plus the value times MaxBonusDamage, and any hit it deals clears the
 * value.
 */
using Assets.Code.GameLogic.Things.Actions;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Snap : Passive
    {
        public float MaxBonusDamage = 1f;

        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var baseDamage = e.DamageStat;

            e.OnDealDamage += (thing, f) =>
            {
                e.PassiveValue = 0;
            };

            e.OnFixedUpdate += f =>
            {
                var charging = false;
                if (e.Action != null && e.Action is Bite && e.Action.IsCharging())
                {
                    charging = true;
                }

                // While charging, the value eases toward 1 at f/2 times AttackSpeed; otherwise it
                // eases back toward 0 six times faster. With MaxBonusDamage 1, a full charge
                // doubles damage.
                e.PassiveValue = Mathf.Lerp(e.PassiveValue, charging ? 1 : 0, (charging ? f / 2 : f*3) * e.AttackSpeed);
                e.DamageStat = baseDamage + baseDamage*e.PassiveValue*MaxBonusDamage;
            };
        }
    }
}
