/*
 * Highlights and selects one single-player map button. The chosen scene name is kept in the static
 * NewGameClick.SinglePlayerScenename, which every button both writes and reads. A click or the
 * IsDefault flag writes it, and each frame every button checks whether its SceneName matches. A
 * match swaps the sprites and grows the button to full size. A button can also be locked until the
 * tutorial is completed.
 */
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.Scenarios.Tutorial;
using tk2dSprite = tk2dSlicedSprite;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class SinglePlayerMapSelect : MonoBehaviour
    {
        public SpriteRenderer Selected;
        public SpriteRenderer Unselected;

        public string SceneName = "Alpha map";

        public GameObject Lock;

        /// <summary>
        /// If several buttons have IsDefault set, the one whose Start runs last becomes the
        /// selection.
        /// </summary>
        public bool IsDefault = false;
        tk2dUIItem _item;

        public bool CannotBeStartedWithoutTut;
        void Start()
        {
            if (IsDefault)
            {
                NewGameClick.SinglePlayerScenename = SceneName;
            }
            _item = GetComponent<tk2dUIItem>();
            if (CannotBeStartedWithoutTut)
            {
                // Only buttons with the flag set are gated; for others the item keeps whatever
                // enabled state it had.
                _item.enabled = TutorialState.Completed;
            }
            if (Lock != null)
            {
                // The lock reflects the item's enabled state, so it also shows on a button
                // disabled for any other reason.
                Lock.gameObject.SetActive(!_item.enabled);
            }

            _item.OnClick += () =>
            {
                NewGameClick.SinglePlayerScenename = SceneName;
            };
        }

        void Update()
        {
            var isSelected = NewGameClick.SinglePlayerScenename == SceneName;

            Selected.gameObject.SetActive(isSelected);
            Unselected.gameObject.SetActive(!isSelected);

            // Unscaled time keeps the animation moving when Time.timeScale is 0. At 3 units per
            // second, shrinking from 1 to 0.85 (a distance of about 0.26 across three axes) takes
            // about 0.09 seconds.
            transform.localScale = Vector3.MoveTowards(transform.localScale, isSelected ? Vector3.one : Vector3.one * .85f, Time.unscaledDeltaTime * 3);
        }
    }
}
