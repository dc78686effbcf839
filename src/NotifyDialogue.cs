/*
 * Shows a short notification that closes itself after 1.5 seconds. Only one can be open: showing a
 * new one closes the one before.
 */
using System.Collections;
using UnityEngine;
using Assets.Code.Generic;

public class NotifyDialogue : Dialogue
{
    public static NotifyDialogue last;

    public static NotifyDialogue ShowNotify(string text)
    {
        if (last != null)
        {
            last.Close();
        }

        NotifyDialogue dialogue = ((GameObject) Instantiate(Resources.Load("UI/Dialogues/NotifyDialogue"))).GetComponent<NotifyDialogue>();
        dialogue.label.text = text;
        last = dialogue;
        // WaitForSeconds counts scaled time, so how long the notification stays depends on
        // Time.timeScale.
        dialogue.StartCoroutine(dialogue.CloseLater(1.5f));
        return dialogue;
    }

    IEnumerator CloseLater(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }
}
