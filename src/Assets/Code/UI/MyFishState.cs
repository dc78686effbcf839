/*
 * Handles the HUD's death and respawn flow and opens chat on Enter. While the player controls a
 * living entity, the respawn text is cleared. Otherwise the selected fish must be affordable, a
 * shared countdown must run out, and Space must be pressed. With a networked Player present, a
 * spawn request is sent to the server. Without one, the fish is spawned locally and the cost is
 * deducted.
 */
using Assets.Code.GameLogic.Things.Referencing;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;


using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic;
using Assets.Code.Maps;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.GameLogic.UI;
using UnityEngine;
using Assets.Code.UI.Settings;
using tk2dSprite = tk2dSlicedSprite;
using UnityEngine.SceneManagement;
using Assets.Code.Scenarios.Tutorial;
using Assets.Code.UI.Extensions;

using Assets.Code.GameLogic.UI.Settings;

using Gameplay = Assets.Code.Libaries.Generic.JsonMonoSingleton<Assets.Code.GameLogic.UI.Settings.Gameplay, Assets.Code.GameLogic.UI.Settings.Gameplay.B, Assets.Code.GameLogic.UI.Settings.Gameplay.S, Assets.Code.GameLogic.UI.Settings.Gameplay.I, Assets.Code.GameLogic.UI.Settings.Gameplay.F>;


namespace Assets.Code.UI
{
    public class MyFishState : MonoBehaviour
    {
        /// <summary>
        /// This is static, so the countdown carries over between deaths and between instances. It
        /// is only ever reduced by frame time or increased by 3 after a network request.
        /// </summary>
        public static float RespawnTimer = 5;
        public static MyFishState Instance { get; private set; }

        public tk2dTextMesh RespawnLabel;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            bool enter = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            if(enter && GameLogic.UI.Dialogues.Chat.ChatInterfaces.Instance != null)
            {
                GameLogic.UI.Dialogues.Chat.ChatInterfaces.Instance.gameObject.SetActive(true);
            }

            if(PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity != null)
            {
                RespawnLabel.text = "";
            }
            else
            {
                // With no fish selected, the label keeps whatever text it last showed.
                if (FishSelectButton.CurrentlySelectedLivingEntity == null)
                    return;

                if (FishSelectButton.CurrentlySelectedLivingEntity.Cost <= PlayerCurrency.Amount)
                {
                    // Scaled deltaTime is used here, so the countdown pauses when Time.timeScale
                    // is 0.
                    RespawnTimer -= Time.deltaTime;
                    RespawnTimer = Mathf.Clamp(RespawnTimer, 0, 9999);
                    // The cast truncates, so 4.7 seconds displays as 4.
                    RespawnLabel.text = "Respawn available in " + (int)RespawnTimer + " seconds...\nPress [Esc] to open menu.";
                    // The threshold is 0.1 rather than 0, so the prompt appears slightly before
                    // the shown number reaches zero.
                    if (RespawnTimer < .1f)
                    {
                        RespawnLabel.text = "Press [Space] if you're ready\n or press [Esc] to open menu.";
                        if (Input.GetKeyDown(KeyCode.Space))
                        {
                            if (Monosingleton<Player>.Exists)
                            {
                                // Adding 3 seconds stops the request from being resent on each
                                // Space press while the server responds. The server receives only
                                // the prefab's resource path.
                                RespawnTimer += 3;
                                Monosingleton<Player>.Instance.SendToServer(new SpawnRequestPacket(FishSelectButton.CurrentlySelectedLivingEntity.GetComponent<ResourceReference>().path));
                            }
                            else
                            {
                                // In the local path the cost is taken here and the timer is left
                                // as it is. A later death therefore goes straight to the Space
                                // prompt.
                                PlayerCurrency.Amount -= FishSelectButton.CurrentlySelectedLivingEntity.Cost;
                                // The map's NpcGenerator creates the entity, and adding a
                                // PlayerController to it makes it the player's fish.
                                var pc = Map.Instance.GetComponent<NpcGenerator>().Spawn(FishSelectButton.CurrentlySelectedLivingEntity).gameObject.AddComponent<PlayerController>();
                                var ent = pc.GetComponent<LivingEntity>();
                                // When StartFromTiny is true, the configured StartScale is used;
                                // otherwise the fish starts at its MinSize.
                                if (Gameplay.Instance[GameLogic.UI.Settings.Gameplay.B.StartFromTiny])
                                {
                                    ent.Scale = Gameplay.Instance[GameLogic.UI.Settings.Gameplay.F.StartScale];
                                }
                                else
                                {
                                    ent.Scale = ent.MinSize;
                                }

                                // The camera jumps to the spawn point at once.
                                Camera.main.transform.position = pc.transform.position;
                            }
                           
                        }
                    }
                }
                else
                {
                    RespawnLabel.text = "You don't have enough points\nto spawn with the selected fish.\n...\nPress [Esc] to open menu and select\na cheaper one.";
                }
            }
         
        }
    }
}
