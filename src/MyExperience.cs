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

/// <summary>
/// Experience bar toward the next level; it hides itself at the maximum level.
/// </summary>
public class MyExperience : MonoBehaviour
{
    public static MyExperience Instance;
    public tk2dTiledSprite tiled;
    Vector2 maxTile;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        maxTile = tiled.dimensions;
    }

    // Update is called once per frame
    void Update ()
	{
	    if (PlayerController.Instance != null)
	    {
	        var liv = PlayerController.Instance.CurrentLivingEntity;

	        if (liv != null)
	        {
                // Fill is Experience / GetRequiredExp(): 30 out of 120 gives a quarter of the
                // width.
                tiled.dimensions = new Vector2(liv.Experience / liv.GetRequiredExp() * maxTile.x, maxTile.y);

                if(liv.Level == JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance[Gameplay.I.MaxLevel])
                {
                    // Once disabled, Update no longer runs, so the bar stays hidden until
                    // something re-enables it.
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
