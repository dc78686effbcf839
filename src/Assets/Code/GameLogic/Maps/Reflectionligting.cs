/*
 * Builds a grid of realtime reflection probes across the map and renders them once, a few seconds
 * after the grid is built. OnValidate derives the cell size Step from the map area and the wanted
 * probe count. OnEnable uses Step to rebuild the grid. Start and the quality event switch the
 * object on only at quality 3 or higher, and each re-enable rebuilds the grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Maps
{
    public class Reflectionligting : MonoBehaviour
    {
        [HideInInspector]
        public List<ReflectionProbe> Probes;
        /// <summary>
        /// Target probe count; only used through Step.
        /// </summary>
        public int Reflections = 100;
        public float Intensity = 1.0f;
        public float Step;
        public Map map;
        void Start()
        {
            OnEnable();
            gameObject.SetActive(UI.Settings.Graphics.Quality >= 3);
            UI.Settings.Graphics.OnQualityChange += QualityChange;
        }
        void OnDestroy()
        {
            UI.Settings.Graphics.OnQualityChange -= QualityChange;
        }

        void QualityChange(int quality)
        {
            gameObject.SetActive(quality >= 3);
        }

        void OnEnable()
        {
            // Probes from an earlier enable are destroyed and forgotten before the grid is
            // rebuilt, so toggling the object does not stack grids.
            foreach (var probe in Probes)
            {
                Destroy(probe.gameObject);
            }
            Probes.Clear();
            for (int i = 0; i < map.Root._size.y / Step; ++i)
                for (int j = 0; j < map.Root._size.x / Step; ++j)
                {
                    var p = new GameObject("p " + j * Step + " " + i * Step).AddComponent<ReflectionProbe>();
                    p.size = new Vector3(Step, 100, Step);
                    p.mode = ReflectionProbeMode.Realtime;
                    // Probes only update when RenderProbe is called, so RenderProbes below is
                    // their single capture.
                    p.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
                    p.resolution = 64;
                    p.cullingMask = (1 << 8) | (1 << 1);
                    p.intensity = Intensity;
                    p.transform.parent = transform;
                    RaycastHit hit;
                    // A ray from height 50 finds the ground under the cell centre, and the probe
                    // sits 10 above it; with no hit it stays at height 0.
                    if (Physics.Raycast(new Vector3(j * Step + Step / 2, 50, i * Step + Step / 2), Vector3.down, out hit, 256))
                        p.transform.position = new Vector3(j * Step + Step / 2, hit.point.y + 10, i * Step + Step / 2);
                    else
                    p.transform.position = new Vector3(j * Step + Step / 2, 0, i * Step + Step / 2);
                    Probes.Add(p);
                }
            // The capture waits 5 seconds instead of running in the same frame.
            StartCoroutine(RenderProbes(5));
        }
        IEnumerator RenderProbes(float delay)
        {
            yield return new WaitForSeconds(delay);
            foreach (var probe in Probes)
            {
                probe.RenderProbe();
            }
        }

        void OnValidate()
        {
            // Cell edge length so that about Reflections square cells cover the map, e.g. a 200 by
            // 200 map with 100 reflections gives sqrt(40000/100) = 20, a 10 by 10 grid.
            Step = Mathf.Sqrt(map.Root._size.x * map.Root._size.y / Reflections);
        }
    }

}
