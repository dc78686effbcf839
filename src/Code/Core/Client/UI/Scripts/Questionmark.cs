using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// Question mark beside an ability: holds the title, text and icon of its tooltip.
    /// </summary>
    public class Questionmark : MonoBehaviour
    {
        public string title;
        public string text;
        public Texture2D icon;
    }
}
