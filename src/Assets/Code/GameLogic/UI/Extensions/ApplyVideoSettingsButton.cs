/*
 * Gives a UI object a method that applies the current video settings through
 * Settings.Graphics.ApplyVideo.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class ApplyVideoSettingsButton : MonoBehaviour
    {
        private void ApplyVideoSettings()
        {
            Settings.Graphics.ApplyVideo();
        }
    }
}
