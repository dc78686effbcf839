// Placeholder map scenes: a Map whose Root is a sized MapQuadTree, a ground collider on layer 8 for
// the spawn raycasts, and the food and creature generators.
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Maps;
using UnityEngine;

public static partial class Scenes
{
    static readonly string[] MapNames = { "River map", "Alpha map" };

    static bool BuildMap(string name)
    {
        if (System.Array.IndexOf(MapNames, name) < 0)
        {
            return false;
        }

        var size = new Vector2(200f, 200f);
        var map = new GameObject(name);
        map.SetActive(false);
        var root = Child(map, "Root").AddComponent<MapQuadTree>();
        root._size = size;
        var ground = Child(map, "Ground");
        ground.layer = 8;
        ground.transform.position = new Vector3(size.x / 2f, -50f, size.y / 2f);
        ground.AddComponent<BoxCollider>().size = new Vector3(size.x, 1f, size.y);

        var food = map.AddComponent<FoodGenerator>();
        food.StartVector = new Vector3(0f, 0f, 0f);
        food.EndVector = new Vector3(size.x, 0f, size.y);
        map.AddComponent<NpcGenerator>();

        var mapComponent = map.AddComponent<Map>();
        mapComponent.Root = root;
        mapComponent.NpcSpawns = new List<NPCSpawn>();
        mapComponent.Sun = Child(map, "Sun").AddComponent<Light>();
        mapComponent.StartCameraRoot = Child(map, "StartCameraRoot").transform;
        mapComponent.StartCameraRoot.position = new Vector3(size.x / 2f, -10f, size.y / 2f);
        Child(map, "ServerSettingsButton").AddComponent<ServerSettingsButton>();
        map.SetActive(true);
        return true;
    }
}
