/*
 * Shrinks a tiled sprite horizontally to show the player's current energy, using the width set in
 * the editor as the full bar.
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
            // The editor width is saved once as the full-energy length.
            maxTile = tiled.dimensions;
        }

        // Update is called once per frame
        void Update()
        {
            if (PlayerController.Instance != null)
            {
                var liv = PlayerController.Instance.CurrentLivingEntity;

                // Energy is used directly as the fraction of full width. For example, Energy 0.25
                // with a saved width of 200 gives 50. With no entity the bar keeps its last size.
                if (liv != null)
                    tiled.dimensions = new Vector2(liv.Energy * maxTile.x, maxTile.y);
            }
        }
    }
}
