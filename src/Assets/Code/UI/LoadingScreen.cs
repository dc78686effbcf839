/*
 * Loads a scene by going through an intermediate "LoadingGame" scene. The static Load stores the
 * target scene and a callback, then opens that scene. The LoadingScreen in it survives the switch,
 * loads the target, and waits two frames. It then removes itself, fits the camera to the map if
 * one exists, enables the game camera and runs the callback.
 */
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.UI
{
    public class LoadingScreen : MonoBehaviour
    {
        static System.Action OnLoad;
        // Use this for initialization
        void Start()
        {
            // Without this, loading the target scene would destroy this object and stop the
            // coroutine partway through.
            DontDestroyOnLoad(gameObject);
            StartLoading();
        }

        void StartLoading()
        {
            StartCoroutine(load(SceneName));
        }

        private IEnumerator load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            // LoadScene completes in a later frame, so these waits give the new scene's objects
            // time to awaken before Map.Instance is checked.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Destroy(gameObject);

            if (Maps.Map.Instance != null)
            {
                Monosingleton<InGameCamera>.Instance.PositionToMap();
            }

            InGameCamera.Enabled = true;

            if(OnLoad != null)
            {
                // The callback is not cleared after it runs; each call to the public Load replaces
                // it.
                OnLoad();
            }
        }

        /// <summary>
        /// If "LoadingGame" is opened without the public Load, the target defaults to "MainMenu".
        /// </summary>
        static string SceneName = "MainMenu";
        static void Load()
        {
            SceneManager.LoadScene("LoadingGame");
        }
        
        public static void Load(string sceneName, System.Action onLoad)
        {
            SceneName = sceneName;
            OnLoad = onLoad;
            Load();
        }
    }
}
