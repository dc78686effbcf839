/*
 * Shrinks toward nothing while the middle panel is open and grows back afterwards. It uses
 * unscaled time at 3 units per second.
 */
using Assets.Code.UI;
using UnityEngine;

public class EarlyAccessPopup : MonoBehaviour
{
    private void Update()
    {
        if (Button.MiddlePanelOpened)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.unscaledDeltaTime*3f);
        }
        else
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.unscaledDeltaTime*3f);
        }
    }
}
