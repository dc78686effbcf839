/*
 * Drifting food that counts toward Plancton.Amount from Awake to OnDestroy. Without a Player, each
 * physics step has a 10 * Speed percent chance of a forward push and, separately, the same chance
 * of a random spin.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.Foods
{
	public class GiantPlankton : Food
	{
        protected override void Awake()
        {
            base.Awake();
            Plancton.Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Plancton.Amount--;
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (Player.Exists) return;
                
            if (Random.Range(0, 100) < 10*Gameplay.Speed)
            {
                rigidbody.AddForce(transform.forward*Gameplay.Speed);
            }
            if (Random.Range(0, 100) < 10 * Gameplay.Speed)
            {
                    // Integer Range excludes its top value, so x torque runs from -10 to 4 and y
                    // and z from -5 to 4, which leans the spin toward negative x.
                    rigidbody.AddTorque(Random.Range(-10, 5), Random.Range(-5, 5), Random.Range(-5, 5));
           }  
       }
	}
    
}
