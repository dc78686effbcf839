using System.Collections;
using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// Spawns the floating numbers and notices of the player's fish (growth, damage, experience,
    /// levels) and flashes the blood overlay when the fish is hurt.
    /// </summary>
    public class BonusROOT : MonoBehaviour
    {
        public static BonusROOT Instance;

        private GameObject _label;
        private tk2dBaseSprite _blood;
        private IEnumerator _bloodFade;

        void Awake()
        {
            Instance = this;
            _label = (GameObject)Resources.Load("UI/BonusLabel");
            _blood = ((GameObject)Instantiate(Resources.Load("UI/Blood"), transform.position, Quaternion.identity)).GetComponent<tk2dBaseSprite>();
            _blood.transform.parent = transform;
            SetBlood(0f);
        }

        /// <summary>
        /// A notice that rises from the middle of this root.
        /// </summary>
        public void Show(Color color, string text)
        {
            Spawn(color, text, transform.position, transform.position + Vector3.up);
        }

        /// <summary>
        /// A number at a thing in the world: on the thing itself (onThing, e.g. the damage dealt to
        /// it), or on the player's fish, pushed away from the thing (e.g. damage taken from it).
        /// </summary>
        public void Show(Color color, string text, ActiveThing thing, bool onThing)
        {
            if (thing == null)
            {
                Show(color, text);
                return;
            }

            ActiveThing at = onThing ? thing : PlayerController.Instance.CurrentLivingEntity;
            Vector3 start = at.transform.position + Vector3.up * at.Scale;
            Vector3 away = onThing ? Vector3.up : (at.transform.position - thing.transform.position).normalized + Vector3.up;
            BonusLabel label = Spawn(color, text, start, start + away * at.Scale);
            label.Scale = at.Scale;
        }

        /// <summary>
        /// A notice at a given position that rises one unit; scale multiplies its size and time
        /// lengthens its flight.
        /// </summary>
        public void Show(Color color, string text, Vector3 position, float scale, float time)
        {
            BonusLabel label = Spawn(color, text, position, position + Vector3.up);
            label.Scale = scale;
            label.Time = time;
        }

        public void ShowBlood()
        {
            // A new hit restarts the fade from full red.
            if (_bloodFade != null)
            {
                StopCoroutine(_bloodFade);
            }
            _bloodFade = Ease._Vector3(Vector3.one, Vector3.zero, 0.5f, EaseType.InOut, v => SetBlood(v.x));
            StartCoroutine(_bloodFade);
        }

        private void SetBlood(float alpha)
        {
            Color color = _blood.color;
            color.a = alpha;
            _blood.color = color;
        }

        private BonusLabel Spawn(Color color, string text, Vector3 position, Vector3 target)
        {
            BonusLabel label = ((GameObject)Instantiate(_label, position, Quaternion.identity)).GetComponent<BonusLabel>();
            label.Color = color;
            label.Text = text;
            label.Target = target;
            return label;
        }
    }
}
