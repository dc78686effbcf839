using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// In-game menu (creature choice, spectate, resume, leave). STATE is true while playing with the
    /// menu hidden and false while the menu is open; Escape switches between the two.
    /// </summary>
    public class PlaytimeMenu : MonoBehaviour
    {
        public static PlaytimeMenu Instance;
        public static bool STATE;

        void Awake()
        {
            Instance = this;
            // A map starts with the menu open, since no creature has been chosen yet.
            Turn(false);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Turn(!STATE);
            }
        }

        /// <summary>
        /// true hides the menu and gives the controls to the game, false shows the menu with the
        /// cursor.
        /// </summary>
        public void Turn(bool value)
        {
            STATE = value;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(!value);
            }
            Cursor.visible = !value;
        }
    }
}
