/*
 * A Predator with its own wandering. Each call may start swimming (sometimes backward while
 * seeking food), drift its target rotation partly toward Home, may stop swimming, and level its
 * pitch to 15 degrees when idle or seeking food. After eating it resets to forward motion, so a
 * backward drift does not outlast the meal.
 */
using Assets.Code.GameLogic.UI.Settings;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Bonrex : Predator
    {
        protected override void RandomMovement(float ACTION = 1)
        {
            // The chance scales with game speed and activity. For example, Speed 1 and Activity 2
            // give a 10% chance.
            if (Random.Range(0f, 100f) < 5 * Gameplay.Speed * Activity)
            {
                IsSwimming = true;

                if (Random.Range(0, 100) > 80 && state == State.SeekingFood)
                    GoVector = Vector3.back;
                else
                    GoVector = Vector3.forward;
            }

            if (Random.Range(0f, 100f) < 40)
            {
                Vector3 euler = TargetRotation.eulerAngles;

                // Adding Vector3.forward keeps LookRotation from getting a zero vector when the
                // fish sits exactly at Home. Quaternion.Lerp clamps its weight, so a RoamStrenght
                // of 0.3 or more gives weight 0 and a purely random turn.
                TargetRotation =
                    Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(euler.x + Random.Range(-2f, 2f), euler.y + Random.Range(-30f, 30f), euler.z), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
            }

            if (IsSwimming && Random.Range(0f, 100f) < 10)
            {
                IsSwimming = false;
            }


            if (Random.Range(0, 100) < 30)
            {
                if (state == State.SeekingFood || state == State.Idle)
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Euler(new Vector3(15, euler.y, 0));
                }
            }
        }

        protected override void EatTarget()
        {
            base.EatTarget();
            GoVector = Vector3.forward;
        }
    }
}
