using Assets.Code.UI.Dialogues.Chat;
using Assets.Code.Assets;
using Assets.Code.Assets.GameLogic.True_Damage_Code.Damaging.Conditionals;
using Assets.Code.Collectables.Drops;
using Assets.Code.DataStructures.Drawing;
using Assets.Code.GameLogic.Config;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things.Collectables;
using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic.Live_Entities;
using Assets.Code.Maps;
using Assets.Code.Osom.CollisionDetection.CollisionTesting;
using Assets.Code.GameLogic.Rendering;
using Assets.Code.Spawning;
using Assets.Code.GameLogic.Statistic;
using Assets.Code.Text;
using Assets.Code.UI;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

/// <summary>
/// Holds only the level text; other code fills it through Instance.
/// </summary>
public class MyLevel : MonoBehaviour
{
    public static MyLevel Instance;
    public tk2dTextMesh TextMesh;

    void Awake()
    {
        Instance = this;
    }
}
