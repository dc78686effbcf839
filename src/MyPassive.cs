using Assets.Code;
using Assets.Code.UI.Dialogues.Chat;
using Assets.Code.Assets;
using Assets.Code.Assets.GameLogic.True_Damage_Code.Damaging.Conditionals;
using Assets.Code.Collectables.Drops;
using Assets.Code.DataStructures.Drawing;
using Assets.Code.GameLogic.Config;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things.Collectables;
using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic.Live_Entities;
using Assets.Code.Maps;
using Assets.Code.Osom.CollisionDetection.CollisionTesting;
using Assets.Code.GameLogic.Rendering;
using Assets.Code.Spawning;
using Assets.Code.GameLogic.Statistic;
using Assets.Code.Text;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using tk2dSprite = tk2dSlicedSprite;

/// <summary>
/// Passive bar; PassiveValue is used as a 0 to 1 fill fraction.
/// </summary>
public class MyPassive : MonoBehaviour
{
    public tk2dSprite slided;
    public tk2dTextMesh _label;
    Vector2 maxTile;

    public static MyPassive Instance;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        maxTile = slided.dimensions;
    }

    // Update is called once per frame
    void Update ()
	{
	    if (PlayerController.Instance != null)
	    {
	        var liv = PlayerController.Instance.CurrentLivingEntity;

	        if (liv != null)
	        {
	            // Values of 0.03 or below hide the bar, so a tiny leftover sliver is not drawn.
	            slided.gameObject.SetActive(liv.PassiveValue > 0.03f);
                slided.dimensions = new Vector2(liv.PassiveValue / 1 * maxTile.x, maxTile.y);
            }
        }
	    else
	    {
	        // Once disabled it no longer updates, so it won't reappear on its own when a player
	        // controller arrives.
	        gameObject.SetActive(false);
	    }
    }
}
