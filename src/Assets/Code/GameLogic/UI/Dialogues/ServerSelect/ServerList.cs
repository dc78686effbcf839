using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.UI.Server;
using Steamworks;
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

        /// <summary>
        /// Connects to the selected row's server on the TCP port setting and logs in once connected;
        /// the server's answer closes the dialogues. Nothing happens until a row is picked. Player.Connect
        /// may report at once, so the handlers come first.
        /// </summary>
        void Join()
        {
            if (Selected == null)
            {
                return;
            }
            Player.Instance.OnConnect += () => Player.Instance.SendToServer(new LoginPacket
            {
                Username = SteamFriends.GetPersonaName(),
                Version = AutoSerializedAsset<GameConfig>.Asset.Version,
                ID = SteamUser.GetSteamID().m_SteamID
            });
            Player.Instance.OnFailedToConnect += () =>
            {
                Player.Instance.CurrentConnectionDialogue = Dialogue.ShowOk("Could not connect to " + Selected.IP);
                Destroy(Player.Instance.gameObject);
            };
            Player.Connect(Selected.IP, (ushort)ServerSettings.Instance[ServerSettings.I.TCP_PORT]);
            Player.Instance.CurrentConnectionDialogue = Dialogue.ShowWait("Connecting...");
        }
    }
}
