/*
 * Shows a speech bubble: a tk2d text whose sliced background is sized to the text length. The
 * bubble drifts upward, turns to face the main camera, and destroys itself after TimeLeft seconds.
 * ExecuteInEditMode makes it update in the editor too.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
    [ExecuteInEditMode]
    public class Bubble : MonoBehaviour
    {
        [SerializeField]
        tk2dTextMesh text;
        [SerializeField]
        tk2dSlicedSprite SlicedSprite;
     
        public Vector3 velocity;

        public float TimeLeft = 5f;

        public string Text
        {
            get
            {
                return text.text;
            }
            set
            {
                string finalText = value;

                // Texts of 29 or more characters are cut to 29 and given "...", giving 32
                // characters.
                if (finalText.Length >= 29)
                {
                    finalText = value.Substring(0, 29) + "...";
                }

                text.text = finalText;

                // Lerp clamps its factor, so the width runs from 1 at 3 characters to 4 at 10 or
                // more. The height uses integer division by 10: 0 to 9 characters give 1, 10 to 19
                // give about 1.33, and 30 or more give 2.
                float width = Mathf.Lerp(1f, 4f, ((finalText.Length - 3) / 7f));
                float height = Mathf.Lerp(1f, 2f, (finalText.Length / 10) / 3f);
                SlicedSprite.scale = new Vector3(width, height);
            }
        }

        void LateUpdate()
        {
            // The lifetime counts unscaled time, so the bubble still expires while the game is
            // paused, even though its movement uses scaled time.
            TimeLeft -= Time.unscaledDeltaTime;
            if (TimeLeft <= 0)
                Destroy(gameObject);
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            if (Camera.main != null)
            {
                transform.localPosition += velocity * Time.deltaTime * 0.3f;

                velocity = Vector3.Lerp(velocity, Vector3.up, Time.deltaTime*3);

                transform.LookAt(Camera.main.transform, Vector3.up);
                // The target scale is clamp(0.5 + distance, 0.5, 1) × 0.5. Any bubble at least 0.5
                // units from the camera aims for 0.5, and closer ones shrink toward 0.25.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * Mathf.Clamp(0.5f + Vector3.Distance(transform.position, Camera.main.transform.position), 0.5f, 1f) * 0.5f, Time.deltaTime * 4f);
            }
        }
    }
}
