/*
 * Free-flying spectator camera. Mouse input steers a target rotation and keys move a target
 * position. Each frame the transform eases toward both using unscaled time, so slow motion does
 * not slow the camera. When no Player singleton exists, it also allows time-scale and
 * field-of-view control, and it destroys itself once spectating ends.
 */
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;
using Assets.Code.UI;
using Assets.Code.UI.Settings;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SpectateController : MonoBehaviour
{
    private Quaternion targetRotation = Quaternion.identity;
    private float speed = 5f;
    public bool SmoothPosition = true;
    private Vector3 targetPosition;
    private float FOV;

    private void Start()
    {
        targetRotation = transform.rotation;
        targetPosition = transform.position;
        // Needs a DepthOfField component on this object.
        var depthOfField = GetComponent<DepthOfField>();
        depthOfField.focalTransform = null;
        FOV = 60;
    }

    private void Update()
    {
        if (!PlaytimeMenu.STATE)
            return;
        var playerrot = Quaternion.Euler(new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0));
        var old = transform.rotation;
        targetRotation *= playerrot;
        var euler = targetRotation.eulerAngles;
        euler.z = 0;
        // Roll is eased toward zero instead of being cut, so mouse motion cannot leave the view
        // tilted.
        targetRotation = Quaternion.Lerp(targetRotation, Quaternion.Euler(euler), Time.unscaledDeltaTime);
        transform.rotation = Quaternion.Lerp(old, targetRotation, Time.unscaledDeltaTime * 3f);
        // Each move step is speed times unscaled delta, tripled while Sprint is held: 5*0.02*3 =
        // 0.3 units. Backward never sprints and works only without a Player.
        if (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Forward)))
            targetPosition += this.transform.forward * Time.unscaledDeltaTime *
                             (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint)) ? 3 : 1) * speed;
        if (Input.GetKey(KeyCode.A))
            targetPosition += this.transform.right * Time.unscaledDeltaTime *
                             (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint)) ? 3 : 1) * -speed;
        if (Input.GetKey(KeyCode.D))
            targetPosition += this.transform.right * Time.unscaledDeltaTime *
                             (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Sprint)) ? 3 : 1) * speed;
        if (Input.GetKey((KeyCode)Monosingleton<Controls>.Instance.Get(Controls.Setting.Backward)) &&
            !Monosingleton<Player>.Exists)
            targetPosition += this.transform.forward * -1 * Time.unscaledDeltaTime * speed;
        if (Input.GetKeyDown(KeyCode.F2))
            SmoothPosition = !SmoothPosition;
        if (!Monosingleton<Player>.Exists)
        {
            // Plus subtracts 0.15 and Minus adds 0.15, both clamped to the range 0.05 to 1.
            if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
                Time.timeScale = Mathf.Clamp(Time.timeScale - 0.15f, 0.05f, 1);
            if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
                Time.timeScale = Mathf.Clamp(Time.timeScale + 0.15f, 0.05f, 1);
            FOV += Input.mouseScrollDelta.y;
            FOV = Mathf.Clamp(FOV, 35,110);
            var cam = GetComponent<Camera>();
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, FOV, Time.unscaledDeltaTime * 3f);
        }
        // With smoothing off the factor is 1, so the camera snaps to the target position.
        transform.position = Vector3.Lerp(transform.position, targetPosition, SmoothPosition ? Time.unscaledDeltaTime : 1f);
        if (!SpectateButton.IsSpectating)
            Destroy(this);
    }
}
