/*
 * StartGame loads the single-player scene named by SinglePlayerScenename through LoadingScreen.
 * Once loading finishes, it removes the UI camera's AudioListener if there is one and continues
 * the tutorial when StartTutorial is set.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    using Assets.Code.Generic;
    using Assets.Code.Scenarios.Tutorial;
    using Assets.Code.UI;

    public class NewGameClick : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance uses the same scene name.
        /// </summary>
        public static string SinglePlayerScenename = "River map";

        public bool StartTutorial = false;

        private void StartGame()
        {
            LoadingScreen.Load(SinglePlayerScenename, () =>
            {
                if (UICamera.Instance.GetComponent<AudioListener>() != null)
                {
                    Destroy(UICamera.Instance.GetComponent<AudioListener>());
                }

                if (StartTutorial)
                {
                    TutorialState.ContinueTutorial();
                }
            });
        }
    }
}
