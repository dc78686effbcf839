/*
 * Client-to-server UDP packet that either authenticates a UDP endpoint with a Steam ID or carries
 * the player's movement state. The first byte holds four flags, and Authentication chooses which
 * payload follows. Execute(IPEndPoint) binds an unknown endpoint that authenticates and applies
 * state from a bound endpoint to the client's fish on the main thread.
 */
using System;
using NORTERIX;
using System.Collections;
using UnityEngine;
using System.Net;
using Steamworks;
using Assets.Code.GameLogic.Net;

public class ClientPlayStateUDP : DatagramPacket
{
	public bool Authentication;
	
	public bool IsSwimming, IsSprinting, Rigid;

	public Vector3 Rotation;
	public Vector3 Position;

	public CSteamID ClientSteamID;

	public ClientPlayStateUDP()
	{

	}

	public override int Size
	{
		get
		{
			//flags = 1
			//rotation, position = 6 each
			return 2 * 6 + 1;
		}
	}

	public override void Serialize(ByteStream b)
	{
		b.AddFlag(Authentication, IsSwimming, IsSprinting, Rigid);

		if(Authentication)
		{
			b.AddLong((long)ClientSteamID.m_SteamID);
			// A zero int follows the Steam ID; Deserialize reads it and discards it.
			b.AddInt(0);
		}
		else
		{
			// Rotation and position each pack into 6 bytes, with ranges of 361 and 255.
			b.AddPosition6B(Rotation, 361);
			b.AddPosition6B(Position, 255);
		}
	}

	public override void Deserialize(ByteStream b)
	{
		BitArray bits = b.GetBitArray();

		Authentication = bits[0];
		IsSwimming = bits[1];
		IsSprinting = bits[2];
		Rigid = bits[3];

		if (Authentication)
		{
			ClientSteamID = new CSteamID((ulong)b.GetLong());
			b.GetInt();
		}
		else
		{
			Rotation = b.GetPosition6B(361);
			Position = b.GetPosition6B(255);
		}
	}

	public override void Execute()
	{
		throw new Exception("Dont call Execute(), but Execute(IPEndPoint ep)");
	}

	public void Execute(IPEndPoint ep)
	{
		Client c = Server.Instance.GetClientForUDPEP(ep);

		// Packets from an unbound endpoint are ignored unless they authenticate.
		if(c == null)
		{
			//no client found, check if this packet is auth, otherwise do nothing
			if(Authentication)
			{
				if(Server.Instance.AssignUDPEndPointToClient(ep, ClientSteamID))
				{
					UnityEngine.Debug.Log("Succesfully assigned end point for client. " + ep);
				}
			}

			return;
		}

		//check thing
		if (c.Fish == null)
			return;

		RunOnUnity.RunFrame(() =>
		{
			//no thing, or it is dead
			if (c.Fish == null || c.Fish.Dead)
				return;

			c.Fish.IsSwimming = this.IsSwimming;
			c.Fish.IsSprinting = this.IsSprinting;
			c.Fish.TargetRotation = Quaternion.Euler(Rotation);

			// Under rigid control the server keeps its own position; otherwise the client's values
			// are taken, and WasUpdate makes the server broadcast them again.
			if (!c.Fish.RigidControll)
			{
				c.Fish.Position = Position;
				c.Fish.Rotation = Rotation;

				c.Fish.Interpolator.NextPosition = Position;
				c.Fish.Interpolator.Rotation = Rotation;

				c.Fish.WasUpdate = true;
			}

			if (c.Fish.RigidControll != Rigid)
			{
				if (c.Fish.OnRigidControllChange != null)
					c.Fish.OnRigidControllChange(c.Fish.RigidControll);
			}
		});
	}
}
