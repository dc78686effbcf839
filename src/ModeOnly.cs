/*
 * At play start, destroys its game object when the game mode is neither this Mode nor COMMON; in
 * the editor, OnValidate renames the object to show the mode.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Libaries.Generic;
using UnityEngine;

public class ModeOnly : Assets.Code.Thing
{
	public Gameplay.Mode Mode;

	protected override void Awake()
	{
		
		if (Application.isPlaying)
		{
			base.Awake();
			
			if (Gameplay.Instance.GameMode != this.Mode && this.Mode != Gameplay.Mode.COMMON)
			{
				Destroy (this.gameObject);
			}
		}
	}

	void OnValidate()
	{
		this.name = "[" + Mode.ToString () + "] only";
	}

	protected override void OnDestroy()
	{
		if (Application.isPlaying)
			base.OnDestroy();
	}
}
