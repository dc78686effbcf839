/*
 * Switches the player into spectating. It sets the shared flag, turns on the playtime menu, and
 * makes sure the camera has a spectator controller. Any fish the player still controls is then
 * destroyed.
 */
using Assets.Code.GameLogic.Net;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;
using Assets.Code.Libaries.Generic;
using Assets.Code.UI;


public class SpectateButton : MonoBehaviour
{
    /// <summary>
    /// The flag starts true, so spectating is the state before any fish is controlled.
    /// </summary>
    public static bool IsSpectating = true;

    void CLick()
    {
        IsSpectating = true;
        Assets.Code.UI.PlaytimeMenu.Instance.Turn(true);
        // The camera's spectator controller removes itself once spectating ends, so it is put back.
        if (Assets.Code.GameLogic.InGameCamera.Instance.GetComponent<SpectateController>() == null)
        {
            Assets.Code.GameLogic.InGameCamera.Instance.gameObject.AddComponent<SpectateController>();
        }

        if (Assets.Code.PlayerController.Instance != null && Assets.Code.PlayerController.Instance.CurrentLivingEntity != null)
        {
            // The entity is dealt 1e9 damage attributed to itself.
            Assets.Code.PlayerController.Instance.CurrentLivingEntity.TakeDamage(1e9f, Assets.Code.PlayerController.Instance.CurrentLivingEntity);
        }
    }
}
