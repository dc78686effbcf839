/*
 * Runs Steam account checks once in Start and logs each result. It requests an auth session ticket
 * for the local user and, when the ticket is usable, begins an auth session with it against the
 * user's own Steam ID. It then asks Steam whether that user owns the running app. A result of no
 * licence or no authorisation shows a fatal dialogue; any other result lets play continue. Update
 * does nothing.
 */
namespace Assets.Code.GameLogic.UI.Extensions
{
    using Steamworks;
    using UnityEngine;

    public class OnlineState : MonoBehaviour
    {
        private float _updateTime;
        // Use this for initialization
        private void Start()
        {
            byte[] ticket = new byte[512];
            uint length;
            HAuthTicket ticket1 = SteamUser.GetAuthSessionTicket(ticket, 512, out length);
            Debug.Log("SteamUser.GetAuthSessionTicket(Ticket, 64, out pcbTicket) - " + ticket1 + " -- " + length);
            SteamUser.EndAuthSession(SteamUser.GetSteamID());

            // Only the first length bytes of the buffer hold the ticket, so an invalid handle or a
            // zero length skips BeginAuthSession.
            if (ticket1 != HAuthTicket.Invalid && length != 0)
            {
                EBeginAuthSessionResult result = SteamUser.BeginAuthSession(ticket, (int)length, SteamUser.GetSteamID());
                Debug.Log("SteamUser.BeginAuthSession(m_Ticket, " + (int)length + ", " + SteamUser.GetSteamID() + ") - " + result);
            }
            else
            {
                Debug.Log("Call GetAuthSessionTicket first!");
            }

            EUserHasLicenseForAppResult licenseForApp = SteamUser.UserHasLicenseForApp(SteamUser.GetSteamID(), SteamUtils.GetAppID());

            SteamUser.EndAuthSession(SteamUser.GetSteamID());

            if (licenseForApp == EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense)
            {
                Dialogue.ShowFatal("You don't have rights to play this game");
            }

            if (licenseForApp == EUserHasLicenseForAppResult.k_EUserHasLicenseResultNoAuth)
            {
                Dialogue.ShowFatal("Could not authorize you with Steam servers.");
            }
        }

        // Update is called once per frame
        private void Update()
        {
        }
    }
}
