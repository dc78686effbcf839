/*
 * Drives a lobster creature's physics, animation and AI on top of its LivingEntity base.
 * FixedUpdate adds corrective torque toward TargetRotation for AI bodies. Movement damps sideways
 * drift, probes for ground into _grounded and spends Energy pushing along GoVector, and
 * ApplyGravity reads that same flag. The AI hooks (RandomMovement, DodgeObtacle, EatTarget,
 * Escape, FindTargetToEat) only set TargetRotation, GoVector, IsSwimming and IsSprinting and cast
 * actions, which the physics methods turn into forces. Dealing or taking damage calls
 * HelpFriendsPls, which sends nearby group members after the other party.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.Things
{
	public class Lobster : LivingEntity
	{
		/// <summary>
		/// Set on each Movement call that gets past the Dead check, by a downward raycast 0.3 ×
		/// Scale long against layer mask 256; read by Movement and ApplyGravity.
		/// </summary>
		private bool _grounded;
		/// <summary>
		/// Accumulates frame time so that clip blending is recomputed only once more than 0.03 s
		/// has built up, not every frame.
		/// </summary>
		private float updateTime;
		/// <summary>
		/// Smoothed blend weight shared by Idle and Swim or Walk; its target is 0.5 plus speed
		/// terms, so it can rise above 1.
		/// </summary>
		private float SwimSpeed;

		protected override void FixedUpdate()
		{
			base.FixedUpdate ();

			// Steering torque here applies only when no Player exists and the body is not stunned,
			// dead or held by a biter.
			if (!Player.Exists && !Stunned && !Dead && Bitten.Count == 0)
			{
				// The torque axis is current forward × target forward, so its size grows with the
				// angle between them; the push is skipped while the absolute dot product is within
				// 0.01.
				if (Mathf.Abs (Vector3.Dot (this.transform.forward, TargetRotation * Vector3.forward)) > 0.01f)
				this.rigidbody.AddTorque (Vector3.Cross (this.transform.forward, (TargetRotation * Vector3.forward)) * Gameplay.Speed * 60f, ForceMode.Acceleration);

				// Same correction for the up vector with a gain of 40 instead of 60, pulling roll
				// toward the target's up.
				if (Mathf.Abs (Vector3.Dot (this.transform.up, TargetRotation * Vector3.up)) > 0.01f)
				this.rigidbody.AddTorque (Vector3.Cross (this.transform.up, (TargetRotation * Vector3.up)) * Gameplay.Speed * 40f, ForceMode.Acceleration);
			}
		}

		protected override void Update() 
		{
			base.Update();

			updateTime += Time.deltaTime;
			// Once past the threshold the blends run once and updateTime is reset to 0, so any
			// leftover time is dropped.
			if (this.updateTime > 0.03f) 
			{
				// A dead lobster stops every clip and returns before the reset and the mouth code,
				// so each later frame returns here as well.
				if (Dead) 
				{
					this.Animation.Stop();
					return;
				}
				else
				{
					if (MediumDetail)
					{
						if (IsSprinting)
						{
							// Magnitude is divided by MovemSpeed squared: swimming with Magnitude
							// 4 and MovemSpeed 2 gives 0.5 + 1 + 0.2 = 1.7, and when not swimming
							// the target is 0, so the weight fades back to Idle.
							float targetBlendSpeed = IsSwimming  ? 0.5f + (Magnitude/(MovemSpeed*MovemSpeed)) + (IsSprinting ? 0.2f : 0) : 0f;
							// Exponential ease: each update closes 5 × deltaTime of the gap, e.g.
							// a tenth of it at deltaTime 0.02.
							this.SwimSpeed += (targetBlendSpeed - this.SwimSpeed) * Time.deltaTime * 5f;

							this.Animation.Blend("Idle", 1f - SwimSpeed);
							this.Animation.Blend("Swim", SwimSpeed);
							this.Animation.Blend("Walk", 0f);
							// Playback rate rises with the weight and falls with size: SwimSpeed 1
							// at Scale 1 gives 1 + 1/8 + 0.8 = 1.925.
							this.Animation["Swim"].speed = 1f + (SwimSpeed) / (3f + Scale * 5f) + (IsSprinting ? 0.8f : 0f);
						}
						else
						{
							// Same target as the sprint branch, but the weight drives Walk and
							// Swim is zeroed.
							float targetBlendSpeed = IsSwimming  ? 0.5f + (Magnitude/(MovemSpeed*MovemSpeed)) + (IsSprinting ? 0.2f : 0) : 0f;
							this.SwimSpeed += (targetBlendSpeed - this.SwimSpeed) * Time.deltaTime * 5f;
							
							this.Animation.Blend("Idle", 1f - SwimSpeed);
							this.Animation.Blend("Walk", SwimSpeed);
							this.Animation.Blend("Swim", 0f);
							this.Animation["Walk"].speed = 1f + (SwimSpeed) / (3f + Scale * 5f) + (IsSprinting ? 0.8f : 0f);
						}
					}
				}
				this.updateTime = 0f;
			}

			if (MediumDetail)
			{
				// Mouth handling runs every frame, outside the 0.03 s throttle; any running Action
				// counts as biting.
				bool isBiting = Action != null;

				this.Animation.Blend("OpenMouth", (isBiting ? 1f: 0f));
				// While biting, the OpenMouth clip is frozen at speed 0 and scrubbed to
				// MouthStrenght / 3, e.g. strength 1.5 holds the pose 0.5 s into the clip.
				this.Animation["OpenMouth"].speed = (isBiting ? 0 : 1);
				if (isBiting == true)
				{
					this.Animation["OpenMouth"].time = this.MouthStrenght / (3f);
				}
			}
		}
		
		protected override void Movement() 
		{
			base.Movement ();
			// A dead lobster gets only the base movement: no ground probe and no propulsion.
			if (Dead)
				return;
			
			// Steering runs for AI when no Player exists, and otherwise only for the local
			// player's own body.
			if (!Player.Exists || IsMyPlayer)
			{
				if (!Stunned)
				{
					if (RigidControll)
					{
						if (Mathf.Abs (Vector3.Dot (this.transform.forward, TargetRotation * Vector3.forward)) > 2f)
						this.rigidbody.AddTorque (Vector3.Cross (this.transform.forward, (TargetRotation * Vector3.forward)) * Gameplay.Speed * 40f, ForceMode.VelocityChange);
						
						if (Mathf.Abs (Vector3.Dot (this.transform.up, TargetRotation * Vector3.up)) > 2f)
						this.rigidbody.AddTorque (Vector3.Cross (this.transform.up, (TargetRotation * Vector3.up)) * Gameplay.Speed * 10f, ForceMode.VelocityChange);
					}
					else
					{
						// Group members that are not externally controlled are pulled back toward
						// the group before the roll is levelled.
						if (Group != null && !IsContolledExternaly) 
						{
							StayWithGroup();
						}
						
						Vector3 euler = TargetRotation.eulerAngles;

						// Removes roll by rotating toward the same pitch and yaw with z = 0, at
						// 0.85 × Gameplay.Speed degrees per call, or 0.1 degrees when externally
						// controlled.
						TargetRotation = Quaternion.RotateTowards(TargetRotation, 
						                                          Quaternion.Euler(new Vector3(euler.x, euler.y, 0f)), 
						                                          IsContolledExternaly ? 0.1f : 0.85f * Gameplay.Speed);
						
						// Velocity in the body's own axes: x is sideways, y is along its up and z
						// is forward.
						Vector3 rel = this.transform.InverseTransformDirection(this.rigidbody.velocity);

						// Cancels 10% × Speed of the sideways and vertical local velocity and adds
						// their magnitudes forward, e.g. rel (2, -1, 0) at Speed 1 gives (-0.2,
						// 0.1, 0.3), turning drift into forward motion.
						this.rigidbody.AddRelativeForce(new Vector3(-rel.x,-rel.y, Mathf.Abs(rel.y) + Mathf.Abs(rel.x)) * 0.1f * Gameplay.Speed, ForceMode.VelocityChange);
					}
				}
			}

			RaycastHit hit;
			this._grounded = Physics.Raycast(this.Position, this.transform.up * -1, out hit, Scale * 0.3f, 256);


			// While sprinting, a swimming lobster is propelled whether or not it touches ground;
			// otherwise propulsion needs _grounded.
			if (IsSprinting)
			{
				if (IsSwimming)
				{
					// Example: Speed 1 and CurrentSpeed 2 give cost 1.5, so Energy drops by about
					// 0.021 and the push is 0.75 along GoVector.
					float cost = 0.75f * Gameplay.Speed * CurrentSpeed;

					this.Energy -= cost/70f;

					// GoVector is applied in local space, so Vector3.back set by Escape or
					// EatTarget moves the lobster backwards relative to its facing.
					this.rigidbody.AddRelativeForce(GoVector * cost/2f, ForceMode.VelocityChange);
				}
			}
			else
			{
				if (_grounded)
				{
					if (IsSwimming)
					{
						// Inside this non-sprinting branch the multiplier is 1, so walking costs
						// no Energy and pushes 0.25 × Speed × CurrentSpeed along GoVector.
						float cost = 0.5f * Gameplay.Speed * CurrentSpeed * (IsSprinting ? /*BASE SPEED MULTIPLIER*/ 1.5f * (0.33f + Energy) : 1);
						this.rigidbody.AddRelativeForce(GoVector * cost /2f, ForceMode.VelocityChange);
					}
				}
				else if (Physics.Raycast(this.Position, this.transform.up * -1, out hit, Scale * 1.5f, 256))
				{
					// Near a surface (within 1.5 × Scale) but not touching it, the body is pushed
					// along the negative hit normal, back onto walls and slopes.
					this.rigidbody.AddForce(-hit.normal * Gameplay.Speed, ForceMode.VelocityChange);
				}
				else
				{
					if (!IsContolledExternaly)
					{
						// With no surface in reach, the x component of TargetRotation changes sign
						// on each such call (unless externally controlled), while an acceleration
						// of 3 × Speed pulls the lobster down.
						TargetRotation.x *= -1;
					}
					this.rigidbody.AddForce(Vector3.down * Gameplay.Speed * 3f, ForceMode.Acceleration);
				}
			}
		}
		
		/// <summary>
		/// Acts only when farther than Group.Density from Group.Center: it turns up to 3 × Speed
		/// degrees toward a point ahead of the center by Group.Direction, starts swimming and
		/// copies the leader's sprint state.
		/// </summary>
		protected virtual void StayWithGroup() 
		{
			if (Vector3.Distance(Position, Group.Center) > Group.Density)
			{
				TargetRotation = Quaternion.RotateTowards (TargetRotation, 
				                                           Quaternion.LookRotation (Group.Center + Group.Direction - Position, this.transform.up), 
				                                           Gameplay.Speed * 3f);
				IsSwimming = true;
				IsSprinting = Group.Leader.IsSprinting;
			}
		}

		
		protected override void RandomMovement(float ACTION = 1)
		{
			// On each call there is a 15 × Speed percent chance to swim forward, a 20 × Speed
			// percent chance to wander the heading, and, further down, a 5 × Speed percent chance
			// to stop swimming.
			if (UnityEngine.Random.Range (0f, 100f) < 15f * Gameplay.Speed)
			{
				IsSwimming = true;
				GoVector = Vector3.forward;
			}
			if (UnityEngine.Random.Range(0f, 100f) < 20f * Gameplay.Speed)
			{
				RaycastHit hit;

				if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale * 0.75f, 256))
				{
					// Near the floor (0.75 × Scale below), the heading moves 10% toward its
					// reflection off the surface normal, steering away from the ground.
					TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation * Vector3.forward,hit.normal)), 0.1f);
				}

				Vector3 euler = TargetRotation.eulerAngles;
				
				// Moves halfway toward a heading whose pitch and yaw are jittered by up to ±25
				// degrees, so each wander turns at most about 12.5 degrees per axis.
				TargetRotation = Quaternion.Lerp(TargetRotation, 
				                                 Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-25f,25f), euler.y + UnityEngine.Random.Range(-25f,25f), euler.z)), 0.5f);
			}
			
			if (this.IsSwimming && UnityEngine.Random.Range(0f, 100f) < 5f * Gameplay.Speed)
			{
				this.IsSwimming = false;
			}
		}
		
		protected override void DodgeObtacle()
		{
			RaycastHit hit;

			// With a 10 × Speed percent chance, casts a ray at a random direction between forward
			// and the body's down axis, 1.5 × Scale + 1 + Magnitude long.
			if (UnityEngine.Random.Range (0f, 100f) < 10f * Gameplay.Speed && 
			    Physics.Raycast(new Ray(Position, Vector3.LerpUnclamped(Forward, -this.transform.up, UnityEngine.Random.Range (0f, 1f))), out hit, (1.5f * Scale) + 1f + Magnitude, 256))
			{
				Vector3 hitDir = hit.normal;

				// The two turns toward the hit normal differ only in their up hint, world up then
				// world down, each limited to 2 × Speed degrees.
				TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(hitDir, Vector3.up), 2f * Gameplay.Speed);
				
				TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(hitDir, Vector3.down), 2f * Gameplay.Speed);
			}  
		}
		
		protected override void ApplyGravity()
		{
			// Gravity applies when off the ground and either not sprinting or sprinting with
			// Energy under 0.05, and always above water level.
			if ((!_grounded && (!this.IsSprinting || Energy < 0.05f)) || isAboveWaterLevel)
			{
				this.rigidbody.AddForce(Vector3.down * Gameplay.Speed * 3f, ForceMode.Acceleration);
			}
		}

		protected override void EatTarget()
		{
			// Group members drop any target more than 15 units from the group center.
			if (this.Group != null && TargetToEat != null)
			{
				float dist = Vector3.Distance(TargetToEat.Position, this.Group.Center);
				if (dist > 15f)
				{
					TargetToEat = null;
					return;
				}
			}
			
			// A Predator over 1.5× this lobster's size within 1 unit makes it back away while
			// sprinting, still facing the threat, with random damage casts and heading jitter.
			if (TargetToEat is Things.SpecialFishes.Predator && TargetToEat.Scale > this.Scale * 1.5 && Vector3.Distance(TargetToEat.Position, Position) < 1f)
			{
				GoVector = Vector3.back;
				
				this.IsSwimming = true;
				
				// Integer Range(0,100) never returns 100, so > 75 is a 24% chance and the nested >
				// 50 yields true 49% of the time.
				if (UnityEngine.Random.Range(0,100) > 75)
				{
					Cast(DamageAction, UnityEngine.Random.Range(0,100) > 50);
				}
				
				this.IsSprinting = true;
				
				this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, this.transform.up), 3f * Gameplay.Speed);
				
				// The chance is 15% plus 10 × Speed × Skill × Activity percent, e.g. 25% when all
				// three are 1.
				if (UnityEngine.Random.Range(0f, 100f) < 15f + 10f * Gameplay.Speed * Skill * Activity)
				{
					Vector3 euler = TargetRotation.eulerAngles;
					
					TargetRotation = Quaternion.Lerp(TargetRotation, 
					                                 Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-90f,90f), euler.y + UnityEngine.Random.Range(-90f,90f), euler.z)), 0.5f * Gameplay.Speed);
				}
			}
			else
			{
				// In every case except the close, large predator, the lobster swims forward.
				GoVector = Vector3.forward;

				if (TargetToEat != null)
				{
					// On Kids difficulty, only 98 and 99 pass > 97, so the lobster gives up its
					// target 2% of the time per call.
					if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Kids && UnityEngine.Random.Range(0,100) > 97)
					{
						TargetToEat = null;
						return;
					}
					
					Vector3 direction = TargetToEat.Position - Position;
					float dist = direction.magnitude;
					
					RaycastHit hit;
					// With a 10 × Speed percent chance, any mask-256 hit between here and the
					// target drops the target.
					if (UnityEngine.Random.Range(0,100) < 10f * Gameplay.Speed && Physics.Raycast(new Ray(Position, direction.normalized), out hit, dist, 256))
					{
						TargetToEat = null;
						return;
					}
					
					// Snaps straight at the target with a 33 × Skill × Speed percent chance;
					// otherwise the earlier heading stays.
					if (UnityEngine.Random.Range(0,100) < 33f * Skill * Gameplay.Speed)
					{
						TargetRotation = Quaternion.LookRotation (direction, Vector3.up);
					}
					
					// Outside a 35 degree cone, the lobster may toggle swimming (4%) and arms the
					// consume action for targets small enough to eat, or the damage action for
					// larger ones.
					float angleLimit = 35f;
					float angle = Vector3.Angle(Forward, (TargetToEat.Position - Position));
					if (angle > angleLimit)
					{	
						if (UnityEngine.Random.Range(0,100) > 95)
						{
							IsSwimming = !IsSwimming;
						}
						if (TargetToEat.Scale < this.Scale * EAT_SCALE * EatModifier)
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
						// Inside the cone it sprints when far (over 2 × Scale) with Energy above
						// 90, or when the target lies steeply above (direction y over 0.5); with
						// Energy under 20 it drops to plain swimming.
						if ((dist > 2f * Scale && Energy > 90f) || direction.normalized.y > 0.5f)
						{
							this.IsSwimming = this.IsSprinting = true;
						}
						else if (Energy < 20)
						{
							this.IsSwimming = true;
							this.IsSprinting = false;
						}
						
						// Within 5 × Scale and with no action running, a 10% chance per call picks
						// consume or damage by the same size rule; otherwise, if _eater already
						// holds the target, both actions are cast false.
						if (dist <= 5f * Scale)
						{
							IsSwimming = true;
							if (Action == null && UnityEngine.Random.Range(0,100) < 10)
							{

								if (TargetToEat.Scale < Scale * LivingEntity.EAT_SCALE * EatModifier)
								{
									this.Cast(DamageAction, false);
									this.Cast(ConsumeAction, true);
								}
								else
								{
									Cast(DamageAction, true);
									Cast(ConsumeAction, false);
								}
							}
							else if (_eater.thingsIn.Contains(this.TargetToEat))
							{
								Cast(DamageAction, false);
								Cast(ConsumeAction, false);
							}
						}
						
						// A 3 × Speed percent chance per call clears both actions and abandons the
						// target.
						if (UnityEngine.Random.Range(0f, 100f) < 3f * Gameplay.Speed)
						{
							Cast(DamageAction, false);
							Cast(ConsumeAction, false);
							TargetToEat = null;
						}
					}
				}
				else
				{
					// With no target, damage is cancelled and the lobster wanders.
					Cast(DamageAction, false);
					RandomMovement();
				}
			}
		}
		
		protected override void Escape() 
		{
			// Only threats under 1.5× this lobster's size are faced: it backs away while sprinting
			// and turning toward them, as in EatTarget's predator case. Larger threats go to the
			// base Escape with GoVector set forward.
			if (TargetToEscape.Scale < Scale * 1.5f)
			{
				
				GoVector = Vector3.back;
				
				this.IsSwimming = true;
				
				if (UnityEngine.Random.Range(0,100) > 75)
				{
					Cast(DamageAction, UnityEngine.Random.Range(0,100) > 50);
				}
				
				this.IsSprinting = true;
				
				this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, this.transform.up), 3f * Gameplay.Speed);
				
				if (UnityEngine.Random.Range(0f, 100f) < 15f + 10f * Gameplay.Speed * Skill * Activity)
				{
					Vector3 euler = TargetRotation.eulerAngles;
					
					TargetRotation = Quaternion.Lerp(TargetRotation, 
					                                 Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-90f,90f), euler.y + UnityEngine.Random.Range(-90f,90f), euler.z)), 0.5f * Gameplay.Speed);
				}
				
				return;
			}
			GoVector = Vector3.forward;

			base.Escape();
		}

		/// <summary>
		/// Both dealing and taking damage rally the group against the other party.
		/// </summary>
		public override void DealDamage(ActiveThing thing, float damage) 
		{
			base.DealDamage(thing, damage);

			HelpFriendsPls(thing);
		}
		
		public override void TakeDamage(float damage, LivingEntity Attacker)
		{
			base.TakeDamage(damage, Attacker);
			
			HelpFriendsPls(Attacker);
		}

		protected void HelpFriendsPls(ActiveThing Attacker)
		{
			// A Shark attacker rallies no one.
			if (this.Group != null && !(Attacker is Things.SpecialFishes.Shark))
			{
				foreach (LivingEntity entityInGroup in this.Group.LivingEntityes)
				{
					// Skips null and externally controlled members, and members already killing a
					// non-Food target; members hunting Food are retargeted.
					if (entityInGroup == null || (entityInGroup.state == State.Killing && !(entityInGroup.TargetToEat is Assets.Code.Things.Food)) || entityInGroup.IsContolledExternaly)
					{
						continue;
					}

					// Distance is measured from the attacker to each member, not to this lobster.
					if (Vector3.Distance(Attacker.Position, entityInGroup.Position) > 3f)
					{
						continue;
					}

					entityInGroup.state = State.Killing;
					entityInGroup.TargetToEat = Attacker;
				}
			}
		}

		protected override void FindTargetToEat() 
		{
			base.FindTargetToEat ();

			// Fallback when the base search finds nothing: takes the first LivingEntity in View,
			// in list order, that is smaller than 1.5 × Scale and is not a Lobster.
			if (TargetToEat == null && this.View != null)
			{
				for (int i = 0; i < this.View.thingsIn.Count; i++)
				{
					ActiveThing thing = this.View.thingsIn[i];

					if (thing is LivingEntity && thing.Scale < this.Scale * 1.5f && !(thing is Lobster))
					{
						TargetToEat = thing;
						break;
					}
				}
			}
		}
	}
}
