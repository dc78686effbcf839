/*
 * Handlers for menu buttons: the server list, create and settings dialogues, saving the
 * ServerSettings singleton to file, quitting, returning to the main menu and starting a hosted
 * game.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;

using UnityEngine;

public class MiscButton : MonoBehaviour 
{
    private void OpenOnlineServerList()
    {
        Dialogue.ShowServerList();
    }

    private void OpenServerCreator()
    {
        Dialogue.ShowCreateDialogue();
    }

    private void ShowServerSettings()
    {
        Dialogue.ShowServerSettings();
    }

    private void SaveServerSettings()
    {
        JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance.SaveToFile();
    }

    private void ExitToDesktop()
    {
        Application.Quit();
    }

    private void OpenMainMenu()
    {
        // Reset before loading so the main menu runs at normal speed whatever scale was set.
        Time.timeScale = 1;

        LoadingScreen.Load("MainMenu", () =>
        {
            if (Player.Exists)
            {
                Destroy(Player.Instance.gameObject);
            }

            if (Assets.Code.GameLogic.Net.Server.Active)
            {
                Destroy(Assets.Code.GameLogic.Net.Server.Instance.gameObject);
            }
        });
    }

    private void StartNewServer()
    {
        Dialogue.CloseAll();

        // Saved before loading, so the file holds the map and the other settings the server starts
        // with.
        JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance.SaveToFile();

        LoadingScreen.Load(JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.S.Map], () =>
        {
            if (UICamera.Instance.GetComponent<AudioListener>() != null)
            {
                Destroy(UICamera.Instance.GetComponent<AudioListener>());
            }

            // Runs only once the map has loaded: the Server component goes onto the map object and
            // the settings button is shown.
            Map.Instance.gameObject.AddComponent<Assets.Code.GameLogic.Net.Server>();
            ServerSettingsButton.Instance.gameObject.SetActive(true);
        });
    }
}
