using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// Question mark beside an ability: a click opens its title and text in a dialog. Disabled, it
    /// answers no clicks.
    /// </summary>
    [RequireComponent(typeof(tk2dUIItem))]
    public class Questionmark : MonoBehaviour
    {
        public string title;
        public string text;
        public Texture2D icon;

        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += Click;
        }

        void Click()
        {
            if (enabled)
            {
                Dialogue.ShowOk(title + "\n" + text);
            }
        }
    }
}
