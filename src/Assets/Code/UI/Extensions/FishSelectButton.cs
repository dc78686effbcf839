/*
 * Is one selectable fish button. Start subscribes OnClick to the tk2dUIItem, and a click passes
 * this button to its Filter, so Filter must be set before the first click.
 * CurrentlySelectedLivingEntity is static and so is shared by every button.
 */
using UnityEngine;

namespace Assets.Code.UI.Extensions
{

    public class FishSelectButton : MonoBehaviour
    {
        public Animation    Animation;
        public LivingEntity ThisLivingEntity;
        public tk2dTextMesh Text;
        public tk2dSlicedSprite backGround;
        public tk2dSprite LockedSprite;

        public static LivingEntity CurrentlySelectedLivingEntity { get; set; }
        public FishSelectFilterButton Filter { get; set; }

        private void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += OnClick;
        }

        /// <summary>
        /// Animations run at 2 divided by timeScale, so they look the same speed when the game is
        /// slowed; a timeScale of 0 keeps the speed at 2.
        /// </summary>
        void OnEnable()
        {
            if (Animation != null)
            {
                if (Animation["Swim"] != null)
                {
                    Animation["Swim"].speed = Time.timeScale > 0 ? 2 / Time.timeScale : 2;
                }
                if (Animation["Idle"] != null)
                {
                    Animation["Idle"].speed = Time.timeScale > 0 ? 2 / Time.timeScale : 2;
                }
            }
        }

        void OnHoverOff()
        {
        }

        void OnHoverOn()
        {
        }

        void OnClick()
        {
            Filter.OnClicked(this);
        }
        void Update()
        {
        }
    }
}
