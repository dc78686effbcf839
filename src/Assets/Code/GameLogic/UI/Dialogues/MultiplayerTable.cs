/*
 * Shows the multiplayer score table, which stays open only while Tab is held. Each time the table
 * is enabled it resets its scroll and rebuilds one row per entry in Packet by cloning the hidden
 * Example row. The mouse wheel moves the rows up or down, eased a little each frame. The row whose
 * name matches the local Steam persona name shows its highlight sprite.
 */
using Assets.Code.Generic;
using Steamworks;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class MultiplayerTable : Monosingleton<MultiplayerTable>
    {
        public MultiplayerTableUnit Example;
        public Transform            container;
        private float               scroll;

        /// <summary>
        /// Player states the table is built from; Refresh reads it only from OnEnable, so a new
        /// value appears the next time the table opens.
        /// </summary>
        public PlayerTablePacket Packet { get; set; }

        private void Update()
        {
            if (!Application.isPlaying) return;

            if (!Input.GetKey(KeyCode.Tab))
                gameObject.SetActive(false);

            // Each wheel step adds 2 to the scroll offset.
            scroll += Input.mouseScrollDelta.y * 2f;

            container.transform.localPosition = Vector3.Lerp(container.transform.localPosition, Vector3.up * scroll, Time.deltaTime * 5f);
        }
        /// <summary>
        /// Removes every row except the template, then adds one row per state, each 1.1 units lower
        /// than the one before.
        /// </summary>
        private void Refresh()
        {
            // Remove
            for (int i = 0; i < container.childCount; i++)
            {
                var child = container.GetChild(i).gameObject;
                if (child != Example.gameObject)
                {
                    // Destroy does not take effect until the end of the frame, so childCount and
                    // the child indexes stay the same during this loop.
                    Destroy(child);
                }
            }
            float offset = 0;
            if (Packet != null)
            {
                foreach (var state in Packet.States)
                {
                    var     element = Instantiate(Example.gameObject).GetComponent<MultiplayerTableUnit>();
                    element.Name.text = state.name;
                    element.Fish.text = state.fish;
                    element.KDA.text = state.kd;
                    element.Coins.text = "" + state.coins;
                    // A level of 0 or less is shown as "-", so 0 becomes "-" and 7 becomes "7".
                    element.Level.text = state.level <= 0 ? "-" : "" + state.level;
                    element.Ping.text = "" + state.ping;
                    element.gameObject.SetActive(true);
                    element.transform.parent        = Example.transform.parent;
                    // Offset grows by 1.1 for each row, so the third row sits 2.2 units below the
                    // template.
                    element.transform.localPosition = Example.transform.localPosition + Vector3.down * offset;

                    // Marks the row of the local player by comparing names with the Steam persona
                    // name.
                    if (state.name.Equals(SteamFriends.GetPersonaName()))
                    {
                        element.sprite.gameObject.SetActive(true);
                    }
                    
                    offset += 1.1f;
                }
            }
        }

        private void OnEnable()
        {
            // Scrolling starts again from the top each time the table is opened.
            scroll = 0;
            container.transform.localPosition = Vector3.zero;
            Example.gameObject.SetActive(false);
            Refresh();

        }
    }
}
