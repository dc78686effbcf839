/*
 * Makes a set of tabs in which only one child panel is open at a time. The currently open tab is
 * held in a shared static, and its setter hides the old panel before showing the new one.
 */
using Assets.Code.GameLogic.UI.Extensions;
using tk2dSprite = tk2dSlicedSprite;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    [RequireComponent(typeof(tk2dUIItem))]
    public class Tab : MonoBehaviour
    {
        public GameObject Child;
        /// <summary>
        /// This is shared across every Tab instance, so all tabs act as one group.
        /// </summary>
        private static Tab _currentlyOpened;
        public static Tab CurrentlyOpened
        {
            get
            {
                return _currentlyOpened;
            }
            private set
            {
                // Setting the same tab again does nothing, so clicking the open tab leaves its
                // panel as it is.
                if (_currentlyOpened != value)
                {
                    if (_currentlyOpened != null)
                    {
                        _currentlyOpened.Child.gameObject.SetActive(false);
                    }
                    _currentlyOpened = value;
                    value.Child.SetActive(true);
                }
            }
        }

        void Start()
        {
            // A tab whose panel starts active claims the open slot. If several start active, the
            // last Start to run wins and the others are hidden.
            if (Child.activeSelf)
            {
                CurrentlyOpened = this;
            }
            GetComponent<tk2dUIItem>().OnClick += () =>
            {
                CurrentlyOpened = this;
            };
        }
    }
}
