/*
 * Drives the in-game camera every frame. From the camera's height it derives a factor that sets
 * the sun intensity, fog colour and water depth colour of the current Map. Fog density and start
 * distance come from the graphics FogDistance setting, the map's FogDensity and FogReduce. The
 * image effects are switched from the graphics settings at Start and again whenever
 * Settings.Graphics.OnChange fires while the camera is enabled.
 */
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Generic;
using Assets.Code.Maps;
using UnityEngine;
using Settings = Assets.Code.GameLogic.UI.Settings;

// ReSharper disable once CheckNamespace
namespace Assets.Code.GameLogic
{
    public class InGameCamera : Monosingleton<InGameCamera>
    {

        public Material waterMaterial;

        private static bool _enabled = true;

        /// <summary>
        /// The static flag outlives any instance, so a value set before the camera exists is
        /// applied in Start.
        /// </summary>
        public static bool Enabled {get {return _enabled;} set { _enabled = value; if (Exists) Instance.gameObject.SetActive(value); }} 

        public float FogReduce { get; set; }

        void Start()
        {
            gameObject.SetActive(Enabled);
            
            RefreshSettings();
            foreach (var particles in GetComponentsInChildren<ParticleSystem>())
                particles.Play();
        }

        void Update()
        {
            if (!Application.isPlaying)
                return;

          
            if (Map.Instance == null)
                return;

            // Height factor: y = -33 gives 1.15 - 13/20 = 0.5, so the sun gets 1.05. Both Lerp
            // calls clamp, so at y of -23 or above the factor is at least 1 and every blend is at
            // its upper end.
            var h = 1.15f + (20f + transform.position.y) / 20f;
          
          

            Map.Instance.Sun.intensity = Mathf.Lerp(0.8f, 1.3f, h);
            RenderSettings.fogColor = Color32.Lerp(Color32.Lerp(Color.black,Map.Instance.FogColor,0.5f), Map.Instance.FogColor, h);
            // A FogReduce of 0 leaves the fog unchanged, while 1 removes the height density
            // entirely and quadruples the start distance.
            GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>().heightDensity = (60f + 40f * Settings.Graphics.FogDistance) * Map.Instance.FogDensity * (1f- FogReduce);
            GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>().startDistance = (12079f + 50000f * Settings.Graphics.FogDistance) / Map.Instance.FogDensity * (1f + 3f * FogReduce);

            // On an active server, rendering is turned off whenever the PowerHosting flag is set.
            // Otherwise the enabled state is left as it is.
            if (GameLogic.Net.Server.Active)
                GetComponent<Camera>().enabled = !ServerSettings.Instance[ServerSettings.B.PowerHosting];
                



            waterMaterial.SetColor("_DepthColor", Color32.Lerp(Color32.Lerp(Color.black,Map.Instance.WaterColor,0.5f), Map.Instance.WaterColor, h));
        }

        void RefreshSettings()
        {
            // Assigning Quality to itself makes its setter run again with the current value.
            Settings.Graphics.Quality = Settings.Graphics.Quality;

            // Each effect's float setting acts as an on/off switch, with values above 0.5 counting
            // as on.
            GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = Settings.Graphics.Get(Settings.Graphics.Setting.SUNSHAFTS) > 0.5f;
            GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = Settings.Graphics.Get(Settings.Graphics.Setting.BLOOM) > 0.5f;
            GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled = Settings.Graphics.Get(Settings.Graphics.Setting.OCCULUSION) > 0.5f;
            GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientObscurance>().enabled = Settings.Graphics.Get(Settings.Graphics.Setting.OBSCURANCE) > 0.5f;
            GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>().enabled = Settings.Graphics.Get(Settings.Graphics.Setting.DEPTH_BLUR) > 0.5f;


        }
        /// <summary>
        /// This overload has the argument shape the OnChange subscription uses. It ignores which
        /// setting changed and reapplies all of them.
        /// </summary>
        void RefreshSettings(Settings.Graphics.Setting setting ,float value)
        {

            RefreshSettings();
           

            
        }

        void OnEnable()
        {
            // The handler is subscribed on enable and removed on disable, so the static event does
            // not call a disabled or destroyed camera.
            Settings.Graphics.OnChange += RefreshSettings;

        }

        void OnDisable()
        {
            Settings.Graphics.OnChange -= RefreshSettings;

        }


        /// <summary>
        /// Attaches the camera to the map's start root and zeroes its local pose. It also points
        /// the sun shafts at the map's sun, and does nothing when no Map exists.
        /// </summary>
        public void PositionToMap()
        {
            if (Map.Instance != null)
            {
                transform.parent = Map.Instance.StartCameraRoot;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;

                    GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().sunTransform = Map.Instance.Sun.transform;

            }
        }
    }
}
