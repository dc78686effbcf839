/*
 * Shows the multiplayer or the single-player version of its content, depending on whether a server
 * or a player exists at start. While the middle panel is open it shrinks to nothing, and
 * afterwards it grows back.
 */
using Assets.Code.GameLogic.Net;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class DefaultContent : MonoBehaviour
    {
        public GameObject SinglePlayer;
        public GameObject MultiPlayer;
        private void Start()
        {
            if (Net.Server.Active || Player.Exists)
            {
                SinglePlayer.SetActive(false);
                MultiPlayer.SetActive(true);
            }
            else
            {
                MultiPlayer.SetActive(false);
                SinglePlayer.SetActive(true);
            }
        }

        private void Update()
        {
            if (Assets.Code.UI.Button.MiddlePanel != null && Assets.Code.UI.Button.MiddlePanel.gameObject.activeSelf)
            {
                // Uses unscaled time so the animation still runs when Time.timeScale is 0; at 3
                // per second a full shrink takes about a third of a second.
                transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.unscaledDeltaTime * 3f);
            }
            else
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.unscaledDeltaTime * 3f);
            }
        }

    }
}
