/*
 * Unity component that holds a single Steam achievement value.
 */
using Steamworks;
using UnityEngine;

public class RequiresAchievement : MonoBehaviour
{
    public SteamStatsAndAchievements.Achievement Achievement;
}
