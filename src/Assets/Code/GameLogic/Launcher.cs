/*
 * Starts the game by loading a map chosen from the command line and then applying one-time
 * settings migrations. By default the main menu loads. An argument beginning with "-server"
 * switches to the map named in ServerSettings and adds an action that removes the UI camera's
 * AudioListener, attaches a Server to the map and shows the server settings button. Each migration
 * block is gated by its own PlayerPrefs flag.
 */
using System;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using UnityEngine;
using Settings = Assets.Code.GameLogic.UI.Settings;
using AudioListener = UnityEngine.AudioListener;
using AudioSettings = UnityEngine.AudioSettings;
using Component = UnityEngine.Component;
using Screen = UnityEngine.Screen;



// ReSharper disable once CheckNamespace
namespace Assets.Code.GameLogic
{
    public class Launcher : MonoBehaviour
    {
        private static Action dv;
        void Start()
        {
            string map = "MainMenu";
            Action action = null;
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (arg.StartsWith("-server"))
                {
                    map = ServerSettings.Instance[ServerSettings.S.Map];
                    // This action is passed to LoadingScreen.Load and uses Map.Instance, so it
                    // depends on the loaded map being present.
                    action = () => { if (UICamera.Instance.GetComponent<AudioListener>() != null) Destroy(UICamera.Instance.GetComponent<AudioListener>()); Map.Instance.gameObject.AddComponent<Server>(); ServerSettingsButton.Instance.gameObject.SetActive(true); };
                }

            }
            


            LoadingScreen.Load(map, action);



            // FIx seetings 4.11;
            if (PlayerPrefs.GetInt("patch-4.11") == 0)
            {
                // GetInt returns 0 for a missing key, so a fresh install runs this block. The flag
                // is saved before the settings change, which means the block runs only once per
                // PlayerPrefs store.
                PlayerPrefs.SetInt("patch-4.11",1);
                PlayerPrefs.Save();
                Settings.Graphics.LODDistance = 1f;
                
                Settings.Graphics.Quality = 3;
                Settings.Graphics.Set(Settings.Graphics.Setting.BLOOM,1f);
                Settings.Graphics.Set(Settings.Graphics.Setting.OCCULUSION,1f);
                Code.UI.Settings.Controls.Instance.Set(Code.UI.Settings.Controls.Setting.Action2,KeyCode.E);
                PlayerPrefs.Save();
            }

            // 5.0
            if (PlayerPrefs.GetInt("patch-5.0") == 0)
            {
                // Same one-time gate, using its own key. It resets the game mode and difficulty
                // independently of the block above.
                PlayerPrefs.SetInt("patch-5.0", 1);
                PlayerPrefs.Save();

                Settings.Gameplay.Instance.GameMode = Settings.Gameplay.Mode.Deathmatch;
                Settings.Gameplay.Instance.Difficulty = Settings.Gameplay.Difficult.Normal;
                

  

            }
            
        }

    }

}
