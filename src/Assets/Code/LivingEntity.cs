/*
 * Simulates a creature: per-frame regeneration and facial expression, a fixed-step AI state
 * machine, distance-based level of detail, and eating, biting, experience and levels. Awake counts
 * the instance in the shared static FishAmountList, creates the looping swim sound, applies
 * abilities and scales Activity and GroupRange by difficulty; Start then finds the Animation and
 * detail renderers, which the LOD code needs. FixedUpdate moves state between Idle, SeekingFood,
 * Killing and Escaping, while Confront and TakeDamage push it into Escaping from outside. Eating
 * and biting feed Experience, which levels the entity up and calls Grow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.Things.Insects;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using Assets.Code.Things.Foods;
using UnityEngine;
using GameplayConfig = Assets.Code.Libaries.Generic.JsonMonoSingleton<Assets.Code.GameLogic.UI.Settings.Gameplay, Assets.Code.GameLogic.UI.Settings.Gameplay.B, Assets.Code.GameLogic.UI.Settings.Gameplay.S, Assets.Code.GameLogic.UI.Settings.Gameplay.I, Assets.Code.GameLogic.UI.Settings.Gameplay.F>;
using ServerConfig = Assets.Code.Libaries.Generic.JsonMonoSingleton<Assets.Code.GameLogic.UI.Server.ServerSettings, Assets.Code.GameLogic.UI.Server.ServerSettings.B, Assets.Code.GameLogic.UI.Server.ServerSettings.S, Assets.Code.GameLogic.UI.Server.ServerSettings.I, Assets.Code.GameLogic.UI.Server.ServerSettings.F>;

namespace Assets.Code
{
	/// <summary>
	/// Creature built on ActiveThing; the AI runs only while the entity is alive, not stunned and
	/// not controlled externally.
	/// </summary>
	public class LivingEntity : ActiveThing
	{
		/// <summary>
		/// Only Idle, Escaping, SeekingFood and Killing have cases in this class's FixedUpdate
		/// switch, so the other values make that switch do nothing.
		/// </summary>
		public enum State
		{
			Escaping,
			SeekingFood,
			Killing,
			Idle,
			FindingNest,
			Scared,
			Swimming
		}

		protected Animation Animation;

		/// <summary>
		/// Live instance count per name with "(Clone)" removed, raised in Awake and lowered in
		/// OnDestroy.
		/// </summary>
		public static Dictionary<string, int> FishAmountList = new Dictionary<string, int>();

		/// <summary>
		/// A target is swallowed whole when its Scale is below Scale * EAT_SCALE * EatModifier. For
		/// example, an entity of Scale 2 with modifier 1 swallows things smaller than 0.57.
		/// </summary>
		public static float EAT_SCALE = 0.285f;

		private List<Tail> _tails = new List<Tail>();

		private List<Eye> _eyes = new List<Eye>();

		private List<DetailRenderer> _detailRenderers = new List<DetailRenderer>();

		/// <summary>
		/// DealDamage multiplies every hit by this value.
		/// </summary>
		[Range(0f, 10f)]
		public float DamageStat = 0.1f;

		/// <summary>
		/// EatTarget gives a 20 * AttackSpeed percent chance per step to start an attack when in
		/// range.
		/// </summary>
		[Range(0.1f, 5f)]
		public float AttackSpeed = 1f;

		/// <summary>
		/// Sets the floor of CurrentSpeed as MovemSpeed * Tenacity.
		/// </summary>
		[Range(0f, 1f)]
		public float Tenacity = 0.1f;

		/// <summary>
		/// Scales the chance to re-aim in EatTarget and to swerve in Escape.
		/// </summary>
		[Range(0.5f, 3f)]
		public float Skill = 1f;

		/// <summary>
		/// Multiplied in Awake by a difficulty factor. It raises the chance of leaving Idle and of
		/// starting to swim in RandomMovement.
		/// </summary>
		[Range(0.1f, 2f)]
		public float Activity = 1f;

		/// <summary>
		/// CurrentSpeed eases toward this in ProcessLOD.
		/// </summary>
		public float MovemSpeed = 1.5f;

		/// <summary>
		/// Escaping ends once the threat is farther away than this. Awake scales it by difficulty.
		/// </summary>
		public float GroupRange = 7f;

		/// <summary>
		/// In RandomMovement the rotation toward Home gets weight 0.3 - RoamStrenght, so the
		/// default 0.05 gives 0.25.
		/// </summary>
		[Range(0f, 0.3f)]
		public float RoamStrenght = 0.05f;

		/// <summary>
		/// Experience gained from eating is multiplied by 1 + GrowthBonus.
		/// </summary>
		[Range(0f, 10f)]
		public float GrowthBonus;

		/// <summary>
		/// GetMaxCount multiplies the spawn count by this value.
		/// </summary>
		[Range(0f, 100f)]
		public int rarity = 50;

		[HideInInspector]
		public Vector3 GoVector = Vector3.forward;
		/// <summary>
		/// Time accumulated since ProcessLOD last measured the camera distance.
		/// </summary>
		private float _distanceRecalcTime;

		[HideInInspector]
		public float Slow;

		private Rigidbody bittenRigidbody;

		private bool _stunned;

		public bool EatsBones;

		public bool EatsShrimps;

		public bool EatsInsects;

		public bool EatsMeat;

		public bool EatsPlancton;

		public bool EatsBumphs;

		public bool MakeGroups;

		public bool FindNests;

		[Range(0f, 101f)]
		public int Cost;

		/// <summary>
		/// Starts at 100, but Update clamps Energy to 0..1 every frame, so from the first frame it
		/// stays in that range.
		/// </summary>
		private float _energy = 100f;

		[HideInInspector]
		public bool IsSwimming;

		[HideInInspector]
		public float MouthStrenght;

		[HideInInspector]
		public float MaxSwimVolume = 1f;

		public IEnumerator bittenCoroutine;

		/// <summary>
		/// Joint made by ActionUtils.CreateBiteJoint. While it is set, AttemptToBite deals damage
		/// without attaching a second joint.
		/// </summary>
		public HingeJoint _joint;

		[HideInInspector]
		public Eater _eater;

		public ThingAction.Type ConsumeAction = ThingAction.Type.Eat;

		public ActiveThing BittenInto;

		private bool _openMouth;

		/// <summary>
		/// Receives the change in experience, not the new total.
		/// </summary>
		public Action<float> OnExperience;

		private int _level = 1;

		public Action<int> OnLevel;

		public Action<int> OnCurrencyChanged;

		[HideInInspector]
		public Quaternion TargetRotation = Quaternion.identity;

		[HideInInspector]
		public ThingAction Action;

		public float BiteThickness = 0.2f;

		[HideInInspector]
		public ActiveThing TargetToEat;

		[HideInInspector]
		public ActiveThing TargetToEscape;

		[HideInInspector]
		public AudioSource Swim;

		public float EatModifier = 1f;

		[HideInInspector]
		public Vector3 Home;

		[HideInInspector]
		public Nest Nest;

		/// <summary>
		/// Raised only when there is no Player singleton or this entity is the local player.
		/// </summary>
		public event Action<float> OnFixedUpdate;

		public event Action<ActiveThing> OnEat;

		public Action<ThingAction.Type, bool> OnCast;

		public ThingAction.Type DamageAction;

		public Action<bool> OnRigidControllChange;

		private bool _rigidControll;

		public Action<float> OnStun;

		protected bool HasOpenMouthAnimation;

		private float _currentSpeed;

		private bool _highDetail;

		private bool _mediumDetail;

		private float _passiveValue;

		private float _activeCooldown;

		private bool _ultimateOn;

		public Passive Passive;

		public Active Active;

		public Ultimate Ultimate;

		private float _experience;

		[HideInInspector]
		public ViewRadius View;

		/// <summary>
		/// Time.time of the last hit. Health regeneration waits until 2 s have passed since then.
		/// </summary>
		protected float TimeTookDamage;

		/// <summary>
		/// Seconds counted toward removing the next wound decal.
		/// </summary>
		protected float HealTick;

		[SerializeField]
		private bool _isPlayable;

		public Action OnDestroyJoint;

		private bool _isSprinting;

		/// <summary>
		/// Golden rush and Crab madness decide by concrete type alone and ignore _isPlayable. Blue
		/// is also allowed on a server or client when the server allows herbivores.
		/// </summary>
		public bool IsPlayable
		{
			get
			{
				if (GameplayConfig.Instance.GameMode == GameLogic.UI.Settings.Gameplay.Mode.Golden_rush)
				{
					return this is Goldfish;
				}
				if (GameplayConfig.Instance.GameMode == GameLogic.UI.Settings.Gameplay.Mode.Crab_madness)
				{
					return this is RedCrab || this is GreenKingCrab;
				}
				if (Server.Active || Monosingleton<GameLogic.Net.Player>.Exists)
				{
					if (this is Things.SpecialFishes.Blue
					    && ServerConfig.Instance[ServerSettings.B.AllowPlayingHerbivore])
					{
						return true;
					}
				}
				return _isPlayable;
			}
		}

		public float DefaultFocus { get; set; }

		/// <summary>
		/// Camera distance scaled by the LOD setting, refreshed by ProcessLOD.
		/// </summary>
		protected float DistanceToCamera { get; private set; }

		public float PassiveValue
		{
			get
			{
				return _passiveValue;
			}
			set
			{
				// Clamped so the passive value always stays within 0..1.
				_passiveValue = Mathf.Clamp01(value);
			}
		}

		public float ActiveCooldown
		{
			get
			{
				return _activeCooldown;
			}
			set
			{
				// Clamped so the cooldown is never negative.
				_activeCooldown = Mathf.Clamp(value, 0f, 99999f);
			}
		}

		public bool UlimateOn
		{
			get
			{
				return _ultimateOn;
			}
			set
			{
				_ultimateOn = value;
			}
		}

		/// <summary>
		/// OnLevel fires on every assignment, even an unchanged one. Grow is then called once per
		/// level of difference with ±0.1, so going from 3 to 5 calls Grow(0.1) twice.
		/// </summary>
		public int Level
		{
			get
			{
				return _level;
			}
			set
			{
				if (OnLevel != null)
				{
					OnLevel(value);
				}
				if (_level != value)
				{
					for (int i = 0; i < Mathf.Abs(value - _level); i++)
					{
						Grow((value > _level) ? 0.1f : (-0.1f));
					}
					_level = value;
				}
			}
		}

		/// <summary>
		/// Reports the delta first, then handles up to five level-ups per assignment.
		/// GetRequiredExp is read again after each Level++ because Grow can change Scale. No
		/// levelling happens while a Player singleton exists, or once MaxLevel is reached.
		/// </summary>
		public float Experience
		{
			get
			{
				return _experience;
			}
			set
			{
				if (OnExperience != null)
				{
					OnExperience(value - _experience);
				}
				_experience = value;
				for (int i = 0; i < 5; i++)
				{
					if (_experience > GetRequiredExp() && !Monosingleton<Player>.Exists && Level < GameplayConfig.Instance[GameLogic.UI.Settings.Gameplay.I.MaxLevel])
					{
						_experience -= GetRequiredExp();
						Level++;
					}
				}
			}
		}

		/// <summary>
		/// Scale times Scale clamped to 0.6..1.1, divided by 7. Scale 0.5 gives 0.5*0.6/7 ≈ 0.043,
		/// and Scale 2 gives 2*1.1/7 ≈ 0.314.
		/// </summary>
		public float GetRequiredExp()
		{
			return Scale * Mathf.Clamp(Scale, 0.6f, 1.1f) / 7f;
		}

		/// <summary>
		/// Eyes are enabled only at high detail when Graphics.Quality is above 1. The work runs
		/// only when the value changes.
		/// </summary>
		public bool HighDetail
		{
			get
			{
				return _highDetail;
			}
			private set
			{
				if (_highDetail != value)
				{
					_highDetail = value;
					for (int i = 0; i < _eyes.Count; i++)
					{
						_eyes[i].enabled = (_highDetail && GameLogic.UI.Settings.Graphics.Quality > 1);
					}
				}
			}
		}

		/// <summary>
		/// Reapplies detail only on an actual change, so ProcessLOD can assign it every interval
		/// cheaply.
		/// </summary>
		public bool MediumDetail
		{
			get
			{
				return _mediumDetail;
			}
			private set
			{
				if (_mediumDetail != value)
				{
					_mediumDetail = value;
					RecalculateDetail();
				}
			}
		}

		/// <summary>
		/// Animation, swim audio, rigidbody interpolation and tails follow MediumDetail. Renderers
		/// marked HD are shown at medium detail and the others are shown otherwise, so exactly one
		/// set is visible.
		/// </summary>
		private void RecalculateDetail()
		{
			Animation.enabled = _mediumDetail;
			Swim.enabled = _mediumDetail;
			rigidbody.interpolation = (_mediumDetail ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None);
			for (int i = 0; i < _tails.Count; i++)
			{
				_tails[i].enabled = _mediumDetail;
			}
			for (int i = 0; i < _detailRenderers.Count; i++)
			{
				DetailRenderer detailRenderer = _detailRenderers[i];
				detailRenderer.gameObject.SetActive(_mediumDetail == detailRenderer.HD);
			}
		}

		public void AddTail(Tail t)
		{
			_tails.Add(t);
		}

		public void AddEye(Eye e)
		{
			_eyes.Add(e);
		}

		/// <summary>
		/// Initial visibility follows HighDetail. RecalculateDetail later switches it by
		/// MediumDetail; Start calls that right after adding the renderers.
		/// </summary>
		public void AddDetailRenderer(DetailRenderer r)
		{
			r.gameObject.SetActive(_highDetail == r.HD);
			_detailRenderers.Add(r);
		}

		public ReadOnlyCollection<DetailRenderer> GetDetailRenderers
		{
			get
			{
				return _detailRenderers.AsReadOnly();
			}
		}

		public ReadOnlyCollection<Eye> GetEyes
		{
			get
			{
				return _eyes.AsReadOnly();
			}
		}

		/// <summary>
		/// Listeners are called only on a real change, and they run before the field is updated.
		/// </summary>
		public bool RigidControll
		{
			get
			{
				return _rigidControll;
			}
			set
			{
				if (_rigidControll != value)
				{
					if (OnRigidControllChange != null)
					{
						OnRigidControllChange(value);
					}
					_rigidControll = value;
				}
			}
		}
		public bool Stunned
		{
			get
			{
				return _stunned;
			}
			set
			{
				_stunned = value;
			}
		}

		public bool OpenMouth
		{
			get
			{
				return _openMouth;
			}
			set
			{
				if (_openMouth != value)
				{
					_openMouth = value;
				}
			}
		}

		/// <summary>
		/// The sprint effect is emitted only when sprinting turns on with Energy above 0.2, while
		/// swimming, at Scale below 1, for non-crabs at high detail. Its amount is proportional to
		/// the current energy.
		/// </summary>
		[HideInInspector]
		public bool IsSprinting
		{
			get
			{
				return _isSprinting;
			}
			set
			{
				if (_isSprinting != value)
				{
					if (Energy > 0.2f && value && IsSwimming && Scale < 1f && !(this is Crab) && HighDetail)
					{
						SprintRender.Emit(1f * _energy);
					}
					_isSprinting = value;
				}
			}
		}

		public float Energy
		{
			get
			{
				return _energy;
			}
			set
			{
				_energy = value;
			}
		}

		public bool IsMyPlayer
		{
			get;
			set;
		}

		public bool IsNetworkPlayer
		{
			get;
			set;
		}

		public bool IsContolledExternaly
		{
			get;
			set;
		}

		public float Anger
		{
			get;
			set;
		}

		public float EyeSlide
		{
			get;
			set;
		}

		public float Focus
		{
			get;
			set;
		}

		public float Pain
		{
			get;
			set;
		}

		/// <summary>
		/// The getter never goes below MovemSpeed * Tenacity. For example, 1.5 * 0.1 gives a floor
		/// of 0.15.
		/// </summary>
		[HideInInspector]
		public float CurrentSpeed
		{
			get
			{
				return Mathf.Max(_currentSpeed, MovemSpeed * Tenacity);
			}
			set
			{
				_currentSpeed = value;
			}
		}

		public float LifeSteal { get; set; }

		public virtual bool IsBoss
		{
			get
			{
				return false;
			}
		}

		public State state { get; set; }

		public float Magnitude { get; set; }

		public DecalRenderer WoundDecals { get; set; }

		public SprintBoostRenderer SprintRender { get; set; }

		public LivingEntityGroup Group { get; set; }

		/// <summary>
		/// Animation must be found here, before the detail renderers are set up, because
		/// RecalculateDetail uses it.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			Animation = GetComponentInChildren<Animation>();
			if (Animation["OpenMouth"] != null)
			{
				HasOpenMouthAnimation = true;
				// Layer 1 lets the mouth clip play over the base-layer swimming clips.
				Animation["OpenMouth"].layer = 1;
			}
			DetailRenderer[] renderers = DetailRenderer.SetupDetailRenderers(this, Animation);
			foreach (DetailRenderer d in renderers)
			{
				AddDetailRenderer(d);
			}
			RecalculateDetail();
			// On death the eyes are set to a fixed slide value of -1.
			OnDeath += delegate
			{
				EyeSlide = -1f;
			};
		}

		/// <summary>
		/// A re-enabled entity never starts out stunned.
		/// </summary>
		private void OnEnable()
		{
			Stunned = false;
		}

		protected override void Update()
		{
			base.Update();
			if (!IsSprinting)
			{
				// Energy returns at 1/(15 - 10*health fraction) per second. At full health that
				// takes 5 s from empty to full; at zero health it takes 15 s.
				Energy += Time.deltaTime / (15f - 10f * (Health / MaxHealth));
			}
			Energy = Mathf.Clamp01(Energy);
			Pain = Mathf.Lerp(Pain, 0f, Time.deltaTime * 4f);
			if (!Dead)
			{
				if (Time.time - TimeTookDamage > 2f)
				{
					// After 2 s without damage, health returns at Scale (capped at 1) * 0.33 / 60
					// per second, so Scale 1 gains about 0.0055 per second.
					Health += Time.deltaTime / 60f * Mathf.Clamp01(Scale) * 0.33f;
					HealTick += Time.deltaTime;
					// Once health is within 0.01 of the maximum, one wound decal is removed every
					// 1.5 s.
					if (HealTick > 1.5f && Mathf.Abs(Health - MaxHealth) < 0.01f)
					{
						WoundDecals.RemoveOldest();
						HealTick = 0f;
					}
				}
				// Uses unscaled time, so the expression relaxes at the same speed whatever the
				// time scale.
				Anger = Mathf.Lerp(Anger, 0f, Time.unscaledDeltaTime * 3f);
				EyeSlide = Mathf.Lerp(EyeSlide, 0f, Time.unscaledDeltaTime * 3f);
				DefaultFocus = Mathf.Lerp(DefaultFocus, 0f, Time.unscaledDeltaTime * 0.5f);
				Focus = Mathf.Lerp(Focus, DefaultFocus, Time.unscaledDeltaTime);
				// A 5% chance per frame to nudge the resting focus, which gives the eyes idle
				// movement.
				if (UnityEngine.Random.Range(0f, 100f) < 5f)
				{
					DefaultFocus += UnityEngine.Random.Range(-0.5f, 0.5f);
				}
				if (UnityEngine.Random.Range(0f, 100f) < 1f)
				{
					EyeSlide += UnityEngine.Random.Range(-0.5f, 0.1f);
				}
			}
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();
			// The local simulation step and gravity run only offline or for the player's own
			// entity. On a network client, other entities are not simulated here.
			if (!Monosingleton<Player>.Exists || IsMyPlayer)
			{
				if (this.OnFixedUpdate != null)
				{
					this.OnFixedUpdate(Time.fixedDeltaTime);
				}
				if (IsMyPlayer)
				{
					isAboveWaterLevel = (Position.y + Scale / 3f > WaterLevel);
					ApplyGravity();
				}
			}
			// LOD and movement bookkeeping run for every entity, whether alive or dead, local or
			// remote.
			ProcessLOD();
			Movement();
			if (!Dead && !Stunned)
			{
				if (!IsContolledExternaly)
				{
					switch (state)
					{
					case State.Idle:
						IsSwimming = true;
						IsSprinting = false;
						// The chance to start seeking food is 100 - (99.8 - 1.5*Activity) percent
						// per step: 1.7% at Activity 1 and 4.7% at Activity 3.
						if (UnityEngine.Random.Range(0f, 100f) > 99.8f - 1.5f * Activity)
						{
							state = State.SeekingFood;
						}
						break;
					case State.Escaping:
						if (TargetToEscape == null || Vector3.Distance(TargetToEscape.Position, Position) > GroupRange)
						{
							state = State.Idle;
						}
						else
						{
							Escape();
						}
						break;
					case State.SeekingFood:
						if (OpenMouth)
						{
							Cast(DamageAction, false);
							Cast(ConsumeAction, false);
						}
						RandomMovement();
						// Sharks are never kept as a food target.
						if (TargetToEat == null || TargetToEat is Shark)
						{
							TargetToEat = null;
							FindTargetToEat();
						}
						if (TargetToEat != null)
						{
							state = State.Killing;
						}
						break;
					case State.Killing:
						// In Crab madness, fish drop an EvilKingCrab as their target.
						if (GameplayConfig.Instance.GameMode == GameLogic.UI.Settings.Gameplay.Mode.Crab_madness && TargetToEat is EvilKingCrab && this is Fish)
						{
							TargetToEat = null;
						}
						if (TargetToEat is Shark)
						{
							TargetToEat = null;
						}
						if (TargetToEat != null)
						{
							EatTarget();
						}
						else if (GameplayConfig.Instance.Difficulty >= GameLogic.UI.Settings.Gameplay.Difficult.Hard)
						{
							state = State.SeekingFood;
						}
						else
						{
							state = State.Idle;
						}
						break;
					}
				}
				// Obstacle avoidance runs only when no Player singleton exists.
				if (!IsContolledExternaly && !Monosingleton<Player>.Exists)
				{
					DodgeObtacle();
				}
			}
		}

		/// <summary>
		/// Turns away from the threat by 3° * game speed per step. The random swerve chance is 15 +
		/// 10*Speed*Skill*Activity percent, which is 25% when all three are 1.
		/// </summary>
		protected virtual void Escape()
		{
			IsSwimming = true;
			Cast(DamageAction, false);
			IsSprinting = true;
			TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Position - TargetToEscape.Position, Vector3.up), 3f * GameLogic.UI.Settings.Gameplay.Speed);
			if (UnityEngine.Random.Range(0f, 100f) < 15f + 10f * GameLogic.UI.Settings.Gameplay.Speed * Skill * Activity)
			{
				Vector3 eulerAngles = TargetRotation.eulerAngles;
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(eulerAngles.x + UnityEngine.Random.Range(-30f, 30f), eulerAngles.y + UnityEngine.Random.Range(-45f, 45f), eulerAngles.z)), 0.5f * GameLogic.UI.Settings.Gameplay.Speed);
			}
		}

		/// <summary>
		/// The recalculation interval is 1 + 1/(1 + Scale/2) seconds: 2 s at Scale 0 and 1.5 s at
		/// Scale 2. Medium detail is used below 15 + 15*Scale and high detail below 5 + 5*Scale, so
		/// 30 and 10 at Scale 1.
		/// </summary>
		protected virtual void ProcessLOD()
		{
			_distanceRecalcTime += Time.fixedDeltaTime;
			if (_distanceRecalcTime > 1f + 1f / (1f + Scale / 2f))
			{
				// A higher LODDistance setting shrinks the measured distance, which keeps detail
				// on farther away.
				DistanceToCamera = Vector3.Distance(Monosingleton<InGameCamera>.Instance.transform.position, Position) * (1.5f - GameLogic.UI.Settings.Graphics.LODDistance);
				MediumDetail = (DistanceToCamera < 15f + 15f * Scale);
				HighDetail = (DistanceToCamera < 5f + 5f * Scale);
				_distanceRecalcTime = 0f;
			}
			CurrentSpeed = Mathf.Lerp(CurrentSpeed, MovemSpeed, Time.deltaTime / 7f);
			if (HighDetail)
			{
				// Swim sound volume and pitch follow the speed, and are updated only at high
				// detail.
				Swim.volume = Mathf.Clamp(Magnitude / 3f, 0f, MaxSwimVolume * Audiomanager.SoundVolume);
				Swim.pitch = Mathf.Clamp(0.3f + Magnitude / 15f, 0.1f, 1.5f);
			}
		}

		/// <summary>
		/// Checks for obstacles with a 10% chance per step, or 20% while escaping. The ray reaches
		/// 1.5*Scale + 1 + Magnitude ahead and is limited to the given layer mask; on a hit, the
		/// heading turns toward the surface normal.
		/// </summary>
		protected virtual void DodgeObtacle()
		{
			float dodgeChance = 10f;
			float turnAngle = 30f;
			if (state == State.Escaping)
			{
				dodgeChance += 10f;
				turnAngle += 25f;
			}
			if (UnityEngine.Random.Range(0f, 100f) < dodgeChance)
			{
				RaycastHit hitInfo;
				if (Physics.Raycast(new Ray(Position, Forward), out hitInfo, 1.5f * Scale + 1f + Magnitude, 256))
				{
					Vector3 normal = hitInfo.normal;
					TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), turnAngle * GameLogic.UI.Settings.Gameplay.Speed);
					TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), turnAngle * GameLogic.UI.Settings.Gameplay.Speed);
				}
			}
		}

		/// <summary>
		/// Slow decays toward 0, and sprinting stops when energy is nearly empty. When offline,
		/// rigid control stays on while anything is held in Bitten, and destroyed entries are
		/// purged.
		/// </summary>
		protected virtual void Movement()
		{
			Slow = Mathf.Lerp(Mathf.Clamp01(Slow), 0f, 2f * Time.fixedDeltaTime);
			if (_energy < 0.01f)
			{
				IsSprinting = false;
			}
			if (!Monosingleton<Player>.Exists)
			{
				if (Bitten.Count > 0)
				{
					if (!RigidControll)
					{
						RigidControll = true;
					}
					Bitten.RemoveAll((ActiveThing thing) => thing == null);
				}
				else if (RigidControll)
				{
					RigidControll = false;
				}
			}
		}

		/// <summary>
		/// BeforeDealDamage sees the raw damage, while the target and OnDealDamage get it
		/// multiplied by DamageStat.
		/// </summary>
		public virtual void DealDamage(ActiveThing thing, float damage)
		{
			if (BeforeDealDamage != null)
			{
				BeforeDealDamage(thing, damage);
			}
			damage *= DamageStat;
			thing.TakeDamage(damage, this);
			if (OnDealDamage != null)
			{
				OnDealDamage(thing, damage);
			}
		}

		public override void Grow(float amount)
		{
			base.Grow(amount);
		}

		protected void OnDisable()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Crabs never eat crabs. The target is disabled at once, so a second call for the same
		/// target is ignored.
		/// </summary>
		public void AttepmtToEat(ActiveThing thing, Vector3 velocity)
		{
			if (this is Crab && thing is Crab)
			{
				return;
			}
			if (thing != null && thing.enabled)
			{
				Food food = thing as Food;
				if (thing.Scale < Scale * EAT_SCALE * EatModifier || (food != null && food.CanBeSuckedIn))
				{
					thing.enabled = false;
					thing.rigidbody.detectCollisions = false;
					// Nutrition is 0.005 times the target's experience value. Health gains
					// MaxHealth/16 times that and energy gains MaxHealth/3 times that.
					float nutrition = 0.005f * thing.GetExpValue();
					Health += thing.MaxHealth / 16f * nutrition;
					Energy += thing.MaxHealth / 3f * nutrition;
					float experienceGain = nutrition;
					if (Server.Active)
					{
						// On a server, experience is multiplied by 1 + 3 * the server's experience
						// rate.
						experienceGain *= 1f + ServerConfig.Instance[ServerSettings.F.ExperienceRate] * 3f;
					}
					experienceGain *= 1f + GrowthBonus;
					Experience += experienceGain;
					if (IsMyPlayer)
					{
						// For the local player, currency grows by (int)(nutrition*100) plus
						// bonuses. A Goldfish eating Meat with nutrition 0.05 gains 1 + 5 + 4 =
						// 10.
						int bonus = 0;
						if (this is Goldfish)
						{
							PlayerCurrency.Amount++;
							bonus += 3;
						}
						if (thing is Meat)
						{
							bonus++;
						}
						PlayerCurrency.Amount += (int)(nutrition * 100f) + bonus;
					}
					else if (IsNetworkPlayer && OnCurrencyChanged != null)
					{
						OnCurrencyChanged((int)(thing.Scale * 2f * nutrition));
					}
					if (OnEat != null)
					{
						OnEat(thing);
					}
					// Started on the map so the animation keeps running even if this entity is
					// disabled, since OnDisable stops its own coroutines.
					Map.Instance.StartCoroutine(EatAnimation(thing, this));
				}
			}
		}

		/// <summary>
		/// Dead entities cannot bite. Every bite deals damage and plays one of the sounds Hit1 to
		/// Hit4, because the integer Random.Range excludes 5.
		/// </summary>
		public void AttemptToBite(ActiveThing thing, Vector3 velocity)
		{
			if (Dead)
			{
				return;
			}
			if (thing != null)
			{
				float damage = CalculateDamage(Scale);
				DealDamage(thing, damage);
				Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit" + UnityEngine.Random.Range(1, 5), Position, 0.4f);
				// Attaches a joint only when none is held: turns halfway toward the target,
				// records it, and makes fish wiggle by 0.3/Scale.
				if (_joint == null)
				{
					RigidControll = true;
					if (IsNetworkPlayer)
					{
						rigidbody.velocity = velocity;
					}
					rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(thing.transform.position - transform.position, transform.up), 0.5f));
					BittenInto = thing;
					ActionUtils.CreateBiteJoint(this, thing, _eater, Bitten, out _joint);
					if (this is Fish)
					{
						(this as Fish).Wiggle = 0.3f / Scale;
					}
				}
			}
		}

		/// <summary>
		/// 0.011 + 0.033*scale². Scale 1 gives 0.044 and scale 2 gives 0.143, before DealDamage
		/// applies DamageStat.
		/// </summary>
		public static float CalculateDamage(float scale)
		{
			return 0.011f + scale * scale * 0.033f;
		}

		/// <summary>
		/// Pulls the eaten thing toward the eater's mouth and shrinks it over 20 frames, then
		/// removes it. The network interpolator is turned off on clients so it does not move the
		/// thing back. If either side is gone, the remaining iterations pass without waiting.
		/// </summary>
		public static IEnumerator EatAnimation(ActiveThing thing, LivingEntity e)
		{
			if (Monosingleton<Player>.Exists)
			{
				thing.GetComponent<NetworkInterpolator>().enabled = false;
			}
			for (int i = 0; i < 20; i++)
			{
				if (thing != null && e != null)
				{
					thing.transform.position = Vector3.Lerp(thing.transform.position, e._eater.transform.position, 7f * Time.deltaTime);
					thing.transform.localScale = Vector3.Lerp(thing.transform.localScale, Vector3.zero, 7f * Time.deltaTime);
					yield return new WaitForEndOfFrame();
				}
			}
			if (thing != null)
			{
				thing.Remove();
			}
		}

		public void Stun(float time)
		{
		}

		/// <summary>
		/// After the wait, the heading is reset to the current rotation so the AI does not turn
		/// back to a stale target.
		/// </summary>
		private IEnumerator _stun(float time)
		{
			Stunned = true;
			if (OnStun != null)
			{
				OnStun(time);
			}
			yield return new WaitForSeconds(time);
			TargetRotation = transform.localRotation;
			Stunned = false;
		}

		/// <summary>
		/// After the delay, unlinks both Bitten lists, turns collisions between the two back on,
		/// then destroys the joint and keeps the current heading.
		/// </summary>
		public IEnumerator DestroyBite(float time)
		{
			yield return new WaitForSeconds(time);
			if (_joint != null)
			{
				if (_joint.connectedBody != null)
				{
					ActiveThing activeThing = _joint.connectedBody.GetComponent<ActiveThing>();
					if (activeThing == null)
					{
						activeThing = _joint.connectedBody.GetComponentInParent<ActiveThing>();
					}
					Bitten.Remove(activeThing);
					activeThing.Bitten.Remove(this);
					Physics.IgnoreCollision(GetComponent<Collider>(), activeThing.GetComponent<Collider>(), false);
					Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit3", Position, 0.3f);
				}
				DestroyJoint();
				TargetRotation = transform.rotation;
			}
		}

		public event Action OnBreakForce;

		/// <summary>
		/// Unity calls this when the joint breaks. The break listeners run once and are then
		/// cleared.
		/// </summary>
		private void OnJointBreak(float breakForce)
		{
			if (_joint != null)
			{
				if (OnBreakForce != null)
				{
					OnBreakForce();
				}
				OnBreakForce = null;
				DestroyJoint();
			}
			if (GetComponent<PlayerController>() != null)
			{
				Debug.Log("force : " + breakForce);
			}
		}

		/// <summary>
		/// The first nest met becomes Home. Otherwise the entity flees from a predator of another
		/// type that is not its own target, if ShouldGetScared agrees.
		/// </summary>
		public virtual void Confront(ActiveThing other)
		{
			if (other is Nest && FindNests)
			{
				if (Nest == null)
				{
					Nest = (other as Nest);
					Nest.Owners.Add(this);
					Home = Nest.transform.position;
				}
			}
			else if (other.GetType() != GetType() && other is Predator && TargetToEat != other && ShouldGetScared(other as LivingEntity))
			{
				state = State.Escaping;
				TargetToEscape = other;
				OnGotScared();
			}
		}

		/// <summary>
		/// Turns fully away from the threat at once, up to 180°.
		/// </summary>
		protected virtual void OnGotScared()
		{
			if (!IsContolledExternaly && TargetToEscape != null)
			{
				TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Position - TargetToEscape.Position, Vector3.up), 180f);
			}
		}

		/// <summary>
		/// The threshold starts at 1, or 1.3 for predators, and is multiplied by 0.8 if the other
		/// is acting, 0.9 if it is sprinting, and 0.8 below half health. For example, 1.3*0.9*0.8 =
		/// 0.936, so the entity flees once the other is larger than 0.936*Scale.
		/// </summary>
		protected virtual bool ShouldGetScared(LivingEntity other)
		{
			float threshold = 1f;
			if (this is Predator)
			{
				threshold = 1.3f;
			}
			if (other.Action != null)
			{
				threshold *= 0.8f;
			}
			if (other.IsSprinting)
			{
				threshold *= 0.9f;
			}
			if (Health < MaxHealth * 0.5f)
			{
				threshold *= 0.8f;
			}
			if (other.Scale > Scale * threshold)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Drops whichever target was missed and goes back to seeking food.
		/// </summary>
		public virtual void Miss(ActiveThing other)
		{
			if (TargetToEscape == other)
			{
				state = State.SeekingFood;
				TargetToEscape = null;
			}
			else if (TargetToEat == other)
			{
				state = State.SeekingFood;
				TargetToEat = null;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// Removing "(Clone)" lets every instance of a prefab share one count key.
			name = name.Replace("(Clone)", string.Empty);
			_eater = GetComponentInChildren<Eater>();
			if (!FishAmountList.ContainsKey(name))
			{
				FishAmountList.Add(name, 0);
			}
			FishAmountList[name]++;
			Swim = gameObject.AddComponent<AudioSource>();
			Swim.clip = Resources.Load<AudioClip>("Audio/Swim");
			Swim.loop = true;
			Swim.spatialBlend = 1f;
			Swim.rolloffMode = AudioRolloffMode.Linear;
			Swim.maxDistance = 7f;
			Swim.volume = 0f;
			Swim.Play();
			if (Passive != null)
			{
				Passive.Apply(this);
			}
			if (Active != null)
			{
				Active.Apply(this);
			}
			if (Ultimate != null)
			{
				Ultimate.Apply(this);
			}
			// Harmonic halves Activity, Normal multiplies it by 1.5 and Hard by 3. GroupRange is
			// scaled to 0.3, 1.2 and 1.3; other difficulties keep the values unchanged.
			if (GameplayConfig.Instance.Difficulty == GameLogic.UI.Settings.Gameplay.Difficult.Harmonic)
			{
				Activity *= 0.5f;
				GroupRange *= 0.3f;
			}
			if (GameplayConfig.Instance.Difficulty == GameLogic.UI.Settings.Gameplay.Difficult.Normal)
			{
				Activity *= 1.5f;
				GroupRange *= 1.2f;
			}
			if (GameplayConfig.Instance.Difficulty == GameLogic.UI.Settings.Gameplay.Difficult.Hard)
			{
				Activity *= 3f;
				GroupRange *= 1.3f;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Seeding with 1 makes the decrement leave 0 for an unseen name.
			if (!FishAmountList.ContainsKey(name))
			{
				FishAmountList.Add(name, 1);
			}
			FishAmountList[name]--;
			if (Nest != null)
			{
				Nest.Owners.Remove(this);
			}
		}

		/// <summary>
		/// Per step: a 4% chance to sprint, a 0.2% chance to give up, a 10*Speed percent chance to
		/// drop a target blocked by terrain, and a 33*Skill*Speed percent chance to aim straight at
		/// it.
		/// </summary>
		protected virtual void EatTarget()
		{
			if (TargetToEat != null)
			{
				if (UnityEngine.Random.Range(0, 100) > 95)
				{
					IsSprinting = true;
				}
				if (UnityEngine.Random.Range(0f, 100f) > 99.8f)
				{
					TargetToEat = null;
					return;
				}
				Food food = TargetToEat as Food;
				Vector3 vector = TargetToEat.Position - Position;
				float magnitude = vector.magnitude;
				RaycastHit hitInfo;
				if (UnityEngine.Random.Range(0, 100) < 10f * GameLogic.UI.Settings.Gameplay.Speed && Physics.Raycast(new Ray(Position, vector.normalized), out hitInfo, magnitude, 256))
				{
					TargetToEat = null;
					return;
				}
				if (UnityEngine.Random.Range(0, 100) < 33f * Skill * GameLogic.UI.Settings.Gameplay.Speed)
				{
					TargetRotation = Quaternion.LookRotation(vector, Vector3.up);
				}
				float maxAngle = 35f;
				float angle = Vector3.Angle(Forward, TargetToEat.Position - Position);
				// Beyond 35° off-axis, the entity starts a bite or a swallow depending on the
				// target's size, without a range check.
				if (angle > maxAngle)
				{
					if (UnityEngine.Random.Range(0, 100) > 95)
					{
						IsSwimming = !IsSwimming;
					}
					if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier || (food != null && food.CanBeSuckedIn))
					{
						Cast(DamageAction, false);
						Cast(ConsumeAction, true);
					}
					else
					{
						Cast(DamageAction, true);
						Cast(ConsumeAction, false);
					}
				}
				else
				{
					if (magnitude > 2f * Scale && Energy > 0.9f)
					{
						IsSwimming = true;
					}
					else if (Energy < 0.2f)
					{
						IsSwimming = true;
					}
					// Within 5*Scale it attacks with a 20*AttackSpeed percent chance when no
					// action is running. If the target is already in the mouth, both actions are
					// continued.
					if (magnitude <= 5f * Scale)
					{
						IsSwimming = true;
						if (Action == null && UnityEngine.Random.Range(0, 100) < 20f * AttackSpeed)
						{
							if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier || (food != null && food.CanBeSuckedIn))
							{
								Cast(DamageAction, false);
								Cast(ConsumeAction, true);
							}
							else
							{
								Cast(DamageAction, true);
								Cast(ConsumeAction, false);
							}
						}
						else if (_eater.thingsIn.Contains(TargetToEat))
						{
							Cast(DamageAction, false);
							Cast(ConsumeAction, false);
						}
					}
					// A 3*Speed percent chance per step to lose interest and stop acting.
					if (UnityEngine.Random.Range(0f, 100f) < 3f * GameLogic.UI.Settings.Gameplay.Speed)
					{
						Cast(DamageAction, false);
						Cast(ConsumeAction, false);
						TargetToEat = null;
					}
				}
			}
			else
			{
				Cast(DamageAction, false);
				RandomMovement();
			}
		}

		protected virtual void OnCollisionEnter(Collision collision)
		{
			// Impact is relative speed / ((2.5 + scale²)*2). At scale 1 and speed 5 that is 5/7 ≈
			// 0.71, which plays the sound at volume min(0.36, 0.1) = 0.1.
			float impact = collision.relativeVelocity.magnitude / ((2.5f + _scale * _scale) * 2f);
			if (impact > 0.7f)
			{
				Monosingleton<Audiomanager>.Instance.PlaySoundEffect("collision", Position, Mathf.Clamp(impact * 0.5f, 0f, 0.1f));
			}
		}

		/// <summary>
		/// Takes the first Food in view, in list order, that the diet flags allow and that has a
		/// clear line unblocked within the given layer mask.
		/// </summary>
		protected virtual void FindTargetToEat()
		{
			if (TargetToEat == null)
			{
				for (int i = 0; i < View.thingsIn.Count; i++)
				{
					Food food = View.thingsIn[i] as Food;
					if (!(food == null))
					{
						if ((food is Plancton || food is GiantPlankton) && !EatsPlancton)
						{
							continue;
						}
						if (food is Bone && !EatsBones)
						{
							continue;
						}
						if (food is Shrimp && !EatsShrimps)
						{
							continue;
						}
						if (food is Meat && !EatsMeat)
						{
							continue;
						}
						if (food is Insect && !EatsInsects)
						{
							continue;
						}
						if ((food is Bumph || food is Fruit) && !EatsBumphs)
						{
							continue;
						}
						Vector3 vector = food.Position - Position;
						float magnitude = vector.magnitude;
						RaycastHit hitInfo;
						if (!Physics.Raycast(new Ray(Position, vector.normalized), out hitInfo, magnitude, 256))
						{
							TargetToEat = food;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Any hit makes the entity flee from the attacker, adds pain, and restarts the 2 s
		/// regeneration delay.
		/// </summary>
		public override void TakeDamage(float damage, LivingEntity Attacker)
		{
			base.TakeDamage(damage, Attacker);
			state = State.Escaping;
			TargetToEscape = Attacker;
			Anger = Mathf.Clamp(Anger - 1f, -1f, 1f);
			Pain += 2f;
			EyeSlide -= 0.3f;
			TimeTookDamage = Time.time;
		}

		/// <summary>
		/// Sometimes starts swimming, with a 20% chance turns by a random amount blended toward
		/// Home, and sometimes stops swimming and sprinting.
		/// </summary>
		protected virtual void RandomMovement(float ACTION = 1f)
		{
			if (UnityEngine.Random.Range(0f, 100f) < 5f * GameLogic.UI.Settings.Gameplay.Speed * Activity)
			{
				IsSwimming = true;
			}
			if (UnityEngine.Random.Range(0f, 100f) < 20f)
			{
				Vector3 eulerAngles = TargetRotation.eulerAngles;
				TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(eulerAngles.x + UnityEngine.Random.Range(-10f, 10f), eulerAngles.y + UnityEngine.Random.Range(-30f, 30f), eulerAngles.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
			}
			if (IsSwimming && UnityEngine.Random.Range(0f, 100f) < 5f * GameLogic.UI.Settings.Gameplay.Speed)
			{
				IsSwimming = false;
				IsSprinting = false;
			}
		}

		/// <summary>
		/// Starting spawns an action only if none exists and the entity is not stunned; the action
		/// is placed 0.33*Scale ahead at scale 0.66. Stopping calls Continue only when the running
		/// action is of type t.
		/// </summary>
		public void Cast(ThingAction.Type t, bool start)
		{
			if (start)
			{
				if (Action == null && !Stunned)
				{
					Action = ThingActions.Spawn(t);
					Action.transform.parent = transform;
					Action.transform.localRotation = Quaternion.identity;
					Action.transform.localScale = Vector3.one * 0.66f;
					Action.Thing = this;
					Action.transform.localPosition = Vector3.zero;
					Action.transform.position += transform.forward * Scale * 0.33f;
					Action.gameObject.SetActive(true);
					if (IsMyPlayer)
					{
						Action.GetComponent<Animation>().Play();
						for (int i = 0; i < Action.transform.childCount; i++)
						{
							Action.transform.GetChild(i).gameObject.SetActive(true);
						}
					}
					if (OnCast != null)
					{
						OnCast(t, start);
					}
				}
			}
			else if (Action != null && Action._Type == t)
			{
				Action.Continue();
				if (OnCast != null)
				{
					OnCast(t, start);
				}
			}
		}

		/// <summary>
		/// Network players get gravity only while under rigid control.
		/// </summary>
		protected override void ApplyGravity()
		{
			if (!IsNetworkPlayer || RigidControll)
			{
				base.ApplyGravity();
			}
		}

		/// <summary>
		/// The server's herbivore or predator amount is used, times 0.75 on Kids or 1.25 on Hard
		/// and above. For example, rarity 50 on Hard offline gives 62.5*FishAmount, plus 1 for a
		/// boss.
		/// </summary>
		public float GetMaxCount()
		{
			float multiplier = Server.Active ? ((!(this is Predator)) ? ServerConfig.Instance[ServerSettings.F.HebivoreAmount] : ServerConfig.Instance[ServerSettings.F.PredatorAmount]) : 1f;
			if (GameplayConfig.Instance.Difficulty == GameLogic.UI.Settings.Gameplay.Difficult.Kids)
			{
				multiplier *= 0.75f;
			}
			else if (GameplayConfig.Instance.Difficulty >= GameLogic.UI.Settings.Gameplay.Difficult.Hard)
			{
				multiplier *= 1.25f;
			}
			return ((!IsBoss) ? 0 : 1) + rarity * Map.Instance.FishAmount * multiplier;
		}

		protected override void RecalculatePositionUpdate()
		{
			// Remote players keep the Magnitude they were given instead of reading the local
			// rigidbody.
			if (!IsNetworkPlayer)
			{
				Magnitude = rigidbody.velocity.magnitude;
			}
			base.RecalculatePositionUpdate();
		}

		/// <summary>
		/// On a server, sends the chat packet to clients that have loaded the map and are
		/// confirmed. Then adds the line to local chat and spawns a bubble at the mouth, or at the
		/// body if there is no eater.
		/// </summary>
		public void SayMessage(string s)
		{
			if (Server.Active)
			{
				ServerChatPacket packet = new ServerChatPacket();
				packet.id = ID;
				packet.message = s;
				packet.name = name;
				List<Client> clients = Server.Instance.Clients;
				for (int i = 0; i < clients.Count; i++)
				{
					Client client = clients[i];
					if (client != null && client.HasLoadedMap && client.ConfirmedBySteam)
					{
						client.AddPacket(packet);
					}
				}
			}
			if (ChatInterfaces.Instance != null)
			{
				ChatInterfaces.Instance.AddMessage("^c9959" + name + ":^c9959 " + s);
			}
			Bubble bubble = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Chat/Bubble"))).GetComponent<Bubble>();
			bubble.Text = s;
			bubble.velocity = transform.forward * 5f;
			bubble.transform.localScale = Vector3.zero;
			Vector3 position = transform.position;
			if (_eater != null)
			{
				position = _eater.transform.position;
			}
			bubble.transform.position = position;
		}

		/// <summary>
		/// Listeners run before the joint is destroyed, so they can still read it.
		/// </summary>
		public void DestroyJoint()
		{
			if (OnDestroyJoint != null)
			{
				OnDestroyJoint();
			}
			UnityEngine.Object.Destroy(_joint);
		}
	}
}
