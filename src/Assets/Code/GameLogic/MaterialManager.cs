/*
 * Serializable asset that only holds a list of skinned decal prefabs.
 */
using System.Collections.Generic;
using Edelweiss.DecalSystem;
using UnityEngine;

namespace Assets.Code.GameLogic
{
    public class MaterialManager : AutoSerializedAsset<MaterialManager>
    {
        public List<DS_SkinnedDecals> WoundPrefabs;
    }
}
