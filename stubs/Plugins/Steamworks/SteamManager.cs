// Stands in for Steamworks.NET's sample SteamManager script: Steam is always initialised and Update runs the queued client callbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager _instance;

    // Makes the manager object (kept across scene loads) on first use, so client callbacks get run.
    public static bool Initialized
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SteamManager").AddComponent<SteamManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return true;
        }
    }

    private void Update()
    {
        CallbackQueue.Run(false);
    }
}
