using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues.ServerSelect
{
    /// <summary>
    /// The rows of the server list dialog; the selected row is highlighted.
    /// </summary>
    public class ServerList : MonoBehaviour
    {
        public Color Normal = Color.white;
        public Color Highlight = Color.yellow;

        private ServerSelectItem _selected;

        public ServerSelectItem Selected
        {
            get { return _selected; }
            set
            {
                if (_selected != null)
                {
                    _selected.Background.color = Normal;
                }
                _selected = value;
                if (_selected != null)
                {
                    _selected.Background.color = Highlight;
                }
            }
        }
    }
}
