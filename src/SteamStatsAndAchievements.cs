/*
 * Tracks the game's Steam achievements. OnEnable registers Steam stat callbacks, Update keeps
 * asking for the current stats until the request is accepted, and OnUserStatsReceived loads each
 * achievement's unlocked flag and Steam display text into the local table. Once stats are valid,
 * Update unlocks the two level achievements for a RedCrab in single-player Crab madness, while
 * other code calls Achieve. Unlocking sets the Steam flag, shows a dialogue and marks stats for
 * storing, which Update retries until StoreStats accepts it. The static helpers look achievements
 * up in the table of the Instance set in Awake.
 */
using Steamworks;
using UnityEngine;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI.Dialogues;
using System;
using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Net;

public class SteamStatsAndAchievements : MonoBehaviour
{
    /// <summary>
    /// Local record per achievement. m_bAchieved mirrors Steam after stats load and is set on
    /// unlock, and the name and description are replaced by Steam's display text when Steam knows
    /// the achievement.
    /// </summary>
    private class Achievement_t
    {
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public string sprite;
        public bool m_bAchieved;

        public Achievement_t(Achievement achievementID, string name, string desc, string sprite)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
            this.sprite = sprite;
        }
    }
    /// <summary>
    /// Member names are sent to Steam through ToString() as achievement API names, so renaming one
    /// changes the Steam key.
    /// </summary>
    public enum Achievement : int
    {
        ACH_CRAB_LV5,
        ACH_CRAB_LV10,
        ACH_CONQUEROR_CRAB,
        ACH_CONQUEROR_CRAB2
    };
    CGameID m_GameID;
    /// <summary>
    /// Set once RequestCurrentStats returns true; while it is false, Update asks again each frame.
    /// </summary>
    private bool m_bRequestedStats;
    /// <summary>
    /// Becomes true only after an OK stats callback for this game, and Update does no checks or
    /// storing before then.
    /// </summary>
    private bool m_bStatsValid;
    /// <summary>
    /// Set by UnlockAchievement and cleared when StoreStats returns true.
    /// </summary>
    private bool m_bStoreStats;
    /// <summary>
    /// The handles are kept in fields so the registered callbacks stay referenced while the
    /// component lives.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    /// <summary>
    /// The two conqueror entries share a sprite. Only the level entries are checked in Update; the
    /// others are unlocked through Achieve.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[] {
        new Achievement_t(Achievement.ACH_CRAB_LV5, "Giant crab", "Grow a Crab to Level 5", "crab_silver"),
        new Achievement_t(Achievement.ACH_CRAB_LV10, "King crab", "Grow a Crab to Level 10", "crab_gold"),
        new Achievement_t(Achievement.ACH_CONQUEROR_CRAB, "Conqueror crab April 2016", "As a King Crab defeat the Evil King Crab and take his scepter. ( 2016 Special Achievement )", "crab_conqueror"),
        new Achievement_t(Achievement.ACH_CONQUEROR_CRAB2, "Conqueror crab", "As a King Crab defeat the Evil King Crab and take his scepter.", "crab_conqueror")
    };

    public static SteamStatsAndAchievements Instance { get; private set; }

    void Awake()
    {
        // Every static helper reads this Instance, so none can be used before Awake has run.
        Instance = this;
    }

    void OnEnable()
    {
        // Without Steam no callbacks are registered, and Update returns early as well.
        if (!SteamManager.Initialized)
            return;

        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        // Resetting the flags makes each enable request fresh stats and wait for them before
        // checking.
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    private void Update()
    {
        if (!SteamManager.Initialized)
            return;

        if (!m_bRequestedStats)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        }

        if (!m_bStatsValid)
            return;

        // Level checks need Player.Exists and Server.Active both false, the Crab_madness mode and
        // a PlayerController.
        if (!Player.Exists && !Server.Active && Gameplay.Instance.GameMode == Gameplay.Mode.Crab_madness && PlayerController.Instance != null)
        {
            var p = PlayerController.Instance.CurrentLivingEntity;
            if (p != null)
            {
                foreach (var a in m_Achievements)
                {
                    // UnlockAchievement sets the local flag, so an achievement unlocked here is
                    // skipped on later frames.
                    if (IsAchieved(a.m_eAchievementID))
                        continue;

                    switch (a.m_eAchievementID)
                    {
                        case Achievement.ACH_CRAB_LV5:
                            if (p is RedCrab && p.Level >= 5)
                                UnlockAchievement(a);
                            break;
                        case Achievement.ACH_CRAB_LV10:
                            if (p is RedCrab && p.Level >= 10)
                                UnlockAchievement(a);
                            break;
                    }
                }

            }
        }

        // A failed StoreStats leaves the flag set, so storing is retried on the next frame.
        if(m_bStoreStats)
        {
            bool bSuccess = SteamUserStats.StoreStats();
            m_bStoreStats = !bSuccess;
        }
    }

    /// <summary>
    /// Returns the text "null" for an ID missing from the table; after stats load, the name may be
    /// Steam's display name.
    /// </summary>
    public static string GetName(Achievement achievementID)
    {
        Achievement_t achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementID);
        if (achievement == null)
            return "null";

        return achievement.m_strName;
    }

    public static string GetDescription(Achievement achievementID)
    {
        Achievement_t achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementID);
        if (achievement == null)
            return "null";

        return achievement.m_strDescription;
    }

    public static string GetIcon(Achievement achievementID)
    {
        Achievement_t achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementID);
        if (achievement == null)
            return "null";

        return achievement.sprite;
    }

    /// <summary>
    /// Reads only the local flag, which is false for every entry until Steam's stats are loaded or
    /// an unlock happens.
    /// </summary>
    public static bool IsAchieved(Achievement achievementID)
    {
        Achievement_t achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementID);
        
        return achievement.m_bAchieved;
    }

    /// <summary>
    /// Sets the local flag, marks the achievement in Steam and defers StoreStats to Update. The
    /// dialogue is shown whatever Steam returns.
    /// </summary>
    private void UnlockAchievement(Achievement_t achievement)
    {
        achievement.m_bAchieved = true;

        // mark it down
        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // Store stats end of frame
        m_bStoreStats = true;

        ArchievementDialogue.Show(achievement.m_strName, achievement.m_strDescription, achievement.sprite);
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                m_bStatsValid = true;
                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
                    // GetAchievement writes the unlocked state straight into the entry through
                    // out; on failure, the table's own name and description stay.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                var callback = new UserStatsReceived_t();
                // A synthesized OK callback for this game passes both checks in
                // OnUserStatsReceived, reloading every flag and text from Steam.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A maximum progress of 0 marks a full unlock rather than a progress update; this
            // handler only logs.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Entry point for achievements not checked in Update; unknown IDs are ignored. It does not
    /// check IsAchieved, so each call shows the dialogue again. The store waits until stats are
    /// valid, because Update returns before that step.
    /// </summary>
    public static void Achieve(Achievement achievementID)
    {
        Achievement_t achievement = Array.Find(Instance.m_Achievements, t => t.m_eAchievementID == achievementID);

        if (achievement == null)
            return;

        Instance.UnlockAchievement(achievement);
    }
}
