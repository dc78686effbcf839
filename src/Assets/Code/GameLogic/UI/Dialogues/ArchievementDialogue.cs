/*
 * Shows a pop-up for an unlocked achievement. Show instantiates the dialogue prefab from
 * Resources, then fills in the inherited label with the name, the description text and the sprite,
 * picked by its name.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    /// <summary>
    /// Pop-up for an unlocked achievement: its name, description and sprite.
    /// </summary>
    public class ArchievementDialogue : Dialogue
    {
        [SerializeField]
        private tk2dTextMesh description;
        [SerializeField]
        private tk2dBaseSprite sprite;

        public static void Show(string name, string description, string sprite)
        {
            var dialogue = ((GameObject) Instantiate(Resources.Load("UI/Dialogues/ArchievementDialogue"))).GetComponent<ArchievementDialogue>();
            dialogue.label.text = name;
            dialogue.description.text = description;
            // SetSprite picks the sprite by name.
            dialogue.sprite.SetSprite(sprite);
        }
    }
}
