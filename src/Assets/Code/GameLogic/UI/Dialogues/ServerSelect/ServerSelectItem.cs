/*
 * Is one entry in the server list. When the entry is clicked, it sets itself as the list's
 * Selected item; Start hooks this up through the tk2dUIItem click event.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues.ServerSelect
{
    public class ServerSelectItem : MonoBehaviour
    {
        public ServerList List;
        public tk2dTextMesh NAME;
        public tk2dTextMesh PLAYERS;
        public tk2dTextMesh MAP;
        public tk2dTextMesh PING;
        public tk2dSlicedSprite Background;
        public string       IP;

        void OnClick()
        {
            List.Selected = this;
        }

        void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += OnClick;
        }
    }
}
