/*
 * Runs the in-game chat panel, which is hidden at start and closes itself each frame when there is
 * neither a server nor a connected player, or when the playtime menu exists with its state off.
 * While it is open, Enter sends the typed text and then hides the panel, and mouse-wheel input
 * scrolls the message list. On a client the text goes to the server as a ClientChatPacket; on a
 * host it is spoken directly by the locally controlled entity. AddMessage puts each new line at
 * the bottom and pushes older lines up.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using Assets.Code.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.GameLogic.UI.Dialogues.Chat
{
    public class ChatInterfaces : MonoBehaviour
    {
        public tk2dTextMesh                Example;
        public tk2dUITextInput             TextInput;
        /// <summary>
        /// Local position of the message container when not scrolled; the scroll offset is measured
        /// from here.
        /// </summary>
        private Vector3                    _defaultContainerLocalPos;
        public  Transform                  container;
        /// <summary>
        /// Scroll amount in container units, kept between 0 and 100 by Update.
        /// </summary>
        private float                      scroll;

        public static ChatInterfaces Instance { get; private set; }
        /// <summary>
        /// Mirrors whether the panel is enabled, so other code can read it without a reference to
        /// the instance.
        /// </summary>
        public static bool           Active   { get; private set; }

        private void Awake()
        {
            Instance = this;
            // Captured before OnEnable and any scrolling so OnEnable can reset the list to this rest
            // position.
            _defaultContainerLocalPos = container.localPosition;
        }

        private void Start()
        {
            // Awake has already set Instance, so the panel stays reachable through it while
            // hidden.
            gameObject.SetActive(false);
            // Example is only a template that AddMessage clones, so it must never show itself.
            Example.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            Active = true;
            scroll = 0;
            container.transform.localPosition = _defaultContainerLocalPos;
        }

        private void OnDisable()
        {
            Active = false;
        }

        private void Update()
        {
            if (!Application.isPlaying) return;

            // Without a server or a player there is nowhere to send chat, so the panel closes.
            if (!Net.Server.Active && !Player.Exists)
            {
                gameObject.SetActive(false);
            }

            if (PlaytimeMenu.Instance != null)
            {
                if (!PlaytimeMenu.STATE)
                    gameObject.SetActive(false);
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // Empty input sends nothing, but the steps after this block still clear, deselect
                // and hide the panel.
                if (!string.IsNullOrEmpty(TextInput.Text))
                {
                    // A connected client sends the text to the server instead of speaking it
                    // locally.
                    if (Player.Exists)
                    {
                        var packet = new ClientChatPacket ( )
                        {
                            message = TextInput.Text
                        };
                        Player.Instance.SendToServer(packet);
                    }
                    else if (Net.Server.Active)
                    {
                        if (PlayerController.Instance != null)
                        {
                            if (PlayerController.Instance.CurrentLivingEntity != null)
                            {
                                PlayerController.Instance.CurrentLivingEntity.SayMessage(TextInput.Text);
                            }
                        }
                    }
                }
                // Runs after every Enter, sent or not, so the next time the panel opens it starts
                // empty.
                TextInput.Text = string.Empty;
                TextInput.InputDeselected();
                gameObject.SetActive(false);
            }
            else
            {
                // Focus is taken again on every frame that has no Enter, so typing always reaches
                // the chat input.
                TextInput.SetFocus();
                // Each wheel step is doubled: a delta of 1 adds 2, and Clamp stops the total at 0
                // and 100.
                scroll += Input.mouseScrollDelta.y * 2;
                scroll  = Mathf.Clamp(scroll, 0, 100f);
                // Moves only part of the way each frame: at 60 fps the factor is about 5/60, so
                // the list eases toward its target instead of jumping.
                container.transform.localPosition = Vector3.Lerp(
                    container.transform.localPosition,
                    _defaultContainerLocalPos - Vector3.up * scroll, Time.deltaTime * 5f
                    );
            }
        }

        /// <summary>
        /// Clones the template as a new line, puts it first among the container's children at a
        /// fixed bottom position, then moves every other message up by the new line's height.
        /// </summary>
        public void AddMessage(string message)
        {
            var text = Object.Instantiate(Example.gameObject).GetComponent<tk2dTextMesh>();
            text.transform.parent = container;
            text.transform.SetSiblingIndex(0);
            text.transform.localPosition = new Vector3(-9, 2.3656f, 0);
            text.text                    = message;
            text.gameObject.SetActive(true);
            // Builds the mesh right away so the renderer bounds read next match the new text
            // rather than the template's.
            text.ForceBuild();
            var bounds = text.GetComponent<MeshRenderer>().bounds;
            for (int i = 0; i < container.childCount; i++)
            {
                var t = container.GetChild(i).GetComponent<tk2dTextMesh>();
                if(t != null && t != Example && t != text)
                {
                    // Lines whose sibling index is above 20 are destroyed, which bounds how many
                    // old messages are kept.
                    if (t.transform.GetSiblingIndex() > 20)
                        Object.Destroy(t.gameObject);
                    t.transform.localPosition += bounds.size.y * Vector3.up;
                }
            }
        }
    }
}
