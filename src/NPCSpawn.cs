/*
 * Marks an NPC spawn point. In edit mode, enabling it registers it in Map.Instance.NpcSpawns and
 * prunes destroyed entries, and OnValidate names it after its mode and fish prefab; base Thing
 * setup and teardown run only in play mode.
 */
using System;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using UnityEngine;

[ExecuteInEditMode]
public class NPCSpawn : Assets.Code.Thing
{
	public Assets.Code.LivingEntity fish;
	public Gameplay.Mode Mode;
	public float range = 1f;

	protected override void Awake()
	{
		if (Application.isPlaying)
		{
			base.Awake();
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
		// A half-transparent sphere shows the spawn radius.
		Gizmos.DrawSphere(this.transform.position, this.range);
	}

	public void OnEnable()
	{
		if (!Application.isPlaying && Map.Instance != null)
		{
			if (!Map.Instance.NpcSpawns.Contains(this))
			{
				Map.Instance.NpcSpawns.Add(this);
			}

			Map.Instance.NpcSpawns.RemoveAll(s => s == null);
		}
	}

	void OnValidate()
	{  
		if (fish != null)
		{
			this.name = "[" + Mode.ToString () + "] " + this.fish.name + " Spawn";
		}
	}

	protected override void OnDestroy()
	{
		if (Application.isPlaying)
			base.OnDestroy();
	}
}
