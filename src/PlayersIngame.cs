/*
 * Shows the number of players online on this object's text mesh. It asks Steam for the count about
 * once a second and writes the count, or Error, when the call result returns.
 */
using Steamworks;
using UnityEngine;

public class PlayersIngame : MonoBehaviour
{
    private float _updateTime;
    private CallResult<NumberOfCurrentPlayers_t> m_NumberOfCurrentPlayers;

    // Use this for initialization
    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            // Created only when Steam is initialised; otherwise Update never sends a request.
            this.m_NumberOfCurrentPlayers = CallResult<NumberOfCurrentPlayers_t>.Create(this.OnNumberOfCurrentPlayers);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Uses scaled time, so polling stops while timeScale is 0.
        this._updateTime += Time.deltaTime;
        if (this._updateTime > 1f)
        {
            this._updateTime = 0;

            if (this.m_NumberOfCurrentPlayers == null)
            {
                return;
            }

            SteamAPICall_t hAPICall = SteamUserStats.GetNumberOfCurrentPlayers();
            this.m_NumberOfCurrentPlayers.Set(hAPICall);
        }
    }

    private void OnNumberOfCurrentPlayers(NumberOfCurrentPlayers_t pCallback, bool bIOFailure)
    {
        if (pCallback.m_bSuccess != 1 || bIOFailure)
        {
            this.GetComponent<tk2dTextMesh>().text = "Error";
            return;
        }

        this.GetComponent<tk2dTextMesh>().text = pCallback.m_cPlayers + " players online";
    }
}
