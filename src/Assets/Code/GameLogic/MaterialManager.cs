using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic
{
    public class MaterialManager : AutoSerializedAsset<MaterialManager>
    {
        public List<DS_SkinnedDecals> WoundPrefabs;
    }
}
