/*
 * Shows the player's health as a bar whose width is Health / MaxHealth of the editor width, plus a
 * numeric label. When there is no living entity, it shows an empty bar and "Dead".
 */
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class MyHealth : MonoBehaviour
    {
        public static MyHealth Instance;
        public tk2dTiledSprite tiled;
        public tk2dTextMesh label;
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
        void Update()
        {
            if (PlayerController.Instance != null)
            {
                var liv = PlayerController.Instance.CurrentLivingEntity;

                if (liv != null)
                {
                    tiled.dimensions = new Vector2(liv.Health / liv.MaxHealth * maxTile.x, maxTile.y);
                    // Both values are multiplied by 100 and truncated. For example, Health 0.5 and
                    // MaxHealth 1 give a half-width bar and "50/100".
                    label.text = ((int)(liv.Health * 100)) + "/" + ((int)(liv.MaxHealth * 100));
                }
                else
                {
                    tiled.dimensions = new Vector2(0, maxTile.y);
                    label.text = "Dead";
                }
            }
        }
    }
}
