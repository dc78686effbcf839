/*
 * Boss predator with its own wandering, obstacle avoidance and prey choice. None of these call
 * Predator's versions. Each per-call probability is scaled by Gameplay.Speed, and it targets only
 * living things larger than 1.3.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;
using Food = Assets.Code.Things.Food;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Shark : Predator
    {
        public override bool IsBoss
        {
            get { return true; }
        }

        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            // With probability 70%*Speed, it casts a randomly jittered forward ray of length
            // 2.5*Scale + 1 + Magnitude, for example 7 units at Scale 2 and Magnitude 1. On a hit
            // it turns up to 10*Speed degrees toward the surface normal, once with each of two up
            // vectors.
            if (Random.Range(0f, 100f) < 70f * Gameplay.Speed && Physics.Raycast(new Ray(Position, Forward + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))), out hit, 2.5f*Scale + 1f + Magnitude, 256))
            {
                Vector3 normal = hit.normal;
                
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 10f * Gameplay.Speed);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10f * Gameplay.Speed);
            }
        }
        
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Random.Range(0f, 100f) < 10 * Gameplay.Speed)
                IsSwimming = true;
            if (Random.Range(0f, 100f) < 10 * Gameplay.Speed)
            {
                var euler = TargetRotation.eulerAngles;
                // Makes a random heading change of up to 15 degrees, blended toward Home with
                // weight 0.1 minus RoamStrenght.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(euler.x + Random.Range(-15f, 15f), euler.y + Random.Range(-15f, 15f), euler.z)), Quaternion.LookRotation(Home - Position), 0.1f - RoamStrenght), 0.5f);
            }
            
            if (IsSwimming)
                if (Random.Range(0f, 100f) < 5 * Gameplay.Speed)
                    IsSwimming = false;
        }

        protected override void FindTargetToEat()
        {
            if (View != null)
            {
                for (var i = 0; i < View.thingsIn.Count; i++)
                {
                    var thing = View.thingsIn[i];
                    if (thing.Scale > 1.3f && thing is LivingEntity)
                        TargetToEat = thing;
                }
            }
        }
    }
}
