using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// Main-menu button that opens its panel in the middle of the screen. One middle panel is open
    /// at a time; the static state lets the rest of the menu step aside while it is open.
    /// </summary>
    [RequireComponent(typeof(tk2dUIItem))]
    public class Button : MonoBehaviour
    {
        public static bool MiddlePanelOpened;
        public static GameObject MiddlePanel;

        public GameObject Panel;

        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += Click;
        }

        /// <summary>
        /// Opens this button's panel and closes the previous one; a second click closes it again.
        /// </summary>
        void Click()
        {
            bool open = MiddlePanel != Panel || !Panel.activeSelf;
            if (MiddlePanel != null)
            {
                MiddlePanel.SetActive(false);
            }
            MiddlePanel = Panel;
            Panel.SetActive(open);
            MiddlePanelOpened = open;
        }

        void Update()
        {
            // A panel may also be closed from inside, e.g. by its own close button.
            if (MiddlePanel == Panel)
            {
                MiddlePanelOpened = Panel.activeSelf;
            }
        }

        void OnDestroy()
        {
            // Leaving the menu scene leaves no panel open.
            MiddlePanelOpened = false;
        }
    }
}
