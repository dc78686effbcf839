/*
 * Holds the game's full version string and the minimum version required for multiplayer.
 */
using Assets.Code.Libaries.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Assets.Code.GameLogic
{

    public class GameConfig : AutoSerializedAsset<GameConfig>
    {

        public string Version = "0.4.2.0";
        public string MinimalMultiPlayerVersion = "0.4.2";

    }
}
