/*
 * A Fish that hunts by dive and charge. EatTarget switches between two phases. In Positioning it
 * swims away from and below the target until it drops under y -10. In Cathing it charges at a
 * point two units above the target while below y 10, and goes back to Positioning at 10 or higher.
 * Without a target it closes its mouth, stops sprinting and wanders using its own RandomMovement.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.SpecialFishes
{
    public class Flyfish : Fish
    {
        public enum eatState
        {
            Positioning,
            Cathing
        }
        /// <summary>
        /// Never reset when the target is dropped, so a new hunt starts in whichever phase the last
        /// one ended.
        /// </summary>
        private eatState EatState;

        protected override void EatTarget()
        {
            if (TargetToEat != null)
            {
                // The aim point sits two units above the target.
                Vector3 d = TargetToEat.Position + Vector3.up * 2f - this.Position;

                float dist = d.magnitude;

                switch (EatState)
                {
                    case eatState.Positioning:
                       
                        IsSwimming = true;

                        if (Position.y > 20)
                        { 
                            // Above y 20, velocity is damped by 2% per call to limit overshoot.
                            rigidbody.velocity *= 0.98f;
                        }

                        if (Position.y < 10)
                        {
                            // Points away from the aim point and downward, building distance and
                            // depth before the charge.
                            TargetRotation = Quaternion.LookRotation(-d + Vector3.down, Vector3.up);
                        }


                        if (Position.y < -10)
                        {
                            EatState = eatState.Cathing;
                        }


                        break;
                    case eatState.Cathing:
                        RaycastHit hit;
                        // About 10% of calls check line of sight on layer 8. If something blocks
                        // it, the target is dropped.
                        if (Random.Range(0, 100) > 90 && Physics.Raycast(new Ray(this.Position, d.normalized), out hit, dist, 1 << 8))
                        {
                            TargetToEat = null;
                            return;
                        }

                        IsSwimming = true;
                        if (Position.y < 10)
                        {
                            TargetRotation = Quaternion.LookRotation(d, Vector3.up);
                            IsSprinting = true;
                        }
                        else
                        {
                            EatState = eatState.Positioning;
                        }

                        // A 0.5% chance per call to give up the hunt, so a chase cannot last
                        // forever.
                        if (Random.Range(0f, 100f) > 99.5f)
                        {                 
                            IsSprinting = false;
                            TargetToEat = null;
                        }

                        break;
                }
            }
            else
            {
                OpenMouth = false;
                IsSprinting = false;

                RandomMovement();
            }

        }

        /// <summary>
        /// Each of three 10% rolls runs per call: start swimming, turn halfway toward a pitch and
        /// yaw change of up to ±30 degrees, and stop swimming if currently swimming.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Random.Range(0f, 100f) > 90)
            {
                IsSwimming = true;
            }



            if (Random.Range(0f, 100f) > 90)
            {
                Vector3 Angle3 = TargetRotation.eulerAngles;

                TargetRotation =
                    Quaternion.Lerp(TargetRotation, Quaternion.Euler(Angle3.x + Random.Range(-30f, 30f), Angle3.y + Random.Range(-30f, 30f), Angle3.z), 0.5f);
            }

            if (IsSwimming && Random.Range(0f, 100f) > 90)
            {
                IsSwimming = false;
            }
        }
    }
}
