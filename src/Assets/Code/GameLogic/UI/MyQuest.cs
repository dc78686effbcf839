/*
 * Shows the quest window only while the Q key is held down.
 */
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using tk2dSprite = tk2dSlicedSprite;

namespace Assets.Code.GameLogic.UI
{
    public class MyQuest : MonoBehaviour
    {
        public GameObject Window;

        void Start()
        {

        }
        void Update()
        {
            // GetKey is true on every frame the key is down, so the window closes as soon as Q is
            // released.
            Window.gameObject.SetActive(Input.GetKey(KeyCode.Q));

        }
    }
}
