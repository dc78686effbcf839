/*
 * Drives the HUD slot for the player's active ability. A sliced sprite fills as the cooldown runs
 * out, the icon shows the ability, and a label shows the bound key.
 */
using Assets.Code;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using Code.Core.Client.UI.Scripts;
using UnityEngine;
using System.Timers;

public class MyActive : MonoBehaviour
{
    public tk2dSlicedSprite slided;
    public Code.Core.Client.UI.Scripts.Icon icon;
    public tk2dTextMesh HotKey;
    Vector2 maxTile;

    public static MyActive Instance;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Start runs after the first OnEnable, but OnEnable does not use this width.
        maxTile = slided.dimensions;
    }

    void OnEnable()
    {
        if (PlayerController.Instance != null)
        {
            var liv = PlayerController.Instance.CurrentLivingEntity;

            // The stored Action2 binding is cast to KeyCode, so the label shows the key's enum
            // name.
            HotKey.text = ((KeyCode)Monosingleton<Assets.Code.UI.Settings.Controls>.Instance.Get(Assets.Code.UI.Settings.Controls.Setting.Action2)).ToString();

            // The icon and key are refreshed only when the component is enabled, not every frame.
            if (liv != null && liv.Active != null)
                icon.Texture = liv.Active.Icon;
        }
    }

	// Update is called once per frame
	void Update ()
	{
	    if (PlayerController.Instance != null)
	    {
	        var liv = PlayerController.Instance.CurrentLivingEntity;

            if (liv != null && liv.Active != null)
                slided.dimensions = new Vector2((liv.Active.Cooldown - liv.ActiveCooldown) / liv.Active.Cooldown * maxTile.x, maxTile.y);
        }
    }

    public void WasActivated()
    {
        
    }
}
