using System.Collections.Generic;
using System;
using UnityEngine;
using Edelweiss.DecalSystem;
 
namespace Assets.Code.GameLogic.Things.Extensions
{
    /// <summary>
    /// Projects wound decals onto the skinned mesh in l_SkinnedMeshRenderer, which must be set
    /// before AddProjector is called.
    /// </summary>
    public class DecalRenderer : DetailRenderer
    {
        public SkinnedMeshRenderer l_SkinnedMeshRenderer { get; set; }

        DS_SkinnedDecals m_DecalsInstance = null;

        SkinnedDecalsMesh m_DecalsMesh = null;

        SkinnedDecalsMeshCutter m_DecalsMeshCutter = null;

        List<SkinnedDecalProjector> m_DecalProjectors = new List<SkinnedDecalProjector>();

        /// <summary>
        /// At most this many projectors are live. Adding one more drops the oldest first.
        /// </summary>
        [SerializeField]
        int m_MaximumNumberOfProjectors = 10;

        [SerializeField]
        float m_DecalProjectorOffset = 1.0f;

        [SerializeField]
        Vector3 m_DecalProjectorScale = new Vector3(1f, 1f, 3f);

        [SerializeField]
        float m_CullingAngle = 100.0f;

        [SerializeField]
        float m_MeshOffset = 0.01f;

        void Start()
        {
            // Create the decals and get the component
            m_DecalsInstance = Instantiate<DS_SkinnedDecals>(MaterialManager.Asset.WoundPrefabs[0]);
            m_DecalsInstance.transform.parent = transform;
            m_DecalsInstance.transform.localPosition = Vector3.zero;
            m_DecalsInstance.transform.localRotation = Quaternion.identity;
            m_DecalsInstance.UseVertexColors = false;
            // This check runs after m_DecalsInstance has already been dereferenced above it.
            if (m_DecalsInstance == null)
            {
                Debug.LogError("The decals prefab does not contain a DS_SkinnedDecals instance!");
            }
            else
            {
                m_DecalsMesh = new SkinnedDecalsMesh(m_DecalsInstance);
                m_DecalsMeshCutter = new SkinnedDecalsMeshCutter();
            }

            
        }

#if UNITY_EDITOR
        void Update()
        {
            // For debugging in the editor: the arrow keys add projectors at this transform
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                AddProjector(-Vector3.right, transform.position, Vector3.one, Vector3.up);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                AddProjector(Vector3.right, transform.position, Vector3.one, Vector3.up);
            }
            
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                AddProjector(Vector3.up, transform.position, Vector3.one, Vector3.forward);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                AddProjector(-Vector3.up, transform.position, Vector3.one, Vector3.forward);
            }
        }
#endif

        // Clear the mesh and projectors
        void Clear()
        {
            // The body empties the list, so this runs at most once.
            while (m_DecalProjectors.Count > 0)
            {
                m_DecalsMesh.ClearAll();
                m_DecalProjectors.Clear();
                m_DecalsMesh.Initialize(m_DecalsInstance);
            }

            m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
        }

        // Add a decal projector
        public void AddProjector(Vector3 direction, Vector3 worldPoint, Vector3 scale, Vector3 Up, int uvID = -1)
        {
            // If we have reached the maximum amount of projectors, remove the oldest one
            if (m_DecalProjectors.Count >= m_MaximumNumberOfProjectors)
            {
                RemoveOldest();
            }

            // Create a new projector and add it to the list
            Vector3 l_Position = worldPoint;
            // Up picks the projector's roll about the direction, and it must not be parallel to
            // direction.
            Quaternion l_Rotation = ProjectorRotationUtility.ProjectorRotation(direction, Up);
        Mesh l_CurrentMesh = l_SkinnedMeshRenderer.sharedMesh;
            try
            {
                // -1 means pick a random uv rectangle from the decal asset.
                if(uvID == -1)
                    uvID = UnityEngine.Random.Range(0, m_DecalsInstance.uvRectangles.Length);
                // Height is padded by 20 so the projection reaches through the whole limb.
                SkinnedDecalProjector l_Projector = new SkinnedDecalProjector(l_Position, l_Rotation, new Vector3(scale.x, scale.y +20, scale.z), m_CullingAngle, m_MeshOffset, uvID, uvID, Color.white, 0.0f);
                m_DecalProjectors.Add(l_Projector);
                m_DecalsMesh.AddProjector(l_Projector);


                // Add the mesh
                Matrix4x4 l_MeshTransform1 = l_SkinnedMeshRenderer.transform.worldToLocalMatrix;
                Matrix4x4 l_MeshTransform2 = l_SkinnedMeshRenderer.transform.localToWorldMatrix;
                // The whole skinned mesh is re-added on every call, then cut against all active
                // projectors.
                m_DecalsMesh.Add(l_CurrentMesh, l_SkinnedMeshRenderer.bones, l_SkinnedMeshRenderer.quality, l_MeshTransform1, l_MeshTransform2);

                // Cut the decals mesh
                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
                m_DecalsMesh.OffsetActiveProjectorVertices();
                m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
            }
            catch (System.Exception)
            {
                
            }
            
        }

        // Remove the oldest projector
        public void RemoveOldest()
        {
            // Returns quietly on an empty list, so callers need not check first.
            if (m_DecalProjectors.Count == 0)
            {
                return;
            }

            SkinnedDecalProjector l_Projector = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(l_Projector);
            m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
        }
    }
}
