/*
 * Turns keyboard and mouse input into control of the LivingEntity on the same object, and moves
 * the main camera around it. Awake publishes the static Instance and shows HUD slots for the
 * entity's passive and active. Start hooks entity events to on-screen popups and, when a networked
 * Player exists, forwards casts and state to the server. Update handles the camera, looking and
 * sprint. FixedUpdate handles actions, movement, network state and, offline, provoking nearby
 * fish. Both run only while PlaytimeMenu.STATE is true.
 */
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.Libaries;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.UI;
using Assets.Code.UI.Settings;
using System;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Assets.Code
{
    public class PlayerController : MonoBehaviour
    {
        private Vector3 targetRot = Vector3.zero;

        private Camera Camera;
        /// <summary>
        /// Smoothed point about one unit ahead of the player, which the camera looks at in the
        /// normal view.
        /// </summary>
        private Vector3 CameraLookAtPoint;
        /// <summary>
        /// Camera distance multiplier. Update clamps it to the range from the entity's Scale to 10
        /// before using it.
        /// </summary>
        private float _scroll = 1;
        private float Scroll
        {
            get
            {
                return _scroll;
            }
            set
            {
                _scroll = value;
            }
        }
        public LivingEntity CurrentLivingEntity;
        /// <summary>
        /// Local-space camera offsets, rotated by the player's rotation and scaled by Scroll. Start
        /// sets them to (0,1,-1) behind and (0,0,3) in front.
        /// </summary>
        private Vector3 defaultBackCamera;
        private Vector3 defaultFrontCamera;
        /// <summary>
        /// Holds whichever controller ran Awake last.
        /// </summary>
        public static PlayerController Instance { get; set; }

        /// <summary>
        /// Camera up vector. Each frame it eases toward the entity's up, so rolls reach the view
        /// gradually.
        /// </summary>
        private Vector3 upVector = Vector3.up;
        void Awake()
        {
            Instance = this;

            // Every later member dereferences this without a check, so a LivingEntity must sit on
            // the same GameObject.
            CurrentLivingEntity = gameObject.GetComponent<LivingEntity>();

            // When a networked Player is present, the entity is named after the local Steam
            // persona.
            if (Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Exists)
            {
                CurrentLivingEntity.name = Steamworks.SteamFriends.GetPersonaName();
            }

            MyPassive.Instance.gameObject.SetActive(CurrentLivingEntity.Passive != null);

            MyActive.Instance.gameObject.SetActive(CurrentLivingEntity.Active != null);
        }

        private float timeLastPressedSprint = 0f;

        protected void Start()
        {
            if (CurrentLivingEntity.Passive != null)
                MyPassive.Instance._label.text = CurrentLivingEntity.Passive.name;

            Camera = Camera.main;


            defaultBackCamera = Vector3.back + Vector3.up;

            defaultFrontCamera = Vector3.forward * 3f;


            SpectateButton.IsSpectating = false;
            PlaytimeMenu.Instance.Turn(true);


            if (Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Exists)
            {
                // Online, the rigidbody runs locally and the interpolator is off, so local physics
                // moves the player and FixedUpdate reports the result to the server.
                CurrentLivingEntity.rigidbody.isKinematic = false;
                CurrentLivingEntity.Interpolator.enabled = false;

                CurrentLivingEntity.OnCast += new Action<ThingAction.Type, bool>((type, b) =>
                {
                    Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Instance.SendToServer(new CastPacket(type, b));
                });
            }

            CurrentLivingEntity.OnDeath += new Action(() =>
            {
                // Delegate removal matches on target and method, so this new delegate still
                // removes the TakeDamage handler added below.
                CurrentLivingEntity.OnTakeDamage -= new Action<float, ActiveThing>(TakeDamage);

                // Offline, and only with health below zero, this component is destroyed, which
                // runs OnDestroy and sets the respawn timer. In every case the view switches to
                // spectating.
                if (!Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Exists && CurrentLivingEntity.Health < 0)
                {
                    GameObject.Destroy(this);
                }

                SpectateButton.IsSpectating = true;
                PlaytimeMenu.Instance.Turn(true);

            });

            CurrentLivingEntity.OnGrow += new Action<float>(Grow);
            CurrentLivingEntity.OnDealDamage += new Action<ActiveThing, float>(DealDamage);
            CurrentLivingEntity.OnTakeDamage += new Action<float, ActiveThing>(TakeDamage);
            CurrentLivingEntity.OnExperience += new Action<float>(Experience);
            CurrentLivingEntity.OnLevel += new Action<int>(LevelUp);

            CurrentLivingEntity.OnStun += new Action<float>(Stun);

            // Marks the entity as player-driven. Bibos, for one, skips such fish when it recruits
            // group members.
            CurrentLivingEntity.IsContolledExternaly = true;
            CurrentLivingEntity.IsMyPlayer = true;

            CurrentLivingEntity.Position = transform.position;

            CurrentLivingEntity.MaxSwimVolume = 0.3f;

            // Seeds the look point one unit ahead, so the first frames do not ease in from the
            // world origin.
            CameraLookAtPoint = transform.position + transform.forward;

            Camera.GetComponent<DepthOfField>().focalTransform = transform;

            MyLevel.Instance.TextMesh.text = CurrentLivingEntity.Level + string.Empty;

            MyExperience.Instance.gameObject.SetActive(true);

            global::Assets.Code.Maps.Map.Instance.GetComponentInChildren<MapQuadTree>().ForceRefresh();
        }

        protected void Update()
        {
            if (!PlaytimeMenu.STATE)
                return;


            // The clamp runs before use, so scroll input added at the end of a frame is limited on
            // the next frame.
            Scroll = Mathf.Clamp(Scroll, CurrentLivingEntity.Scale, 10f);

            Vector3 cameraPos = Vector3.zero;

            CameraLookAtPoint = Vector3.Lerp(CameraLookAtPoint, transform.position + (transform.localRotation * Vector3.forward), Time.deltaTime * 5f);

            if (Input.GetMouseButton(2))
            {
                // Holding the middle button puts the camera ahead of the player, looking back. For
                // example, Scroll 2 gives 6 units ahead. Below 0.3, which is possible only for
                // entities smaller than 0.3, the factor becomes -0.1, so the back offset turns
                // into (0,-0.1,0.1): a near first-person spot at the head.
                cameraPos = transform.position + (transform.localRotation * defaultFrontCamera) * (Scroll < 0.3f ? -0.1f : Scroll);
            }
            else
            {
                cameraPos = transform.position + (transform.localRotation * defaultBackCamera) * (Scroll < 0.3f ? -0.1f : Scroll);
            }


            // Keeps the camera at least 0.2 units away from the water surface on the player's
            // side, so it never straddles the surface.
            if (transform.position.y > ActiveThing.WaterLevel && cameraPos.y < ActiveThing.WaterLevel + 0.2f)
                cameraPos.y = ActiveThing.WaterLevel + 0.2f;


            if (transform.position.y < ActiveThing.WaterLevel && cameraPos.y > ActiveThing.WaterLevel - 0.2f)
                cameraPos.y = ActiveThing.WaterLevel - 0.2f;


            RaycastHit hit;
            // The ray hits layer 8 only. If something on that layer lies between the player and
            // the camera, the camera is pulled to 0.3 units in front of the hit point, toward the
            // player.
            if (Physics.Raycast(transform.position, cameraPos - transform.position,
                    out hit, Vector3.Distance(cameraPos, transform.position), 1 << 8))
            {
                cameraPos = hit.point + (transform.position - hit.point).normalized * 0.3f;
            }


            Camera.transform.position = Vector3.Lerp(Camera.transform.position, cameraPos, Time.deltaTime * 5f);

            if (Input.GetMouseButton(2))
                Camera.transform.LookAt(transform.position, transform.up);
            else
                Camera.transform.LookAt(CameraLookAtPoint, upVector);

            // The wheel adds a tenth of its delta, and each keypad plus or minus press adds or
            // removes 0.5.
            Scroll += Input.mouseScrollDelta.y / 10f;
            Scroll += Input.GetKeyDown(KeyCode.KeypadPlus) ? 0.5f : 0;
            Scroll += Input.GetKeyDown(KeyCode.KeypadMinus) ? -0.5f : 0;

            // Mouse movement becomes a small euler rotation. Pitch follows the raw Y axis when
            // INVERT_Y is above 0.5 and is negated otherwise.
            Quaternion newP = Quaternion.Euler(new Vector3((global::Assets.Code.GameLogic.UI.Settings.Graphics.Get(global::Assets.Code.GameLogic.UI.Settings.Graphics.Setting.INVERT_Y) > 0.5 ? 1 : -1) * Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0));

            // The turn per frame is capped in degrees. For example, at 60 fps with MouseIntensity
            // 0.5, the cap is (1/60)*1.0*1000, about 16.7 degrees.
            CurrentLivingEntity.TargetRotation =
                 Quaternion.RotateTowards(CurrentLivingEntity.TargetRotation, CurrentLivingEntity.TargetRotation * newP, Time.deltaTime * (0.5f + Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.MouseIntensity) * 1000);

            // The target field of view is 60 plus three times Magnitude, limited to 60 through 80.
            // Magnitude 5 gives 75, eased in at a rate of deltaTime.
            Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, Mathf.Clamp(60f + CurrentLivingEntity.Magnitude * 3f, 60f, 80f), Time.deltaTime);

            upVector = Vector3.Lerp(upVector, CurrentLivingEntity.transform.up, Time.deltaTime);

            // Sprint is latched on key-down and cleared on key-up, so it lasts while the key is
            // held.
            if (Input.GetKeyDown((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Sprint)))
            {
                CurrentLivingEntity.IsSprinting = true;
            }

            if (Input.GetKeyUp((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Sprint)))
            {
                CurrentLivingEntity.IsSprinting = false;
            }


            // Blur eases toward Magnitude/10 while sprinting and swimming, and toward 0 otherwise,
            // at 5 units per second.
            Camera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>().blurAmount = Mathf.MoveTowards(Camera.GetComponent<MotionBlur>().blurAmount, (CurrentLivingEntity.IsSprinting && CurrentLivingEntity.IsSwimming) ? CurrentLivingEntity.Magnitude / 10f : 0f, Time.deltaTime * 5);
        }

        protected void FixedUpdate()
        {
            if (!PlaytimeMenu.STATE)
                return;

            // Cast receives the held state on every fixed step, so it sees releases as well as
            // presses.
            CurrentLivingEntity.Cast(CurrentLivingEntity.ConsumeAction, Input.GetKey((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Action0)));
            CurrentLivingEntity.Cast(CurrentLivingEntity.DamageAction, Input.GetKey((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Action1)));

            // The active ability fires on any step where its key is held and the cooldown is at or
            // below 0.1.
            if (CurrentLivingEntity.Active != null && CurrentLivingEntity.ActiveCooldown <= 0.1f && Input.GetKey((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Action2)))
            {
                CurrentLivingEntity.Active.Activate(CurrentLivingEntity);
            }

            // Above height 10 the player cannot swim. This step also skips input, the network
            // update and fish provocation.
            if (transform.position.y > 10)
            {
                CurrentLivingEntity.IsSwimming = false;
                return;
            }

            if (Input.GetKey((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Forward)))
            {
                CurrentLivingEntity.IsSwimming = true;
                CurrentLivingEntity.GoVector = Vector3.forward;

            }
            else
            {
                CurrentLivingEntity.IsSwimming = false;
            }

            // Backward is checked after Forward, so holding both keys gives backward motion.
            if (Input.GetKey((KeyCode)Monosingleton<global::Assets.Code.UI.Settings.Controls>.Instance.Get(Controls.Setting.Backward)))
            {
                CurrentLivingEntity.IsSwimming = true;
                CurrentLivingEntity.GoVector = Vector3.back;
            }

            if (Gameplay.Instance.GameMode == Gameplay.Mode.Crab_madness)
            {
                if (Input.GetKey(KeyCode.A))
                {
                    CurrentLivingEntity.IsSwimming = true;
                    // The strafe key is added to the current GoVector and normalized. With Forward
                    // held, GoVector is reset each step, so A gives the diagonal (-0.707,0,0.707).
                    // Without Forward, the vector keeps turning toward pure left over successive
                    // steps.
                    CurrentLivingEntity.GoVector = (CurrentLivingEntity.GoVector + Vector3.left).normalized;
                }

                if (Input.GetKey(KeyCode.D))
                {
                    CurrentLivingEntity.IsSwimming = true;
                    CurrentLivingEntity.GoVector = (CurrentLivingEntity.GoVector + Vector3.right).normalized;
                }
            }

            if (Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Exists)
            {
                var ToSend = new ClientPlayStateUDP
                {
                    Rigid = CurrentLivingEntity.RigidControll,
                    IsSwimming = CurrentLivingEntity.IsSwimming,
                    IsSprinting = CurrentLivingEntity.IsSprinting,
                    Rotation = CurrentLivingEntity.TargetRotation.eulerAngles,
                    Position = CurrentLivingEntity.transform.position + CurrentLivingEntity.rigidbody.velocity * 0.03f
                };

                Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Instance.SendToServer(ToSend);
            }
            // Runs only in local play, with no networked Player and no active Server.
            if (!Monosingleton<global::Assets.Code.GameLogic.Net.Player>.Exists && !Assets.Code.GameLogic.Net.Server.Active)
            {
                // On Normal, 7.5% of steps run a pass, and in that pass each visible non-boss
                // Predator of a type other than the player's turns on the player with a 2.5%
                // chance.
                if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Normal && UnityEngine.Random.Range(0f, 100f) > 92.5f && CurrentLivingEntity != null && CurrentLivingEntity.Branch != null)
                {
                    for (int i = 0; i < CurrentLivingEntity.Branch.ObjectsVisible.Count; i++)
                        if (UnityEngine.Random.Range(0f, 100f) > 97.5f)
                        {
                            Assets.Code.GameLogic.Things.SpecialFishes.Predator fish = CurrentLivingEntity.Branch.ObjectsVisible[i] as Assets.Code.GameLogic.Things.SpecialFishes.Predator;
                            if (fish != null && !fish.IsBoss && fish.GetType() != this.CurrentLivingEntity.GetType())
                            {
                                fish.TargetToEat = this.CurrentLivingEntity;
                                fish.state = LivingEntity.State.Killing;
                            }
                        }
                }
                // On Hard, a pass runs on 20% of steps, with the same 2.5% chance per fish. This
                // check is independent of the Normal check and of the game-mode check below.
                if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard && UnityEngine.Random.Range(0f, 100f) > 80f && CurrentLivingEntity != null && CurrentLivingEntity.Branch != null)
                {
                    for (int i = 0; i < CurrentLivingEntity.Branch.ObjectsVisible.Count; i++)
                        if (UnityEngine.Random.Range(0f, 100f) > 97.5f)
                        {
                            Assets.Code.GameLogic.Things.SpecialFishes.Predator fish = CurrentLivingEntity.Branch.ObjectsVisible[i] as Assets.Code.GameLogic.Things.SpecialFishes.Predator;
                            if (fish != null && !fish.IsBoss && fish.GetType() != this.CurrentLivingEntity.GetType())
                            {
                                fish.TargetToEat = this.CurrentLivingEntity;
                                fish.state = LivingEntity.State.Killing;
                            }
                        }
                }
                // In Golden_rush, 10% of steps run a pass. There, any visible non-boss
                // LivingEntity of another type, not only a Predator, attacks with a 20% chance.
                if (Gameplay.Instance.GameMode == Gameplay.Mode.Golden_rush && UnityEngine.Random.Range(0f, 100f) > 90f && CurrentLivingEntity != null && CurrentLivingEntity.Branch != null)
                {
                    for (int i = 0; i < CurrentLivingEntity.Branch.ObjectsVisible.Count; i++)
                        if (UnityEngine.Random.Range(0f, 100f) > 80f)
                        {
                            LivingEntity fish = CurrentLivingEntity.Branch.ObjectsVisible[i] as LivingEntity;
                            if (fish != null && !fish.IsBoss && fish.GetType() != this.CurrentLivingEntity.GetType())
                            {
                                fish.TargetToEat = this.CurrentLivingEntity;
                                fish.state = LivingEntity.State.Killing;
                            }
                        }
                }
            }
        }

        public void Grow(float amount)
        {
            // Shows the amount times 100, truncated to one decimal. For example, 0.0123 becomes 12
            // tenths, shown as "+1.2".
            BonusROOT.Instance.Show(Color.green, "+" + ((int)(amount * 1000)) / 10f);
        }

        public void DealDamage(ActiveThing thing, float damage)
        {
            // Whatever the player hits becomes the HUD target, even when no number follows.
            if (Target.Instance != null)
                Target.Instance.Thing = thing;

            // Food that can be sucked in shows only a grey "-" and no damage figure.
            if (thing is Food && (thing as Food).CanBeSuckedIn)
            {
                BonusROOT.Instance.Show((Color.gray / 2), "-", thing, true);
                return;
            }

            // Damage is shown times 100. Below 0.04 it keeps one decimal (0.025 gives "2.5");
            // otherwise it is truncated (0.157 gives "15").
            if (damage < 0.04)
            {
                BonusROOT.Instance.Show((Color.red + Color.yellow) / 2, (damage * 100).ToString("F1"), thing, true);
            }
            else BonusROOT.Instance.Show((Color.red + Color.yellow) / 2, string.Empty + (int)(damage * 100), thing, true);
        }

        public void TakeDamage(float damage, ActiveThing attacker)
        {
            BonusROOT.Instance.ShowBlood();

            // Same scaling as dealt damage, with a lower 0.02 threshold. For example, 0.015 gives
            // "-1.5" and 0.3 gives "-30".
            if (damage < 0.02)
            {
                BonusROOT.Instance.Show(Color.red, "-" + (damage * 100).ToString("F1"), attacker, false);
            }
            else BonusROOT.Instance.Show(Color.red, "-" + ((int)(damage * 100)), attacker, false);
        }

        public void Stun(float t)
        {
            // Seconds are truncated, so 2.9 shows "stunned: 2s".
            BonusROOT.Instance.Show(Color.yellow, "stunned: " + (int)t + "s");
        }

        public void Experience(float val)
        {
            // Scales by 2000 and truncates. For example, 0.0123 gives 24, shown as "+24 xp.".
            // Negative values keep their own minus, and zero shows "0 xp.". The integer Range
            // offsets the popup by -4 to 3 units sideways.
            val = ((int)(val * 2000));

            BonusROOT.Instance.Show(Color.white, (val > 0 ? "+" : string.Empty) + val + " xp.", MyExperience.Instance.transform.position + Vector3.forward + Vector3.up + Vector3.right * UnityEngine.Random.Range(-4, 4), 0.5f, 1.1f);
        }

        public void LevelUp(int val)
        {
            // Shows "UP" only when val exceeds the entity's current Level. An equal value counts
            // as "DOWN".
            if (CurrentLivingEntity.Level < val)
            {
                BonusROOT.Instance.Show(Color32.Lerp(Color.white, Color.blue, 0.25f), "Level UP!", MyExperience.Instance.transform.position + Vector3.forward, 1.5f, 2f);
            }
            else BonusROOT.Instance.Show(Color32.Lerp(Color.white, Color.blue, 0.25f), "Level DOWN!", MyExperience.Instance.transform.position + Vector3.forward, 1.5f, 2f);

            MyLevel.Instance.TextMesh.text = string.Empty + val;
        }

        void OnDestroy()
        {
            // Sets the respawn countdown and detaches the camera if it is parented, so it does not
            // stay tied to this object.
            MyFishState.RespawnTimer = 6;
            if (Camera != null)
                Camera.transform.parent = null;
        }
    }
}
