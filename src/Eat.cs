/*
 * Runs the eating action. On Start it pulls nearby Food toward the mouth. Each physics step it
 * tries to eat every non-null object in the eater trigger except EggSpheres, either directly or
 * through a server packet sent by the local player. The mouth opens on its own, and Continue is
 * called once the animation passes 0.4, so eating finishes without outside input.
 */
using Assets.Code;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Generic;
using Assets.Code.Things;
using System;
using UnityEngine;

public class Eat : ThingAction
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        foreach (ActiveThing thing in Thing.View.thingsIn)
        {
            Food f = thing as Food;
            if (f != null && f.rigidbody != null)
            {
                float dist = Vector3.Distance(f.Position, Thing.Position);

                // Food counts as near within (1 + Scale) × 1.5 units, so a creature of Scale 2
                // pulls food within 4.5.
                if (dist < (1 + Thing.Scale) * 1.5)
                {
                    // The push is (MaxHealth / HealthStat) × 5 divided by the distance clamped to
                    // 1–10. With MaxHealth 100, HealthStat 50 and a distance of 2, that gives 2 ×
                    // 5 / 2 = 5.
                    f.rigidbody.AddForce((Thing._eater.transform.position - f.Position).normalized * (Thing.MaxHealth / Thing.HealthStat) * 5f / Mathf.Clamp(dist, 1, 10), ForceMode.VelocityChange);
                }
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (Thing._eater.thingsIn.Count > 0)
        {
            bool clean = false;

            foreach (var select in Thing._eater.thingsIn)
            {
                if (select == null)
                {
                    clean = true;
                    continue;
                }
                else
                {
                    if (select is EggSphere)
                        continue;

                    // Nothing records what was already tried, so each object is attempted again
                    // every step while it stays inside.
                    if (!Monosingleton<Player>.Exists &&
                        !Thing.IsNetworkPlayer)
                    {
                        Thing.AttepmtToEat(select, Thing.rigidbody.velocity);
                    }
                    else if(Thing.IsMyPlayer)
                    {
                        // Collision is hidden only for targets smaller than Scale × EAT_SCALE ×
                        // EatModifier, but the Eat packet is sent for every target.
                        if (select.Scale < (Thing.Scale * LivingEntity.EAT_SCALE * Thing.EatModifier))
                        {
                            ActionUtils.DisableCollision(select, Thing, 3f);
                        }
                        Monosingleton<Player>.Instance.SendToServer(new ClientEventPacket(ThingAction.Type.Eat, select.ID, Thing.rigidbody.velocity));
                    }
                }
            }

            if (clean)
                Thing._eater.thingsIn.RemoveAll(thing => thing == null);
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (_continue && _lenght > _minimalLenght)
        {
            Thing.OpenMouth = false;
            // After Continue, the clip advances at 1 per second.
            Progress += Time.deltaTime;
        }
        else
        if (Thing != null)
        {
            Thing.OpenMouth = true;
            Progress = Thing.MouthStrenght / 2;

            // Progress is half of MouthStrenght, so passing 0.4 needs a strength above 0.8.
            // Filling at 3 per second from 0, that takes about 0.27 seconds.
            if (Progress > 0.4)
            {
                Continue();
            }
        }

        if (Thing.OpenMouth)
        {
            Thing.MouthStrenght += Time.deltaTime * 3f;
        }
        else
        {
            // Closing drains 1.5 per second, half the opening rate.
            Thing.MouthStrenght -= Time.deltaTime * 1.5f;
        }

        Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
    }
}
