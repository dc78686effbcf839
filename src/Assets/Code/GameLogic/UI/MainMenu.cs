/*
 * Sets up the main menu: shows the game version and keeps the mouse cursor free.
 */
using UnityEngine;
using tk2dSprite = tk2dSlicedSprite;
using Assets.Code.UI;

namespace Assets.Code.GameLogic.UI
{
    public class MainMenu : MonoBehaviour
    {
        public tk2dTextMesh VersionLabel;

        void Start()
        {
            VersionLabel.text = "early access - v. " + AutoSerializedAsset<GameConfig>.Asset.Version;
        }

        void Update()
        {
            // This is re-applied every frame, so any lock set elsewhere is overridden while this
            // menu exists.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
