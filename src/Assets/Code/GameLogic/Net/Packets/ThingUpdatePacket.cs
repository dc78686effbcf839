/*
 * Carries one thing's compact state from server to clients over UDP: its id, a quantized position,
 * its rotation and three movement flags. The server builds it from an ActiveThing and Serialize
 * packs it. On the receiving side Deserialize reverses the packing, and Execute pushes the values
 * into the matching thing's interpolator and, for living entities not controlled locally, into its
 * flags.
 */
using NORTERIX;
using UnityEngine;
using Assets.Code.Maps;
using System.Collections;

namespace Assets.Code.GameLogic.Net.Packets
{
	public class ThingUpdatePacket : DatagramPacket
	{
		public int id;
		public Vector3 position;
		public Vector3 rotation;

		public bool IsSwimming, IsSprinting, IsDead;

		public ActiveThing t;

		public ThingUpdatePacket() { }
		public ThingUpdatePacket(ActiveThing thing)
		{
			this.t = thing;

			this.id = thing.ID;
			this.position = thing.Position;
			this.rotation = thing.Rotation;

			if(thing is LivingEntity)
			{
				LivingEntity entity = thing as LivingEntity;
				IsSwimming = entity.IsSwimming;
				IsSprinting = entity.IsSprinting;
				IsDead = entity.Dead;
			}
		}

		public override void Serialize(ByteStream bytestream)
		{
			// Quantization: xzScale is about 257 and yScale about 128.5, so x = 100 is sent as
			// 25700 and y = -10 as -1285; Deserialize divides by the same factors.
			float xzScale = ushort.MaxValue / 255f;
			float yScale = short.MaxValue / 255f;

			bytestream.AddShort(id);
			bytestream.AddShort((int)(position.x * xzScale));
			bytestream.AddShort((int)(position.y * yScale));
			bytestream.AddShort((int)(position.z * xzScale));
			bytestream.AddPosition6UB(rotation, 360);
			// The three flags fit in one byte, matching the 1 counted in Size.
			bytestream.AddBitArray(new BitArray(new bool[] { IsSwimming, IsSprinting, IsDead }));
		}

		public override void Deserialize(ByteStream bytestream)
		{
			this.id = bytestream.GetShort();
			float xzScale = ushort.MaxValue / 255f;
			float yScale = short.MaxValue / 255f;
			this.position = new Vector3(bytestream.GetUnsignedShort() / xzScale, bytestream.GetShort() / yScale, bytestream.GetUnsignedShort() / xzScale);
			this.rotation = bytestream.GetPosition6UB(360);

			BitArray bits = bytestream.GetBitArray();
			IsSwimming = bits[0];
			IsSprinting = bits[1];
			IsDead = bits[2];
		}

		public override int Size
		{
			get
			{
				//id = 2
				//position = 3 * 2
				//rotation = 6
				//bits = 1
				return 2 + 3 * 2 + 6 + 1;
			}
		}

		public override void Execute()
		{
			RunOnUnity.RunFrame(() =>
			{
				if (Map.Instance == null)
					return;
			

				ActiveThing thing = Map.Instance.Things[id] as ActiveThing;

				// For an unknown id the thing is requested from the server and this update is
				// dropped.
				if (thing == null)
				{
					Map.Instance.NETRequestThing(id);
					return;
				}

				NetworkInterpolator n = thing.Interpolator;
				if (n == null)
					return;

				n.NextPosition = this.position;
				n.Rotation = this.rotation;

				if(thing is LivingEntity)
				{
					LivingEntity entity = thing as LivingEntity;

					// The local player's flags are left to local input.
					if(!entity.IsMyPlayer)
					{
						entity.IsSwimming = IsSwimming;
						entity.IsSprinting = IsSprinting;

						// OnDeath fires only on a change into the dead state, so repeated dead
						// updates do not trigger it again.
						if (entity.Dead != IsDead)
						{
							entity.Dead = IsDead;

							if (IsDead)
							{
								if (entity.OnDeath != null)
									entity.OnDeath();
							}
						}
					}
				}
			});
		}
	}
}
