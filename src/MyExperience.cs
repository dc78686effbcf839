/*
 * Shows the player's progress toward the next level as a tiled bar, and hides itself once the
 * level cap from the gameplay settings is reached.
 */
using Assets.Code;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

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
                // For example, 30 experience against 120 required fills a quarter of the saved
                // width.
                tiled.dimensions = new Vector2(liv.Experience / liv.GetRequiredExp() * maxTile.x, maxTile.y);

                if(liv.Level == JsonMonoSingleton<Gameplay, Gameplay.B, Gameplay.S, Gameplay.I, Gameplay.F>.Instance[Gameplay.I.MaxLevel])
                {
                    // Once the object is inactive its Update stops, so the bar stays hidden until
                    // something re-enables it.
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
