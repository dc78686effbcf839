/*
 * Shows a tutorial popup with a title and a text. Pressing Space closes it. The time scale saved
 * in Start is put back when the popup is destroyed.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class TutorialDialogue : Dialogue
    {
        public tk2dTextMesh Title;

        /// <summary>
        /// Loads the prefab from Resources and fills the title and the inherited body label.
        /// </summary>
        public static Dialogue ShowTutorial(string title, string text)
        {
            var dialogue = ((GameObject) Object.Instantiate(Resources.Load("UI/Dialogues/TutorialDialogue"))).GetComponent<TutorialDialogue>();
            dialogue.Title.text = title;
            dialogue.label.text = text;
            return dialogue;
        }

        private float OriginalTime;

        /// <summary>
        /// Does not call base.Start, so this dialogue skips the scale-in animation from Dialogue.
        /// </summary>
        protected override void Start()
        {
            OriginalTime = Time.timeScale;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Close();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Put back after base.OnDestroy has run any OnClose handler, so a time scale that
            // handler sets is overwritten here.
            Time.timeScale = OriginalTime;
        }
    }
}
