/*
 * Builds and holds the per-creature render parts. SetupDetailRenderers finds the creature's
 * skinned mesh and makes four DetailRenderers from it: the skinned mesh itself (HD), a static
 * low-detail copy, a wound decal renderer and a sprint bubble effect. HD flags which parts belong
 * to the high-detail set. The sprint effect prefab is loaded once and cached in a static field.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class DetailRenderer : MonoBehaviour
    {
        public bool HD;
        public Renderer Renderer;
        public Material BaseMaterial;
        private static SprintBoostRenderer _sprintBoostPrefab;

        /// <summary>
        /// Records the renderer on this object and its starting shared material, when there is a
        /// renderer.
        /// </summary>
        protected virtual void Awake()
        {
            Renderer = GetComponent<Renderer>();
            if (Renderer != null)
            {
                BaseMaterial = Renderer.sharedMaterial;
            }
        }

        /// <summary>
        /// Returns an array in fixed order: [0] skinned HD, [1] low detail, [2] wounds, [3] sprint.
        /// It also stores the last two on the entity.
        /// </summary>
        public static DetailRenderer[] SetupDetailRenderers(LivingEntity e, Animation a)
        {
            DetailRenderer[] returnable = new DetailRenderer[4];
            SkinnedMeshRenderer sk = null;
            // With 5 or fewer children, only direct children are searched and the first hit wins.
            // Otherwise the search goes through the whole hierarchy. It throws if no skinned mesh
            // is found.
            if (a.transform.childCount <= 5)
            {
                for (int i = 0; i < a.transform.childCount; i++)
                {
                    sk = a.transform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (sk != null)
                        break;
                }
            }
            else
            { sk = a.GetComponentInChildren<SkinnedMeshRenderer>(); }
            if (sk == null)
            {
                throw new System.Exception("Unable to find skinned mesh renderer");
            }
            returnable[0] = sk.gameObject.AddComponent<DetailRenderer>();
            returnable[0].HD = true;

            // The low-detail copy reuses the skinned mesh's shared mesh and material as a plain
            // MeshRenderer. It is placed at the skinned mesh's local offset and scale, rotated -90
            // degrees on x.
            GameObject lowDetail = new GameObject("LowDetail");
            lowDetail.AddComponent<MeshFilter>().sharedMesh = sk.sharedMesh;
            lowDetail.AddComponent<MeshRenderer>().sharedMaterial = sk.sharedMaterial;
            returnable[1] = lowDetail.AddComponent<DetailRenderer>();
            returnable[1].HD = false;
            returnable[1].transform.parent = a.transform;
            returnable[1].transform.localPosition = sk.transform.localPosition;
            returnable[1].transform.localScale = sk.transform.localScale;
            returnable[1].transform.localEulerAngles = new Vector3(-90, 0, 0);

            // The wound renderer sits at the animation root with identity transform and projects
            // onto the skinned mesh it is given here.
            GameObject wounds = new GameObject("Wounds");

            var spatter = wounds.AddComponent<DecalRenderer>();
            spatter.l_SkinnedMeshRenderer = sk;
            spatter.transform.parent = a.transform;
            spatter.transform.localScale = Vector3.one;
            spatter.transform.localRotation = Quaternion.identity;
            spatter.transform.localPosition = Vector3.zero;
            spatter.HD = true;
            returnable[2] = spatter;
            e.WoundDecals = spatter;

            // Each creature gets its own instance of the cached prefab.
            var m_SprintBoostDecal = Instantiate(SprintBoostPrefab.gameObject).GetComponent<SprintBoostRenderer>();
            m_SprintBoostDecal.transform.parent = a.transform;
            m_SprintBoostDecal.transform.localScale = Vector3.one;
            m_SprintBoostDecal.transform.localRotation = Quaternion.identity;
            m_SprintBoostDecal.transform.localPosition = Vector3.zero;
            m_SprintBoostDecal.HD = true;
            returnable[3] = m_SprintBoostDecal;
            e.SprintRender = m_SprintBoostDecal;

            return returnable;
        }

        /// <summary>
        /// Loads from Resources on first access or after the cached prefab becomes null, and
        /// returns the cache on later calls.
        /// </summary>
        public static SprintBoostRenderer SprintBoostPrefab
        {
            get
            {
                if (_sprintBoostPrefab == null)
                {
                    _sprintBoostPrefab = Resources.Load<SprintBoostRenderer>("RandomPrefabs/Blue Bubble Burst");
                }
                return _sprintBoostPrefab;
            }
        }
    }

}
