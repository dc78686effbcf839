/*
 * Returns to the main menu. It loads the menu scene, destroys the in-game camera, and adds an
 * AudioListener to the UI camera so that sound still has a listener.
 */
using Assets.Code.Generic;
using Assets.Code.UI;
using Object = UnityEngine.Object;
using SceneManagement = UnityEngine.SceneManagement.SceneManager;
using UnityEngine;
using Assets.Code.GameLogic;

public class BackToMenu : MonoBehaviour
{
    void Click() {
        SceneManagement.LoadScene("MainMenu");
        Object.Destroy(Monosingleton<InGameCamera>.Instance.gameObject);
        Monosingleton<UICamera>.Instance.gameObject.AddComponent<AudioListener>();
    }
}
