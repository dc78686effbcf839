/*
 * Shows a popup that asks for one line of text and passes it to a callback when Enter is pressed.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class InputDialogue : Dialogue
    {
        [SerializeField]
        private tk2dTextMesh inputLabel;
        public tk2dUITextInput input;

        event Action<string> OnFinish;

        /// <summary>
        /// Calls the callback with the text of inputLabel and then closes the dialogue.
        /// </summary>
        void Finish()
        {
            OnFinish(inputLabel.text);
            Close();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Finish();
            }
        }

        /// <summary>
        /// Loads the prefab from Resources, stores the callback, sets the prompt text in the
        /// inherited label, and focuses the input field.
        /// </summary>
        public static InputDialogue Popup(string label ,Action<string> onFinish)
        {
            var dialogue = ((GameObject)Object.Instantiate(Resources.Load("UI/Dialogues/InputDialogue"))).GetComponent<InputDialogue>();
            dialogue.OnFinish = onFinish;
            dialogue.label.text = label;
            dialogue.input.SetFocus();
            return dialogue;
        }
    }
}
