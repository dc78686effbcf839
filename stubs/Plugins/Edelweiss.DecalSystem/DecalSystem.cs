// Stands in for the Edelweiss Decal System (namespace Edelweiss.DecalSystem): decal data holders, no mesh cutting or drawing.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public struct UVRectangle
    {
    }

    public class DS_SkinnedDecals : MonoBehaviour
    {
        public bool UseVertexColors;
        public UVRectangle[] uvRectangles = new UVRectangle[0];

        // Nothing is drawn here.
        public void UpdateDecalsMeshes(SkinnedDecalsMesh decalsMesh)
        {
        }
    }

    public class SkinnedDecalsMesh
    {
        private readonly List<SkinnedDecalProjector> _projectors = new List<SkinnedDecalProjector>();
        private DS_SkinnedDecals _decals;

        public SkinnedDecalsMesh(DS_SkinnedDecals decals)
        {
            Initialize(decals);
        }

        public void Initialize(DS_SkinnedDecals decals)
        {
            _decals = decals;
        }

        public void ClearAll()
        {
            _projectors.Clear();
        }

        public void AddProjector(SkinnedDecalProjector projector)
        {
            _projectors.Add(projector);
        }

        public void RemoveProjector(SkinnedDecalProjector projector)
        {
            _projectors.Remove(projector);
        }

        // No decal geometry is built here.
        public void Add(Mesh mesh, Transform[] bones, SkinQuality quality, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
        {
        }

        public void OffsetActiveProjectorVertices()
        {
        }
    }

    public class SkinnedDecalsMeshCutter
    {
        // No decal geometry is cut here.
        public void CutDecalsPlanes(SkinnedDecalsMesh decalsMesh)
        {
        }
    }

    public class SkinnedDecalProjector
    {
        public SkinnedDecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex, Color vertexColor, float vertexColorBlending)
        {
        }
    }

    public static class ProjectorRotationUtility
    {
        // The rotation that looks along forward with upward as up.
        public static Quaternion ProjectorRotation(Vector3 forward, Vector3 upward)
        {
            return Quaternion.LookRotation(forward, upward);
        }
    }
}
