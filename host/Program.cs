// The engine's part of starting the game: the boot scene with Launcher, then the frame loop in real
// time until Application.Quit() or Ctrl+C, then the teardown. Scenes the code loads by name are built
// by Scenes.Build.
using System;
using Assets.Code.GameLogic;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        bool stop = false;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };
        Engine.SceneBuilder = Scenes.Build;
        new GameObject("Launcher").AddComponent<Launcher>();
        Engine.Run(() => !stop);
        // Destroys every object, so the game's OnDestroy closes its sockets and threads, then
        // writes the player prefs as the engine does when the application quits.
        Engine.Reset();
        PlayerPrefs.Save();
    }
}
