using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.Scenarios.Tutorial
{
    /// <summary>
    /// Progress through the tutorial, kept in PlayerPrefs. Each step is a tutorial dialogue; closing
    /// one shows the next, and closing the last marks the tutorial completed.
    /// </summary>
    public static class TutorialState
    {
        // {0} forward, {1} sprint, {2} eat, {3} bite, {4} ability key.
        private static readonly string[,] Steps =
        {
            { "Swimming", "Hold [{0}] to swim and move the mouse to turn.\nHold [{1}] to sprint." },
            { "Eating", "Hold [{2}] near smaller food to eat it.\nEating makes you grow." },
            { "Fighting", "Hold [{3}] to bite.\nKeep away from bigger fish." },
            { "Abilities", "Press [{4}] to use your ability once it is ready.\nPress [Esc] to choose another fish." },
        };

        public static bool Completed
        {
            get { return PlayerPrefs.GetInt("Tutorial.Completed") == 1; }
        }

        /// <summary>
        /// Shows the first step not yet closed; after a completed run it starts again from the
        /// first step.
        /// </summary>
        public static void ContinueTutorial()
        {
            int step = PlayerPrefs.GetInt("Tutorial.Step");
            string text = string.Format(Steps[step, 1], Key(Controls.Setting.Forward), Key(Controls.Setting.Sprint),
                Key(Controls.Setting.Action0), Key(Controls.Setting.Action1), Key(Controls.Setting.Action2));
            TutorialDialogue.ShowTutorial(Steps[step, 0], text).OnClose = () =>
            {
                bool last = step == Steps.GetLength(0) - 1;
                PlayerPrefs.SetInt("Tutorial.Step", last ? 0 : step + 1);
                if (last)
                {
                    PlayerPrefs.SetInt("Tutorial.Completed", 1);
                }
                PlayerPrefs.Save();
                if (!last)
                {
                    ContinueTutorial();
                }
            };
        }

        private static string Key(Controls.Setting setting)
        {
            return ((KeyCode)Controls.Instance.Get(setting)).ToString();
        }
    }
}
