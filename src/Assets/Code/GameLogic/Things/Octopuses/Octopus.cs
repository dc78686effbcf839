/*
 * Drives an octopus creature's animation, rotation and swimming. Update blends clips in 0.03 s
 * steps, drives the mouth clip every frame and, for AI or the local player, turns the body through
 * RotateToTargetFree. Movement either twists against a biter with torque or levels and damps the
 * body, then pushes forward while IsSwimming. FixedUpdate and RandomMovement randomize TurnSpeed
 * and heading.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Octopuses
{
	public class Octopus : LivingEntity
	{
		/// <summary>
		/// Turn rate multiplier; when no Player exists, FixedUpdate random-walks it by ±2 and
		/// clamps it to 1..5.
		/// </summary>
		private float TurnSpeed = 1f;
		private float updateTime = 0f;
		private float SwimSpeed;
		
		public OctopusFace Face;
		protected override void Update()
		{
			base.Update();

			this.updateTime += Time.deltaTime;
			if (updateTime > 0.03f)
			{
				if (Dead) 
				{
					this.Animation.Stop();
					return;
				}
				else
				{
					if (MediumDetail)
					{
						float targetBlendSpeed = Magnitude / MovemSpeed;
						
						// Weight eases toward Magnitude / MovemSpeed at 10 × deltaTime, e.g.
						// Magnitude 1 and MovemSpeed 2 approach 0.5.
						this.SwimSpeed = Mathf.Lerp(this.SwimSpeed, targetBlendSpeed, Time.deltaTime * 10);
						this.Animation.Blend("IdleWater", (1f - this.SwimSpeed));
						this.Animation.Blend("Swim", this.SwimSpeed);
						
						this.Animation["Swim"].speed = 0.5f + (this.SwimSpeed) / (3f + Scale * 2f) + (IsSprinting ? 0.8f : 0f);
					}
					// Subtracting carries the leftover time past 0.03 s into the next step.
					updateTime -= 0.03f;
				}
			}
		
			if (MediumDetail && this.HasOpenMouthAnimation)
			{
				bool isBiting = Action != null;
				
				this.Animation.Blend("OpenMouth", (isBiting ? 1f: 0f));
				this.Animation["OpenMouth"].speed = (isBiting ? 0 : 1);
				if (isBiting == true)
				{
                    // While an action runs, the frozen mouth clip is scrubbed to MouthStrenght / 2
                    // seconds.
                    this.Animation["OpenMouth"].time = this.MouthStrenght / (2f);
				}
			}

			if (!Player.Exists || IsMyPlayer)
			{
				if (!Stunned && !Dead && Bitten.Count == 0)
				{
					RotateToTargetFree();
				}
			}
		}

		protected override void FixedUpdate ()
		{
			base.FixedUpdate ();

			if (!Player.Exists && UnityEngine.Random.Range(0f, 100f) < 5f * Gameplay.Speed)
			{
				this.TurnSpeed = Mathf.Clamp(this.TurnSpeed + UnityEngine.Random.Range(-2f,2f), 1f, 5f);
			}
		}

		protected virtual void RotateToTargetFree()
		{
			// Lerp factor is deltaTime × (1 + 0.5/Scale) × (6 if externally controlled, else
			// TurnSpeed); e.g. Scale 0.5, TurnSpeed 2 and deltaTime 0.02 close 0.08 of the gap per
			// frame, so small octopuses turn faster.
			this.rigidbody.MoveRotation(Quaternion.Lerp(this.transform.localRotation, TargetRotation, Time.deltaTime * (1f + 0.5f/Scale) * (IsContolledExternaly ? 6f : TurnSpeed)));
			
			// Zeroing angular velocity leaves rotation to MoveRotation, so physics spin does not
			// fight the lerp.
			this.rigidbody.angularVelocity = Vector3.zero;
		}
		
		protected override void Movement()
		{
			base.Movement();
			
			if (!Player.Exists || IsMyPlayer)
			{
				if (!Stunned && !Dead && !isAboveWaterLevel) 
				{
					if (Bitten.Count > 0)
					{
						// Destroyed biters are removed first; while bitten, TargetRotation drifts
						// toward the current rotation and torque corrects only when the absolute
						// dot product exceeds 0.3.
						Bitten.RemoveAll(thing => thing == null);
						
						this.TargetRotation = Quaternion.Lerp(TargetRotation, this.transform.rotation, Time.deltaTime * 2);
						
						if (Mathf.Abs (Vector3.Dot (this.transform.forward, TargetRotation * Vector3.forward)) > 0.3f)
						this.rigidbody.AddTorque (Vector3.Cross (this.transform.forward, (TargetRotation * Vector3.forward)) * Gameplay.Speed, ForceMode.VelocityChange);
						
						if (Mathf.Abs (Vector3.Dot (this.transform.up, TargetRotation * Vector3.up)) > 0.3f)
						this.rigidbody.AddTorque (Vector3.Cross (this.transform.up, (TargetRotation * Vector3.up)) * Gameplay.Speed, ForceMode.VelocityChange);
					}
					else
					{
						Vector3 euler = TargetRotation.eulerAngles;
						// AI levels toward pitch 10 degrees with zero roll at 0.85 × Speed degrees
						// per call; externally controlled bodies keep their pitch and turn 1
						// degree per call.
						this.TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(IsContolledExternaly ? euler.x : 10f, euler.y, 0f)), IsContolledExternaly ? 1f : 0.85f * Gameplay.Speed);
						
						Vector3 rel = this.transform.InverseTransformDirection(this.rigidbody.velocity);
						this.rigidbody.AddRelativeForce(new Vector3(-rel.x,-rel.y, Mathf.Abs(rel.y) + Mathf.Abs(rel.x)) * 0.1f * Gameplay.Speed, ForceMode.VelocityChange);
					}
				}
			}
			
			if (IsSwimming && !Dead && !isAboveWaterLevel)
			{
				// Cost is 0.0035 × Speed × CurrentSpeed × (3 × (0.5 + Energy/2) when sprinting,
				// else 1.5); only sprinting drains Energy, and the forward push is 15× the cost.
				float cost = 0.0035f * Gameplay.Speed * CurrentSpeed * (IsSprinting ? /*BASE SPEED MULTIPLIER*/ 3f * (0.5f + Energy/2f) : 1.5f);
				
				if (IsSprinting)
				{
					this.Energy -= cost;
				}
				this.rigidbody.AddRelativeForce(Vector3.forward * cost * 15f, ForceMode.VelocityChange);
			}
		}

		protected override void RandomMovement(float ACTION = 1)
		{
			if (UnityEngine.Random.Range (0f, 100f) < 1f * Gameplay.Speed)
			{
				IsSwimming = true;
			}
			
			if (UnityEngine.Random.Range(0f, 100f) < 20f * Gameplay.Speed * Skill)
			{
				Vector3 euler = TargetRotation.eulerAngles;
				
				// The jittered heading is blended toward a look at Home, offset one unit up, by
				// 0.1 − RoamStrenght, then the target moves halfway there.
				TargetRotation = Quaternion.Lerp(TargetRotation, 
				                                 Quaternion.Lerp(Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-25f,25f), euler.y + UnityEngine.Random.Range(-25f,25f), euler.z)), Quaternion.LookRotation(this.Home - this.Position + UnityEngine.Vector3.up), 0.1f - this.RoamStrenght), 0.5f);
			}
			
			if (this.IsSwimming && UnityEngine.Random.Range(0f, 100f) < 3f * Gameplay.Speed)
			{
				this.IsSwimming = false;
			}
		}
	}
}
