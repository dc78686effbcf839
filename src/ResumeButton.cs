/*
 * Resume turns the playtime menu through PlaytimeMenu.Instance.Turn(true).
 */
using Assets.Code.UI;
using UnityEngine;

public class ResumeButton : MonoBehaviour
{
    private void Resume()
    {
        PlaytimeMenu.Instance.Turn(true);
    }
}
