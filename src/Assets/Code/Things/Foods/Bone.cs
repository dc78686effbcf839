/*
 * Food that, without a Player, gets an extra downward acceleration of 1 unit per second squared on
 * every physics step.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.Foods
{
    public class Bone : Food
    {
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!Player.Exists)
            {
                rigidbody.AddForce(Vector3.down, ForceMode.Acceleration);
            }
        }
    }
}
