/*
 * Pins a biting creature to what it bit with a Unity HingeJoint, records the bite on both sides,
 * and sets up how the bite is undone. CreateBiteJoint adds each side to the other's Bitten list
 * and asks GetHitResult where to anchor the joint on each body. It then registers an OnBreakForce
 * handler that removes both list entries and turns collision between the two colliders back on,
 * and it may start the biter's DestroyBite coroutine on the Map. DisableCollision, used by the
 * actions, turns off collision between two rigidbodies for a set number of seconds through a
 * coroutine run on Map.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
	public static class ActionUtils
	{
		/// <summary>
		/// The anchor is in the biter's local frame and the connected anchor is in the bitten
		/// thing's local frame, each divided by that body's Scale; niceHit records whether a
		/// raycast actually reached the bitten body's surface.
		/// </summary>
		public struct HitResult
		{
			public bool niceHit;

			public Vector3 anchor;

			public Vector3 connectedAnchor;
		}

		/// <summary>
		/// The joint is returned through _joint, and the caller's list is changed in place. In
		/// Simulation mode a Fish hangs the joint off its neck rigidbody; every other biter gets it
		/// on its own game object.
		/// </summary>
		public static void CreateBiteJoint(LivingEntity biter, ActiveThing bittenThing, Eater _eater, List<ActiveThing> Bitten, out HingeJoint _joint)
		{
			Bitten.Add(bittenThing);
			bittenThing.Bitten.Add(biter);
			if (biter is Fish && JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance.GameMode == Gameplay.Mode.Simulation)
			{
				Fish fish = biter as Fish;
				_joint = fish.NeckRigidbody.gameObject.AddComponent<HingeJoint>();
				_joint.autoConfigureConnectedAnchor = false;
				HitResult hitResult = GetHitResult(biter, bittenThing, _eater);
				_joint.anchor = hitResult.anchor;
				_joint.connectedAnchor = hitResult.connectedAnchor;
				_joint.axis = new Vector3(0.1f, 1f, 0.1f);
				_joint.useLimits = true;
				JointLimits limits = _joint.limits;
				// The swing limits narrow as BiteThickness grows: thickness 0 gives ±45 degrees,
				// 0.5 gives ±22.5, and 1 locks the hinge at 0.
				limits.min = -45f * (1f - biter.BiteThickness);
				limits.max = 45f * (1f - biter.BiteThickness);
				_joint.limits = limits;
				// An infinite break force means physics force alone never tears this joint apart.
				_joint.breakForce = float.PositiveInfinity;
				_joint.connectedBody = bittenThing.rigidbody;
				if (fish.NeckJoint != null)
				{
					// Any earlier neck joint is removed before a new CharacterJoint ties the neck
					// rigidbody back to the fish's main rigidbody, so the neck keeps exactly one
					// such joint.
					Object.Destroy(fish.NeckJoint);
				}
				fish.NeckJoint = fish.NeckRigidbody.gameObject.AddComponent<CharacterJoint>();
				fish.NeckJoint.connectedBody = fish.rigidbody;
			}
			else
			{
				_joint = biter.gameObject.AddComponent<HingeJoint>();
				_joint.autoConfigureConnectedAnchor = false;
				HitResult hitResult = GetHitResult(biter, bittenThing, _eater);
				_joint.anchor = hitResult.anchor;
				_joint.connectedAnchor = hitResult.connectedAnchor;
				_joint.axis = new Vector3(0.1f, 1f, 0.1f);
				_joint.useLimits = true;
				JointLimits limits = _joint.limits;
				limits.min = -45f * (1f - biter.BiteThickness);
				limits.max = 45f * (1f - biter.BiteThickness);
				_joint.limits = limits;
				_joint.breakForce = float.PositiveInfinity;
				_joint.connectedBody = bittenThing.rigidbody;
				if (bittenThing is LivingEntity)
				{
					// OnDestroyJoint is assigned rather than added, so it replaces any earlier
					// handler. When called, it spawns a blood effect parented to the bitten thing
					// at the bite point, facing from that point toward the biter's anchor.
					biter.OnDestroyJoint = delegate
					{
						if (bittenThing != null && biter != null)
						{
							GameObject gameObject = Monosingleton<GFX>.Instance.Spawn("BloodOP", bittenThing.transform.position + hitResult.connectedAnchor, Quaternion.identity);
							gameObject.transform.parent = bittenThing.transform;
							if (hitResult.niceHit)
							{
								gameObject.transform.localPosition = hitResult.connectedAnchor;
							}
							else
							{
								// A missed raycast leaves the anchor at the eater's offset pushed
								// sideways, so the effect is placed halfway between the bitten
								// thing's centre and that point.
								gameObject.transform.localPosition = hitResult.connectedAnchor * 0.5f;
							}
							// Effect size grows with the size ratio: a biter of Scale 2 biting a
							// thing of Scale 1 gives 1 + 2 / 1 * 0.5 = 2.
							gameObject.transform.localScale = Vector3.one * (1f + biter.Scale / bittenThing.Scale * 0.5f);
							gameObject.transform.rotation = Quaternion.LookRotation(biter.transform.position + hitResult.anchor - (bittenThing.transform.position + hitResult.connectedAnchor));
						}
					};
				}
			}
			if (bittenThing is LivingEntity)
			{
				LivingEntity livingEntity = bittenThing as LivingEntity;
				// The wound projector points from the eater toward the bitten thing's centre, and
				// its size is the eater's world scale times its Radius times a random 0.5 to 0.9.
				livingEntity.WoundDecals?.AddProjector((bittenThing.transform.position - _eater.transform.position).normalized, _eater.transform.position, _eater.transform.lossyScale * _eater.Radius * Random.Range(0.5f, 0.9f), biter.transform.up);
			}
			biter.MouthStrenght = 0f;
			// Collision between the two bodies stays off while they are joined; the OnBreakForce
			// handler below turns it back on.
			Physics.IgnoreCollision(biter.GetComponent<Collider>(), bittenThing.GetComponent<Collider>());
			// The handler is added with +=, so every bite on the same biter adds one more handler
			// to the event.
			biter.OnBreakForce += delegate
			{
				if (biter != null)
				{
					Bitten.Remove(bittenThing);
				}
				if (bittenThing != null)
				{
					bittenThing.Bitten.Remove(biter);
				}
				// This runs even if the biter is already destroyed, where the
				// biter.bittenCoroutine access throws a null reference.
				if (biter.bittenCoroutine != null)
				{
					Map.Instance.StopCoroutine(biter.bittenCoroutine);
				}
				Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit3", biter.Position, 0.3f);
				biter.TargetRotation = biter.transform.rotation;
				Physics.IgnoreCollision(biter.GetComponent<Collider>(), bittenThing.GetComponent<Collider>(), ignore: false);
			};
			LivingEntity bittenEntity = bittenThing as LivingEntity;
			if (bittenEntity != null)
			{
				// A living target loses half its current speed, for example 4 becomes 2.
				bittenEntity.CurrentSpeed *= 0.5f;
			}
			// DestroyBite(3f) is started unless the biter is controlled externally and the target
			// is Food or already dead. Any running bite coroutine is stopped first, so each biter
			// runs at most one.
			if ((!(bittenThing is Food) && !bittenThing.Dead) || !biter.IsContolledExternaly)
			{
				if (biter.bittenCoroutine != null)
				{
					Map.Instance.StopCoroutine(biter.bittenCoroutine);
				}
				biter.bittenCoroutine = biter.DestroyBite(3f);
				Map.Instance.StartCoroutine(biter.bittenCoroutine);
			}
		}

		/// <summary>
		/// The anchor is the eater's offset from the biter, rotated into the biter's local frame
		/// and divided by its Scale. The ray starts at the eater's position mirrored away from the
		/// bitten thing and points at the thing, with length 20 and mask 1024. The first hit on the
		/// bitten rigidbody puts the connected anchor 90% of the way from the thing's centre to the
		/// hit point.
		/// </summary>
		public static HitResult GetHitResult(LivingEntity biter, ActiveThing bittenThing, Eater _eater)
		{
			HitResult result = default(HitResult);
			Vector3 biterPosition = biter.transform.position;
			Vector3 bittenPosition = bittenThing.transform.position;
			Vector3 eaterPosition = _eater.transform.position;
			result.anchor = Quaternion.Inverse(biter.transform.rotation) * (eaterPosition - biterPosition) / biter.Scale;
			foreach (RaycastHit raycastHit in Physics.RaycastAll(eaterPosition - (bittenPosition - eaterPosition), bittenPosition - eaterPosition, 20f, 1024))
			{
				if (raycastHit.collider.attachedRigidbody == bittenThing.rigidbody)
				{
					result.niceHit = true;
					result.connectedAnchor = Quaternion.Inverse(bittenThing.transform.rotation) * ((raycastHit.point - bittenPosition) * 0.9f) / bittenThing.Scale;
					break;
				}
			}
			// Fallback: the eater's local offset is normalised, its x is pushed 0.3 away from zero
			// (an x of exactly 0 goes to -0.3), and it is scaled back to its old length. For
			// example, (0.6, 0, 0.8) with length 2 becomes (0.9, 0, 0.8) * 2 = (1.8, 0, 1.6).
			if (!result.niceHit)
			{
				result.connectedAnchor = Quaternion.Inverse(bittenThing.transform.rotation) * (eaterPosition - bittenPosition) / bittenThing.Scale;
				float magnitude = result.connectedAnchor.magnitude;
				result.connectedAnchor = result.connectedAnchor.normalized;
				result.connectedAnchor = new Vector3(result.connectedAnchor.x + ((!(result.connectedAnchor.x > 0f)) ? (-0.3f) : 0.3f), result.connectedAnchor.y, result.connectedAnchor.z) * magnitude;
			}
			return result;
		}

		/// <summary>
		/// The coroutine runs on Map.Instance. It therefore keeps going after the action that
		/// called it has been destroyed.
		/// </summary>
		public static void DisableCollision(ActiveThing other, LivingEntity thing, float f)
		{
			Map.Instance.StartCoroutine(EnColision(thing.rigidbody, other.rigidbody, f));
		}

		/// <summary>
		/// Nothing happens if either rigidbody is missing. After the wait, collision is turned back
		/// on only if both colliders still exist.
		/// </summary>
		private static IEnumerator EnColision(Rigidbody r, Rigidbody r2, float time)
		{
			if (r != null && r2 != null)
			{
				Collider c1 = r.GetComponent<Collider>();
				Collider c2 = r2.GetComponent<Collider>();
				Physics.IgnoreCollision(c1, c2);
				yield return new WaitForSeconds(time);
				if (c1 != null && c2 != null)
				{
					Physics.IgnoreCollision(c1, c2, ignore: false);
				}
			}
		}
	}
}
