// Blank placeholder scenes: each holds just the game's own components that the code finds there.
// No art, no extra behaviour.
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Extensions;
using Assets.Code.UI;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the scene with the given name. Fixed names build their own content and return true,
    /// "Empty" builds nothing and still succeeds, and any other name is handed to BuildMap, which
    /// returns false for unknown names.
    /// </summary>
    public static bool Build(string name)
    {
        switch (name)
        {
            case "LoadingGame":
                new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
                return true;
            case "MainMenu":
                BuildMainMenu();
                return true;
            case "Empty":
                return true;
            default:
                return BuildMap(name);
        }
    }

    static void BuildMainMenu()
    {
        var menu = new GameObject("MainMenu");
        // Kept inactive until VersionLabel is assigned, so MainMenu wakes with the label already
        // set.
        menu.SetActive(false);
        menu.AddComponent<MainMenu>().VersionLabel = Child(menu, "VersionLabel").AddComponent<tk2dTextMesh>();
        menu.AddComponent<OnlineState>();
        menu.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Assigning the parent keeps the world position, so each child starts at the world origin.
        child.transform.parent = parent.transform;
        return child;
    }
}
