/*
 * Gives this predator a resting spot it keeps returning to. While idle or seeking food it wanders
 * until raycasts find rock close around it, then stores that place as Home with a fixed resting
 * rotation. Later it swims back to Home and settles there, and now and then it forgets the spot.
 * When scared or in any other state it uses Predator's movement.
 */
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class MorayEel : Predator
    {
        /// <summary>
        /// Set once a resting spot is chosen. Cleared when scared, or by the small random chance
        /// while returning.
        /// </summary>
        private bool FoundFavorite;
        private Quaternion FavoriteRotation;
        

        protected override void RandomMovement(float ACTION = 1)
        {
            if(state == State.Scared)
                FoundFavorite = false;

            if(state == State.SeekingFood || state == State.Idle)
            {
                if(!FoundFavorite)
                {
                    // A spot qualifies when layer-256 geometry lies within 0.75 above or below it,
                    // and also within 0.75 on both its left and its right.
                    bool up = Physics.Raycast(Position, transform.up, 0.75f, 256) || Physics.Raycast(Position, -transform.up, 0.75f, 256);
                    bool right = Physics.Raycast(Position, transform.right, 0.75f, 256) && Physics.Raycast(Position, -transform.right, 0.75f, 256);
                    if(up && right)
                    {
                        FoundFavorite = true;
                        Home = transform.position;
                        var euler = transform.rotation.eulerAngles;
                        euler.x += 180;
                        euler.z = 180;
                        FavoriteRotation = Quaternion.Euler(euler);
                    }
                    Vector3 euler_ = TargetRotation.eulerAngles;

                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler_.x + Random.Range(-5f, 10f), euler_.y + Random.Range(-30f, 30f), euler_.z)), 0.5f);

                    IsSwimming = !FoundFavorite;
                }
                else
                {
                    var distance = Vector3.Distance(Position, Home);
                    if (distance > 0.5f)
                    {
                        IsSwimming = true;
                        IsSprinting = false;
                        TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Home - Position), 0.5f);
                        // Range(0,100) < 0.5 gives about a 0.5% chance per call to drop Home and
                        // start wandering again.
                        if (Random.Range(0f, 100f) < 0.5f)
                            FoundFavorite = false;
                    }
                    else
                    {
                        IsSwimming = false;
                        TargetRotation = Quaternion.Lerp(TargetRotation, FavoriteRotation, 0.5f);
                    }
                }
            }
            else
                base.RandomMovement(ACTION);
        }
    }
}
