using Assets.Code.Generic;
using Steamworks;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    /// <summary>
    /// Tab scoreboard: visible only while Tab is held, rebuilt from the latest Packet each time it
    /// opens.
    /// </summary>
    public class MultiplayerTable : Monosingleton<MultiplayerTable>
    {
        public MultiplayerTableUnit Example;
        public Transform            container;
        private float               scroll;

        public PlayerTablePacket Packet { get; set; }

        private void Update()
        {
            if (!Application.isPlaying) return;

            // Releasing Tab hides the table; the next press reactivates it and OnEnable rebuilds
            // the rows.
            if (!Input.GetKey(KeyCode.Tab))
                gameObject.SetActive(false);

            // Scroll here is not clamped, unlike the chat box.
            scroll += Input.mouseScrollDelta.y * 2f;

            container.transform.localPosition = Vector3.Lerp(container.transform.localPosition, Vector3.up * scroll, Time.deltaTime * 5f);
        }
        /// <summary>
        /// Clears old rows, then lays out one row per player state, 1.1 units apart downwards.
        /// </summary>
        private void Refresh()
        {
            // Remove
            for (int i = 0; i < container.childCount; i++)
            {
                var child = container.GetChild(i).gameObject;
                if (child != Example.gameObject)
                {
                    // Destroy is deferred, so childCount does not change during this loop.
                    Destroy(child);
                }
            }
            float c = 0;
            if (Packet != null)
            {
                foreach (var p in Packet.States)
                {
                    var     element = Instantiate(Example.gameObject).GetComponent<MultiplayerTableUnit>();
                    element.Name.text = p.name;
                    element.Fish.text = p.fish;
                    element.KDA.text = p.kd;
                    element.Coins.text = "" + p.coins;
                    // A level of zero or below is shown as "-".
                    element.Level.text = p.level <= 0 ? "-" : "" + p.level;
                    element.Ping.text = "" + p.ping;
                    element.gameObject.SetActive(true);
                    element.transform.parent        = Example.transform.parent;
                    element.transform.localPosition = Example.transform.localPosition + Vector3.down * c;

                    // The local player's row is highlighted by matching the Steam persona name, so
                    // players sharing that name are all highlighted.
                    if (p.name.Equals(SteamFriends.GetPersonaName()))
                    {
                        element.sprite.gameObject.SetActive(true);
                    }
                    
                    c += 1.1f;
                }
            }
        }

        private void OnEnable()
        {
            scroll = 0;
            container.transform.localPosition = Vector3.zero;
            // The template row stays hidden; only its clones are shown.
            Example.gameObject.SetActive(false);
            Refresh();

        }
    }
}
