/*
 * Registers a static handle to a text mesh that shows the player's level. It has no update logic
 * of its own.
 */
using Assets.Code.Generic;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

public class MyLevel : MonoBehaviour
{
    public static MyLevel Instance;
    public tk2dTextMesh TextMesh;

    void Awake()
    {
        Instance = this;
    }
}
