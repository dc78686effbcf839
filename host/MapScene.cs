// Placeholder map scenes: a Map whose Root is a sized MapQuadTree, a ground collider on layer 8 for
// the spawn raycasts with one rock on it, the water level with its surface trigger on layer 2 (Ignore
// Raycast), the food, fruit and creature generators with a spawn for every creature of the NPCS
// folder, a nest beside the spawn of each creature that finds nests, the server settings button, and
// the HUD singletons the game reads through a static Instance.
using System.Collections.Generic;
using System.Reflection;
using Assets.Code;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Octopuses;
using Assets.Code.GameLogic.Things.Water;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using Code.Core.Client.UI.Scripts;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Only these two names build a map; BuildMap returns false for any other name, and Build's
    /// default case passes that on.
    /// </summary>
    static readonly string[] MapNames = { "River map", "Alpha map" };
    /// <summary>
    /// Width and height given to the dimensions of the health, energy and experience bar sprites.
    /// </summary>
    static readonly Vector2 BarSize = new Vector2(100f, 8f);

    /// <summary>
    /// Everything is built under one root that stays inactive until near the end, so the
    /// components' Awake only runs after their fields and references are set. The nests are placed
    /// only after that activation.
    /// </summary>
    static bool BuildMap(string name)
    {
        // A name outside MapNames creates nothing at all.
        if (System.Array.IndexOf(MapNames, name) < 0)
        {
            return false;
        }

        // The area is 100 by 100 in x and z, and the positions below derive from it; for example,
        // the centre is (50, y, 50).
        var size = new Vector2(100f, 100f);
        var map = new GameObject(name);
        // Unity holds back Awake on components of an inactive hierarchy, so nothing added below
        // wakes before map.SetActive(true).
        map.SetActive(false);
        // Root stays at the origin, so its area covers x and z from 0 to 100. With the default
        // LeafSize of 32 it splits 100 into 50 and then 25, which gives 1 + 4 + 16 = 21 tree nodes
        // with leaves 25 wide.
        var root = Child(map, "Root").AddComponent<MapQuadTree>();
        root._size = size;
        var ground = Child(map, "Ground");
        ground.layer = 8;
        // Deep enough that no step of a falling crab reaches its middle, and reaching under the walls
        // so that a crab at the edge still stands on it; its top is at -49.5.
        ground.transform.position = new Vector3(size.x / 2f, -149.5f, size.y / 2f);
        // The box is 200 by 200 wide and 200 tall. Centred at y -149.5, its top is at -49.5 and
        // its bottom at -249.5, and it spans x and z from -50 to 150, which is 50 past each side
        // of the area.
        ground.AddComponent<BoxCollider>().size = new Vector3(size.x * 2f, 200f, size.y * 2f);
        var water = Child(map, "WaterLevel");
        water.layer = 2;
        water.transform.position = new Vector3(size.x / 2f, 0f, size.y / 2f);
        water.AddComponent<WaterLevel>();
        var surface = water.AddComponent<BoxCollider>();
        surface.isTrigger = true;
        // The trigger covers the whole area and is 1 thick around y 0, so it reaches from -0.5 to
        // 0.5.
        surface.size = new Vector3(size.x, 1f, size.y);

        var food = map.AddComponent<FoodGenerator>();
        food.StartVector = new Vector3(0f, 0f, 0f);
        // The corners handed to the food generator are (0, 0, 0) and (100, 0, 100).
        food.EndVector = new Vector3(size.x, 0f, size.y);
        food.InsectAmount = 5;
        // Each list holds one prefab loaded from Resources/Food; a missing asset makes
        // Resources.Load return null, which then sits in the list.
        food.PlanctonList = new List<Food> { Resources.Load<Food>("Food/Plancton") };
        food.BumphList = new List<Bumph> { Resources.Load<Bumph>("Food/Bumph") };
        food.ShrimpList = new List<Shrimp> { Resources.Load<Shrimp>("Food/Shrimp") };
        map.AddComponent<NpcGenerator>();
        var fruit = Add<FruitSpawn>(map, "FruitSpawn");
        fruit.PrefabFruit = Resources.Load<Fruit>("Food/Fruit");
        // A kinematic Rigidbody ignores gravity, so the fruit spawn stays where it is placed.
        fruit.GetComponent<Rigidbody>().isKinematic = true;
        // Placed at the centre, 40 below the water level and 9.5 above the ground's top.
        fruit.transform.position = new Vector3(size.x / 2f, -40f, size.y / 2f);

        var mapComponent = map.AddComponent<Map>();
        mapComponent.Root = root;
        mapComponent.NpcSpawns = new List<NPCSpawn>();
        var nests = new List<Vector3>();
        // One spawn is made per LivingEntity asset in Resources/NPCS, in the order LoadAll returns
        // them.
        LivingEntity[] fishes = Resources.LoadAll<LivingEntity>("NPCS");
        for (int i = 0; i < fishes.Length; i++)
        {
            var spawn = Add<NPCSpawn>(map, fishes[i].name + " Spawn");
            spawn.fish = fishes[i];
            // Crabs and lobsters walk the ground: their spawns are just above it.
            bool walker = fishes[i] is Crab || fishes[i] is Lobster;
            // Walkers spawn within a range of 5, swimmers within 10.
            spawn.range = walker ? 5f : 10f;
            // Spawns form a grid of 6 columns, 16 apart and starting at 10. For example, i = 0
            // gives (10, 10), i = 5 gives (90, 10) and i = 6 gives (10, 26). Walkers sit at y -45,
            // which is 4.5 above the ground's top, and swimmers at -25.
            spawn.transform.position = new Vector3(10f + 16f * (i % 6), walker ? -45f : -25f, 10f + 16f * (i / 6));
            mapComponent.NpcSpawns.Add(spawn);
            if (fishes[i] is Octopus)
            {
                // A rock standing on the ground beside the Octopus spawn, for Camouflage.
                var rock = Child(map, "Rock");
                // On the ground's layer, so raycasts that hit the ground hit the rock too.
                rock.layer = 8;
                // The rock is 4 tall and centred at -47.5, so its bottom rests on the ground's top
                // at -49.5 and its top is at -45.5. It stands 3 units along x from the spawn.
                rock.transform.position = new Vector3(spawn.transform.position.x + 3f, -47.5f, spawn.transform.position.z);
                rock.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            }
            if (fishes[i].FindNests)
            {
                // The nest goes 5 below the spawn: at -50 for a walker, 0.5 into the ground, and
                // at -30 for a swimmer.
                nests.Add(spawn.transform.position + Vector3.down * 5f);
            }
        }
        mapComponent.Sun = Child(map, "Sun").AddComponent<Light>();
        mapComponent.StartCameraRoot = Child(map, "StartCameraRoot").transform;
        // The start camera sits above the centre at y -10.
        mapComponent.StartCameraRoot.position = new Vector3(size.x / 2f, -10f, size.y / 2f);
        var settings = Child(map, "ServerSettingsButton");
        // ServerSettingsButton.Awake deactivates this object as soon as the map activates.
        settings.AddComponent<ServerSettingsButton>();
        settings.AddComponent<MiscButton>();
        // A click sends ShowServerSettings to this same object, which holds both
        // ServerSettingsButton and MiscButton.
        Click(settings, settings, "ShowServerSettings");
        // The HUD is built while the map is still inactive, so its singletons also wake only on
        // activation.
        BuildHud(Child(map, "HUD"));
        map.SetActive(true);
        foreach (Vector3 nest in nests)
        {
            // Nests are created as root objects, outside the map's hierarchy, and the Nest
            // resource is looked up once for each nest.
            Object.Instantiate(Resources.Load("Nest"), nest, Quaternion.identity);
        }
        return true;
    }

    /// <summary>
    /// Fields the HUD scripts expose are assigned directly. The private fields of Target and
    /// FishSelectFilterButton go through Set instead.
    /// </summary>
    static void BuildHud(GameObject hud)
    {
        hud.AddComponent<BonusROOT>();
        hud.AddComponent<SteamStatsAndAchievements>();
        // The respawn label is a sibling of MyFishState under the HUD, not its child.
        Add<MyFishState>(hud, "MyFishState").RespawnLabel = Add<tk2dTextMesh>(hud, "RespawnLabel");
        var health = Add<MyHealth>(hud, "MyHealth");
        // The health bar sprite sits on MyHealth's own object, and its label is a child of that
        // object.
        health.tiled = health.gameObject.AddComponent<tk2dTiledSprite>();
        health.tiled.dimensions = BarSize;
        health.label = Add<tk2dTextMesh>(health.gameObject, "HealthLabel");
        (Add<MyEnergy>(hud, "MyEnergy").tiled = Add<tk2dTiledSprite>(hud, "EnergyBar")).dimensions = BarSize;
        (Add<MyExperience>(hud, "MyExperience").tiled = Add<tk2dTiledSprite>(hud, "ExperienceBar")).dimensions = BarSize;
        Add<MyLevel>(hud, "MyLevel").TextMesh = Add<tk2dTextMesh>(hud, "LevelLabel");
        var passive = Add<MyPassive>(hud, "MyPassive");
        passive.slided = Add<tk2dSlicedSprite>(passive.gameObject, "PassiveBar");
        passive._label = Add<tk2dTextMesh>(passive.gameObject, "PassiveLabel");
        var active = Add<MyActive>(hud, "MyActive");
        active.slided = Add<tk2dSlicedSprite>(active.gameObject, "ActiveBar");
        active.icon = active.gameObject.AddComponent<Icon>();
        active.HotKey = Add<tk2dTextMesh>(active.gameObject, "ActiveHotKey");
        // The ultimate icon is a separate HUD child rather than a part of MyUltimate's object.
        Add<MyUltimate>(hud, "MyUltimate").icon = Add<Icon>(hud, "UltimateIcon");

        var chat = Add<ChatInterfaces>(hud, "Chat");
        chat.TextInput = chat.gameObject.AddComponent<tk2dUITextInput>();
        chat.container = Child(chat.gameObject, "Messages").transform;
        chat.Example = Add<tk2dTextMesh>(chat.container.gameObject, "Line");
        chat.Example.gameObject.AddComponent<MeshRenderer>();
        var target = Add<Target>(hud, "Target");
        // Each name serves both as the child's name and as the private field of Target that
        // receives it.
        foreach (string field in new[] { "distanceTextMesh", "nameTextMesh", "Sprite", "Arrow" })
        {
            var part = Child(target.gameObject, field);
            // The two names ending in TextMesh get a tk2dTextMesh on their child. Sprite and Arrow
            // get the child's Transform.
            Set(target, field, field.EndsWith("TextMesh") ? part.AddComponent<tk2dTextMesh>() : (object)part.transform);
        }

        // The creature choice lives in the in-game menu; clicks reach the filter's private OnClick and SPAWN.
        var select = Child(Add<PlaytimeMenu>(hud, "PlaytimeMenu").gameObject, "FishSelect");
        var filter = select.AddComponent<FishSelectFilterButton>();
        Click(select, select, "OnClick");
        Click(Child(select, "Play"), select, "SPAWN");
        filter.parentSlider = Child(select, "Slider").transform;
        filter.ModelRoot = Child(select, "ModelRoot").transform;
        filter.Price = Add<tk2dTextMesh>(select, "Price");
        filter.HP = Add<tk2dTextMesh>(select, "HP");
        filter.DMG = Add<tk2dTextMesh>(select, "DMG");
        filter.BITE_SPEED = Add<tk2dTextMesh>(select, "BITE_SPEED");
        filter.SPEED = Add<tk2dTextMesh>(select, "SPEED");
        filter.WEIGHT = Add<tk2dTextMesh>(select, "WEIGHT");
        filter.CurrencySprite = Add<tk2dSprite>(select, "Currency");
        filter.Passive = Add<Questionmark>(select, "Passive");
        filter.Active = Add<Questionmark>(select, "Active");
        filter.Ultimate = Add<Questionmark>(select, "Ultimate");
        filter.PassiveI = filter.Passive.gameObject.AddComponent<Icon>();
        filter.ActiveI = filter.Active.gameObject.AddComponent<Icon>();
        filter.UltimateI = filter.Ultimate.gameObject.AddComponent<Icon>();
        filter.LockedAnchor = Child(select, "LockedAnchor");
        filter.UnlockedAnchor = Child(select, "UnlockedAnchor");
        filter.LockedText = Add<tk2dTextMesh>(filter.LockedAnchor, "LockedText");
        // The template button is a child of the slider and stays inactive. It reaches the filter
        // only through the private exampleButton field.
        var button = Add<FishSelectButton>(filter.parentSlider.gameObject, "FishButton");
        button.gameObject.SetActive(false);
        button.Text = button.gameObject.AddComponent<tk2dTextMesh>();
        button.gameObject.AddComponent<tk2dUIItem>();
        button.LockedSprite = Add<tk2dSprite>(button.gameObject, "Locked");
        Set(filter, "exampleButton", button);
    }

    /// <summary>
    /// GetField looks only at the runtime type's instance non-public fields. An unknown name makes
    /// GetField return null, and SetValue then throws a NullReferenceException.
    /// </summary>
    static void Set(Component script, string field, object value)
    {
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        // Child places the new object under parent, and this adds T to it.
        return Child(parent, name).AddComponent<T>();
    }

    static void Click(GameObject item, GameObject target, string method)
    {
        // target is the object that receives the named method when item is clicked; it can be item
        // itself, as it is for the settings button and FishSelect.
        var click = item.AddComponent<tk2dUIItem>();
        click.sendMessageTarget = target;
        click.SendMessageOnClickMethodName = method;
    }
}
