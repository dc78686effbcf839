using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// Picture slot of the interface (ability icons).
    /// </summary>
    public class Icon : MonoBehaviour
    {
        public Texture2D Texture { get; set; }
    }
}
