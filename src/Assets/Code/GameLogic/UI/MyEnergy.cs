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

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Energy bar; Energy is used directly as the fill fraction.
    /// </summary>
    public class MyEnergy : MonoBehaviour
    {
        public static MyEnergy Instance;
        public tk2dTiledSprite tiled;
        Vector2 maxTile;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // The width from the scene is taken as 100% energy.
            maxTile = tiled.dimensions;
        }

        // Update is called once per frame
        void Update()
        {
            if (PlayerController.Instance != null)
            {
                var liv = PlayerController.Instance.CurrentLivingEntity;

                if (liv != null)
                    tiled.dimensions = new Vector2(liv.Energy * maxTile.x, maxTile.y);
            }
        }
    }
}
