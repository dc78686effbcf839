/*
 * Tail segment that keeps a history of its world positions. Start registers it with the parent
 * LivingEntity, OnEnable fills the buffer with the current position, and LateUpdate shifts the
 * history each frame while the owner lives.
 */
using UnityEngine;

public class SmoothTail : Tail 
{
	Quaternion Default;
	Vector3[] Positions;
	
	float Lerp = 0f;
	
	void Start()
	{
		this.Thing = GetComponentInParent<Assets.Code.LivingEntity>();
		
		if (Thing != null)
		{
			Thing.AddTail(this);
			
			this.Default = this.transform.rotation;
		}
	}

	void OnEnable()
	{
		if (this.Positions == null)
		{
			this.Positions = new Vector3[this.memory];
		}
		for (int i = 0; i < memory; ++i)
		{
			this.Positions[i] = this.transform.position;
		}
	}

	void LateUpdate () 
	{
		if (Thing != null && !this.Thing.Dead)
		{
			Vector3 position = this.transform.position;
			
			Push();
			
			this.Positions[0] = position;
		}
	}
	
	void Push()
	{
		// Runs from the end so each slot copies its older neighbour before being overwritten,
		// dropping the oldest entry.
		for (int i = memory - 1; i >= 1; --i)
		{
			this.Positions[i] = this.Positions[i - 1];
		}
	}
}
