/*
 * Runs a crab's claw attack, which uses the crab's Damager trigger instead of its eater. Once the
 * action has run long enough, every object in the trigger is hit in that step, with no side or
 * network checks, and then Damaged locks the action. While charging, the mouth opens and the crab
 * is pushed forward each frame; after Continue, the clip plays out until the base class destroys
 * the action.
 */
using System;
using UnityEngine;
using Assets.Code.GameLogic.Things.Crabs;

namespace Assets.Code.GameLogic.Things.Actions
{
    public class Claw : ThingAction
    {
        private Crab crab;

        private bool Damaged;

    	protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // Unlike Bite, this threshold ignores AttackSpeed: with the default 0.75 it is 0.375
            // seconds.
            if (_continue && !Damaged && _lenght >= _minimalLenght / 2)
            {
                if (crab.Damager.thingsIn.Count > 0)
                {
                    bool clean = false;

                    foreach (var select in crab.Damager.thingsIn)
                    {
                        if (select == null)
                        {
                            clean = true;
                            continue;
                        }
                        else
                        {
                            // There is no record of targets already hit and no team filter. Every
                            // non-null object in the trigger during this step is attacked.
                            Thing.AttemptToBite(select, Thing.rigidbody.velocity);

                            Damaged = true;
                        }
                    }

                    if (clean)
                        crab.Damager.thingsIn.RemoveAll(thing => thing == null);
                }

                if (Damaged)
                {
                    Thing.OpenMouth = false;
                    _lenght = _minimalLenght / 2;
                    Thing.MouthStrenght = 0f;
                }
            }
    	}

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (_continue && _lenght > _minimalLenght)
            {
                Thing.OpenMouth = false;
                Progress += Time.deltaTime * 6f;

            }
            else if (Damaged)
            {
                // Once a hit lands, the animation is held at exactly 0.7 every frame.
                Progress = 0.7f;
            }
            else
            {
                Thing.OpenMouth = true;
                Progress = Thing.MouthStrenght / 2;

                // While charging, the crab is accelerated by half its Forward vector every frame.
                Thing.rigidbody.AddForce(Thing.Forward / 2f, ForceMode.Acceleration);
            }

            if (Thing.OpenMouth && !Damaged)
            {
                Thing.MouthStrenght += Time.deltaTime * 2f;
            }
            else
            {
                // The mouth fills at 2 per second and drains at 5 per second, both clamped to 0–1
                // below.
                Thing.MouthStrenght -= Time.deltaTime * 5f;
            }

            Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
        }

        /// <summary>
        /// This replaces the base setup entirely, so the action is parented to the Damager and the
        /// eater is not enabled here. Thing must be a Crab; otherwise crab is null and the next
        /// line throws.
        /// </summary>
        protected override void Setup()
        {
            crab = Thing as Crab;

            transform.parent = crab.Damager.transform;
        }
    }
}
