/*
 * Opens the string in url through Application.OpenURL when OnClick runs.
 */
using UnityEngine;

public class LinkButton : MonoBehaviour
{
    public string url;

    private void OnClick()
    {
        Application.OpenURL(this.url);
    }
}
