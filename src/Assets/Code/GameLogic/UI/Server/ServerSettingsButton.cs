using UnityEngine;

namespace Assets.Code.GameLogic.UI.Server
{
    /// <summary>
    /// The in-game button to the server settings. It hides itself when it wakes and is shown once
    /// this game hosts a server.
    /// </summary>
    public class ServerSettingsButton : MonoBehaviour
    {
        public static ServerSettingsButton Instance;

        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }
    }
}
