using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// Picture slot of the interface (ability icons). It holds its texture; the renderer on the
    /// object is shown only while there is a texture.
    /// </summary>
    public class Icon : MonoBehaviour
    {
        private Texture2D _texture;

        public Texture2D Texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                var renderer = GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.enabled = value != null;
                }
            }
        }
    }
}
