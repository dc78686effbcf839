/*
 * Runs the biting attack for a LivingEntity. Each physics step it tints the teeth orange while
 * anything is inside the eater trigger. Once the action has run long enough, it skips targets on
 * the same side and bites each remaining one at most once. A bite happens either directly, when
 * there is no Player singleton, or as a packet sent to the server by the local player. After any
 * bite, Damaged locks the action: the mouth shuts, the teeth turn red, and LateUpdate eases the
 * animation toward 0.7. Otherwise, LateUpdate fills or drains MouthStrenght, which drives the
 * animation while charging. Once Continue is called, the clip plays out until the base class
 * destroys the action.
 */
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using System.Collections.Generic;
using System;
using UnityEngine;
using Assets.Code.GameLogic.Things.Crabs;

namespace Assets.Code.GameLogic.Things.Actions
{
    public class Bite : ThingAction
    {
        public tk2dSprite TopTeeth;
        public tk2dSprite BottomTeeth;
        /// <summary>
        /// Damaged is set after the first bite. It blocks further bites and keeps the red tint from
        /// being overwritten.
        /// </summary>
        private bool Damaged;

        /// <summary>
        /// Targets already hit by this action instance; each target is bitten at most once.
        /// </summary>
        List<ActiveThing> damagedThings = new List<ActiveThing>();

        private bool _somethingIn;

        /// <summary>
        /// The setter acts only when the value changes. It leaves the colour alone once Damaged, so
        /// the red tint stays.
        /// </summary>
        private bool SomethingIn
        {
            get
            {
                return _somethingIn;
            }
            set
            {
                if (_somethingIn != value)
                {
                    _somethingIn = value;

                    if (!Damaged)
                    {
                        Color c = value ? new Color(1f, 0.4f, 0f) : Color.white;
                        c.a = 0.4f;
                        TopTeeth.color = c;
                        BottomTeeth.color = c;
                    }
                }
            }
        }
        
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // The code below runs when no Player singleton exists, or when this is the local
            // player's own creature; remote copies on a client stop here.
            if (!Thing.IsMyPlayer && Monosingleton<Player>.Exists)
                return;

            List<ActiveThing> thingsIn = Thing._eater.thingsIn;
            SomethingIn = thingsIn.Count > 0;

            // Bites are allowed once _lenght reaches half the minimal length divided by
            // AttackSpeed. With the default 0.75 and an AttackSpeed of 1.5, that is 0.375 / 1.5 =
            // 0.25 seconds.
            if (_continue && !Damaged && _lenght >= _minimalLenght/2 / Thing.AttackSpeed)
            {
                if (thingsIn.Count > 0)
                {
                    bool clean = false;

                    foreach (var select in thingsIn)
                    {
                        if (select == null)
                        {
                            clean = true;
                            continue;
                        }
                        else
                        {
                            // On a server, same-type targets are spared only when FriendlyFire is
                            // off. Otherwise the crab colours, EggSpheres and anything of the
                            // biter's exact type are always spared.
                            if (Server.Active)
                            {
                                if (!JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.B.FriendlyFire] && select.GetType() == Thing.GetType())
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (Thing is RedCrab && select is RedCrab)
                                    continue;
                                if (Thing is GreenCrab && select is GreenCrab)
                                    continue;
                                if (Thing is EvilCrab && select is EvilCrab)
                                    continue;
                                if (select is EggSphere)
                                    continue;
                                if (select.GetType() == Thing.GetType())
                                    continue;
                            }

                            if (damagedThings.Contains(select))
                                continue;

                            try
                            {
                                // With no Player singleton and a non-network creature, the bite is
                                // applied here. The local player instead sends a Bite packet and
                                // hides collision for 3 seconds. Any other case applies nothing,
                                // but the target is still marked as bitten below.
                                if (!Monosingleton<Player>.Exists &&
                                    !Thing.IsNetworkPlayer)
                                {
                                    Thing.AttemptToBite(select, Thing.rigidbody.velocity);

                                    if (select is LivingEntity)
                                    {
                                        LivingEntity entity = select as LivingEntity;
                                        entity.Slow = 0.3f;
                                    }
                                }
                                else
                                if (Thing.IsMyPlayer)
                                {
                                    Monosingleton<Player>.Instance.SendToServer(new ClientEventPacket(ThingAction.Type.Bite, select.ID, Thing.rigidbody.velocity));

                                    ActionUtils.DisableCollision(select, Thing, 3f);

                                    if (select is LivingEntity)
                                    {
                                        LivingEntity entity = select as LivingEntity;
                                        entity.Slow = 0.3f;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception is only logged, and the target is still recorded as
                                // damaged, so it is not retried.
                                Debug.LogException(e);
                            }

                            Damaged = true;
                            damagedThings.Add(select);
                        }
                    }

                    // Destroyed entries are removed after the loop because the list cannot be
                    // changed while foreach runs over it.
                    if (clean)
                        Thing._eater.thingsIn.RemoveAll(thing => thing == null);
                }

                if (Damaged)
                {
                    Thing.OpenMouth = false;
                    // _lenght is put back to the unscaled bite threshold, and MouthStrenght is
                    // zeroed so the mouth starts over from closed.
                    _lenght = _minimalLenght/2;
                    Thing.MouthStrenght = 0f;
                    Color c = new Color(1f, 0.1f, 0f);
                    c.a = 0.5f;
                    TopTeeth.color = c;
                    BottomTeeth.color = c;
                }
            }
    	}

        /// <summary>
        /// After the base setup parents the action to the eater, every LivingEntity in the biter's
        /// view is told to confront it.
        /// </summary>
        protected override void Setup()
        {
            base.Setup();

            foreach (ActiveThing thing in Thing.View.thingsIn)
            {
                LivingEntity entity = thing as LivingEntity;

                if (entity != null)
                    entity.Confront(Thing);   
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // After Continue, once _lenght passes the minimal length, the clip advances at 2 ×
            // AttackSpeed per second. The base Progress setter destroys the action when it passes
            // the clip's end.
            if (_continue && _lenght > _minimalLenght)
            {
                Thing.OpenMouth = false;
                Progress += Time.deltaTime * 2f * Thing.AttackSpeed;

            }
            else if (Damaged)
            {
                Progress = Mathf.Lerp(Progress, 0.7f, Time.deltaTime * 8f * Thing.AttackSpeed);
            }
            else
            {
                Thing.OpenMouth = true;
                // While charging, the animation shows half the mouth strength, so a full strength
                // of 1 samples time 0.5.
                Progress = Thing.MouthStrenght / 2;
            }
            

            if (Thing.OpenMouth && !Damaged)
            {
                Thing.MouthStrenght += Time.deltaTime * 2f * Thing.AttackSpeed;
                // Anger gains 0.5 every frame the mouth is open, so it reaches the clamp of 1
                // within two frames; Focus drains 10 per second.
                Thing.Anger = Mathf.Clamp01(Thing.Anger + 0.5f);
                Thing.Focus -= Time.deltaTime * 10f;
            }
            else
            {
                // The mouth closes at 7 × AttackSpeed per second, compared with the 2 ×
                // AttackSpeed rate at which it fills.
                Thing.MouthStrenght -= Time.deltaTime * 7f * Thing.AttackSpeed;
            }

            Thing.MouthStrenght = Mathf.Clamp01(Thing.MouthStrenght);
        }		
    }
}
