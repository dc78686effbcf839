/*
 * Drives the character-select screen. OnClick rebuilds a row of FishSelectButton clones, one per
 * playable entity the map can spawn, each with a small 3D preview. Update animates that row as a
 * carousel centred on Selected. OnClicked and RefreshDetails fill the side panel with price,
 * stats, abilities and a large spinning model of the selected entity. SPAWN starts play as that
 * entity when it is affordable and unlocked. Buttons is the shared state, and Selected indexes it
 * in ascending MinSize order. Entities behind an unearned achievement get a hidden name, a lock
 * sprite and the locked material.
 */
namespace Assets.Code.UI.Extensions
{
    using System;
    using System.Collections.Generic;
    using Assets.Code.GameLogic.Net;
    using Assets.Code.GameLogic.Things.Crabs;
    using Assets.Code.GameLogic.Things.SpecialFishes;
    using Assets.Code.GameLogic.UI;
    using Assets.Code.Generic;
    using Assets.Code.Maps;
    using Assets.Code.Things;
    using global::Code.Core.Client.UI.Scripts;
    using UnityEngine;

    public class FishSelectFilterButton : MonoBehaviour
    {
        public Transform parentSlider;
        public Transform ModelRoot;
        public tk2dTextMesh Price;
        public tk2dTextMesh HP;
        public tk2dTextMesh PlayButton;
        public tk2dTextMesh LockedText;
        public tk2dTextMesh DMG;
        public tk2dTextMesh BITE_SPEED;
        public tk2dTextMesh SPEED;
        public tk2dTextMesh WEIGHT;
        private Vector3 OriginalSliderPos = new Vector3(0, 0, 0);
        /// <summary>
        /// Gap between neighbouring buttons, used when OnClick lays out the row and when Update
        /// slides it.
        /// </summary>
        private Vector3 STEP = new Vector3(5, 0, 0);
        /// <summary>
        /// Null until the first OnClick, and Update checks for that.
        /// </summary>
        private List<FishSelectButton> Buttons;
        /// <summary>
        /// Index into Buttons of the entity shown in the panel. OnClick clamps it to the rebuilt
        /// list.
        /// </summary>
        public int Selected;
        public tk2dSprite CurrencySprite;
        public Questionmark Passive;
        public Questionmark Active;
        public Questionmark Ultimate;
        public Icon PassiveI;
        public Icon ActiveI;
        public Icon UltimateI;
        public GameObject LockedAnchor;
        public GameObject UnlockedAnchor;
        [SerializeField]
        private FishSelectButton exampleButton;

        /// <summary>
        /// Static cache shared by every instance.
        /// </summary>
        private static Material _lockedMaterial;

        /// <summary>
        /// Loads from Resources on the first read and reuses the result; setting null makes the
        /// next read load it again.
        /// </summary>
        private static Material LockedMaterial
        {
            get
            {
                if (_lockedMaterial == null)
                {
                    _lockedMaterial = Resources.Load<Material>("Materials/Locked");
                }

                return _lockedMaterial;
            }

            set
            {
                _lockedMaterial = value;
            }
        }

        private void Start()
        {
            this.OriginalSliderPos = this.parentSlider.transform.localPosition;
        }

        private void OnClick()
        {
            // Clears the previous row by destroying every sibling of the template. Destroy takes
            // effect at the end of the frame, so childCount and the indices stay stable during the
            // loop.
            for (int child = 0; child < this.exampleButton.transform.parent.childCount; child++)
            {
                GameObject obj = this.exampleButton.transform.parent.GetChild(child).gameObject;
                if (obj != this.exampleButton.gameObject)
                {
                    Destroy(obj);
                }
            }

            // The template is active while it is cloned so its clones start active, and it is
            // turned off again after the loop.
            this.exampleButton.gameObject.SetActive(true);
            Vector3 offset = Vector3.zero;
            var livingEntities = new List<LivingEntity>();
            livingEntities.AddRange(Resources.LoadAll<LivingEntity>("NPCS"));
            // Sorts in ascending MinSize, so MinSize 1, 3, 2 becomes 1, 2, 3 and smaller entities
            // come first.
            livingEntities.Sort((fish, fish1) => fish.MinSize.CompareTo(fish1.MinSize));

            this.Buttons = new List<FishSelectButton>();
            foreach (LivingEntity spawn in livingEntities)
            {
                // An entity qualifies when the map lists it among its active spawns or the map's
                // NpcGenerator spawns everything at random. It must also be non-null and
                // IsPlayable.
                if (Map.Instance.ActiveSpawns.ContainsKey(spawn) || Map.Instance.GetComponent<Assets.Code.Maps.NpcGenerator>().SpawnAllRandom)
                {
                    if (spawn != null)
                    {
                        if (spawn.IsPlayable)
                        {
                            FishSelectButton fishSelectButton = Instantiate(this.exampleButton.gameObject).GetComponent<FishSelectButton>();

                            fishSelectButton.transform.parent = this.exampleButton.transform.parent;
                            // Each clone sits one STEP further right, so the third one lands at
                            // the template position plus (10, 0, 0).
                            fishSelectButton.transform.localPosition = this.exampleButton.transform.localPosition + offset;
                            fishSelectButton.transform.localScale = Vector3.one;
                            fishSelectButton.Filter = this;
                            offset += STEP;
                            fishSelectButton.ThisLivingEntity = spawn;
                            // An entity without RequiresAchievement counts as unlocked. With one,
                            // the Steam achievement decides, and the lock sprite shows only while
                            // it is unearned.
                            var requiresAchievement = spawn.GetComponent<RequiresAchievement>();
                            var achievementIsOk = true;
                            if (requiresAchievement != null)
                            {
                                achievementIsOk = SteamStatsAndAchievements.IsAchieved(requiresAchievement.Achievement);
                                fishSelectButton.LockedSprite.gameObject.SetActive(!achievementIsOk);
                            }
                            else
                            {
                                fishSelectButton.LockedSprite.gameObject.SetActive(false);
                            }

                            if (achievementIsOk)
                            {
                                fishSelectButton.GetComponent<tk2dTextMesh>().text = spawn.name;
                            }
                            else
                            {
                                fishSelectButton.GetComponent<tk2dTextMesh>().text = string.Empty;
                            }

                            // The preview is a copy of the prefab's first child, scaled by 3 and
                            // placed at (0, 1, 3) plus five times that child's own offset.
                            GameObject go = Instantiate(spawn.transform.GetChild(0).gameObject);
                            go.transform.parent = fishSelectButton.transform;
                            go.transform.localScale = Vector3.one * 3;
                            go.transform.localPosition = new Vector3(0, 1, 3) + spawn.transform.GetChild(0).localPosition * 5;
                            
                            if (spawn is Browurag)
                            {
                                go.transform.localPosition += new Vector3(1.17f, 0, 0);
                            }

                            go.transform.localEulerAngles = new Vector3(0, 46.2f, 0);
                            go.GetComponent<Animation>().Play("Idle");
                            // The playback speed divides out timeScale, so the idle animation
                            // plays at normal speed even when the game is slowed; a timeScale of 0
                            // keeps the normal speed.
                            go.GetComponent<Animation>()["Idle"].speed = Time.timeScale > 0 ? 1f / Time.timeScale : 1f;
                            fishSelectButton.Animation = go.GetComponent<Animation>();

                            // Crabs override the scale and angle set above but keep the position.
                            if (spawn is Crab)
                            {
                                go.transform.localScale = Vector3.one * 0.7f;
                                go.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                            }

                            // Every part of the preview takes the template's layer, inactive parts
                            // included.
                            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                            {
                                t.gameObject.layer = this.exampleButton.gameObject.layer;
                            }

                            // Disabled so the copied model takes part in no collisions or
                            // raycasts.
                            foreach (Collider collider in go.GetComponentsInChildren<Collider>(true))
                            {
                                collider.enabled = false;
                            }

                            // Flattens each LODGroup: its first child moves up to the group's
                            // parent with reset position and scale, and the group object is
                            // destroyed along with its remaining children.
                            foreach (LODGroup lodGroup in go.GetComponentsInChildren<LODGroup>(true))
                            {
                                Transform child = lodGroup.transform.GetChild(0);
                                child.parent = lodGroup.transform.parent;
                                child.transform.localPosition = Vector3.zero;
                                child.transform.localScale = Vector3.one;
                                Destroy(lodGroup.gameObject);
                            }

                            // A locked entry gets the shared locked material on every renderer.
                            if (!achievementIsOk)
                            {
                                foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
                                {
                                    r.material = LockedMaterial;
                                }
                            }

                            this.Buttons.Add(fishSelectButton);
                        }
                    }
                }
            }

            this.exampleButton.gameObject.SetActive(false);

            // RefreshDetails indexes Buttons[Selected], so it must not run on an empty list, and a
            // list rebuilt shorter keeps Selected inside it.
            if (this.Buttons.Count > 0)
            {
                this.Selected = Math.Min(this.Selected, this.Buttons.Count - 1);
                this.RefreshDetails();
            }
        }

        private void Update()
        {
            // Nothing moves while the slider is hidden or before the first OnClick has built
            // Buttons.
            if (!this.parentSlider.gameObject.activeInHierarchy)
            {
                return;
            }

            if (this.Buttons == null)
            {
                return;
            }

            // Each button eases toward slot diff * STEP, measured from the selected one. The
            // factor unscaledDeltaTime * 5 keeps the motion going while game time is slowed or
            // paused.
            for (int a = 0; a < this.Buttons.Count; a++)
            {
                FishSelectButton fishSelectButton = this.Buttons[a];
                if (fishSelectButton == null)
                {
                    continue;
                }

                bool selected = this.Selected == a;
                int diff = a - this.Selected;
                // Only the selected button and the two on each side stay active; with Selected 3,
                // that is indices 1 to 5.
                bool shouldBeEnabled = Math.Abs(diff) <= 2;
                if (selected)
                {
                    fishSelectButton.Text.scale = Vector3.Lerp(fishSelectButton.Text.scale, Vector3.one * 0.4f, Time.unscaledDeltaTime * 5);
                    fishSelectButton.transform.localScale = Vector3.Lerp(fishSelectButton.transform.localScale, Vector3.one * 1.5f, Time.unscaledDeltaTime * 5);
                    // The selected button grows to scale 1.5 and sits one unit below the row, and
                    // its text grows to 0.4 against 0.25 for the others.
                    fishSelectButton.transform.localPosition = Vector3.Lerp(
                        fishSelectButton.transform.localPosition, diff * this.STEP + Vector3.down * 1, Time.unscaledDeltaTime * 5);
                }
                else
                {
                    fishSelectButton.Text.scale = Vector3.Lerp(fishSelectButton.Text.scale, Vector3.one * 0.25f, Time.unscaledDeltaTime * 5);
                    if (fishSelectButton.gameObject.activeSelf)
                    {
                        fishSelectButton.transform.localScale = Vector3.Lerp(fishSelectButton.transform.localScale, Vector3.one, Time.unscaledDeltaTime * 5);
                        fishSelectButton.transform.localPosition = Vector3.Lerp(fishSelectButton.transform.localPosition, diff * this.STEP, Time.unscaledDeltaTime * 5);
                    }
                    else
                    {
                        // An inactive button is parked one step beyond its slot on its own side,
                        // so it slides inward once it turns active. For example, diff 3 parks it
                        // at 4 * STEP = (20, 0, 0).
                        fishSelectButton.transform.localScale = Vector3.one;
                        int plusOrMinus = diff > 0 ? 1 : -1;
                        fishSelectButton.transform.localPosition = (diff + plusOrMinus) * this.STEP;
                    }
                }

                // Runs after placement, so a button that leaves the window is parked on the next
                // frame.
                fishSelectButton.gameObject.SetActive(shouldBeEnabled);
            }

            // The large model under ModelRoot spins at 30 degrees per second of unscaled time.
            ModelRoot.localEulerAngles += Vector3.up * Time.unscaledDeltaTime * 30;
        }

        /// <summary>
        /// The button's index in Buttons becomes Selected, then the panel is refreshed. A button
        /// not in the list only logs an error.
        /// </summary>
        public void OnClicked(FishSelectButton b)
        {
            if (this.Buttons.Contains(b))
            {
                this.Selected = this.Buttons.IndexOf(b);
                this.RefreshDetails();
            }
            else
            {
                Debug.LogError("buttons not containg");
            }
        }

        private void RefreshDetails()
        {
            // Reads Buttons[Selected], so Buttons must be non-empty and Selected in range.
            LivingEntity livingEntity = this.Buttons[this.Selected].ThisLivingEntity;

            var requiresAchievement = livingEntity.GetComponent<RequiresAchievement>();
            bool achievementIsOk = true;

            // A cost of 0 shows Free. The colour is red, yellow or green as the player's currency
            // is below, equal to or above the cost; exactly one of the three checks matches.
            this.Price.text = livingEntity.Cost == 0 ? "Free" : livingEntity.Cost + string.Empty;

            if (PlayerCurrency.Amount < livingEntity.Cost)
            {
                this.Price.color = Color.red;
            }

            if (PlayerCurrency.Amount == livingEntity.Cost)
            {
                this.Price.color = Color.yellow;
            }

            if (PlayerCurrency.Amount > livingEntity.Cost)
            {
                this.Price.color = Color.green;
            }

            // LockedText is rewritten only while the achievement is missing. The anchors below
            // pick which half of the panel shows.
            if (requiresAchievement != null)
            {
                achievementIsOk = SteamStatsAndAchievements.IsAchieved(requiresAchievement.Achievement);
                if (!achievementIsOk)
                {
                    this.LockedText.text = "Requires achievement:\n" + SteamStatsAndAchievements.GetName(requiresAchievement.Achievement) + ": " +
                                           SteamStatsAndAchievements.GetDescription(requiresAchievement.Achievement);
                }
            }

            this.CurrencySprite.SetSprite(achievementIsOk ? "currency" : "locked");
            this.LockedAnchor.SetActive(!achievementIsOk);
            this.UnlockedAnchor.SetActive(achievementIsOk);

            // Shown figures are derived from the entity's fields: AttackSpeed 2 shows 1.5/s, and
            // MinSize 2 gives 2 * 2 * 2 * 5 = 40.0KG.
            this.BITE_SPEED.text = (livingEntity.AttackSpeed * .75f).ToString("0.0") + "/s";
            this.SPEED.text = livingEntity.MovemSpeed + "m/s";
            this.WEIGHT.text = (livingEntity.MinSize * livingEntity.MinSize * livingEntity.MinSize * 5f).ToString("0.0") + "KG";

            // Damage and HP come from the shared formulas, scaled by 100 and shown as whole
            // numbers.
            float damage = LivingEntity.CalculateDamage(livingEntity.MinSize) * 100 * livingEntity.DamageStat;
            this.DMG.text = damage.ToString("0");

            float hp = (ActiveThing.CalculateMaxHP(livingEntity.MinSize, livingEntity.HealthStat) * 100);
            this.HP.text = hp.ToString("0");

            // Removes the previous large model. Destruction waits until the end of the frame, so
            // the loop sees a fixed childCount.
            for (int child = 0; child < this.ModelRoot.childCount; child++)
            {
                Destroy(this.ModelRoot.GetChild(child).gameObject);
            }

            // Each ability slot is filled from the entity's matching ability, or cleared and
            // disabled when it has none. Active and Ultimate follow the same pattern.
            if (livingEntity.Passive != null)
            {
                this.Passive.enabled = true;
                this.PassiveI.Texture = livingEntity.Passive.Icon;
                this.Passive.title = "Passive: " + livingEntity.Passive.name;
                this.Passive.text = livingEntity.Passive.Description;
                this.Passive.icon = livingEntity.Passive.Icon;
            }
            else
            {
                this.PassiveI.Texture = null;
                this.Passive.enabled = false;
            }

            if (livingEntity.Active != null)
            {
                this.Active.enabled = true;
                this.ActiveI.Texture = livingEntity.Active.Icon;
                this.Active.title = "Active: " + livingEntity.Active.name;
                this.Active.text = livingEntity.Active.Description;
                this.Active.icon = livingEntity.Active.Icon;
            }
            else
            {
                this.ActiveI.Texture = null;
                this.Active.enabled = false;
            }

            if (livingEntity.Ultimate != null)
            {
                this.Ultimate.enabled = true;
                this.UltimateI.Texture = livingEntity.Ultimate.Icon;
                this.Ultimate.title = "Ultimate: " + livingEntity.Ultimate.name;
                this.Ultimate.text = livingEntity.Ultimate.Description;
                this.Ultimate.icon = livingEntity.Ultimate.Icon;
            }
            else
            {
                this.UltimateI.Texture = null;
                this.Ultimate.enabled = false;
            }

            // The large model copies the prefab's first child at scale 8, with per-type offsets
            // and the same layer and LOD handling as the row previews.
            GameObject go = Instantiate(livingEntity.transform.GetChild(0).gameObject);
            go.transform.parent = this.ModelRoot.transform;
            go.transform.localScale = Vector3.one * 8;
            go.transform.localPosition = Vector3.zero + livingEntity.transform.GetChild(0).localPosition;
            if (livingEntity is Browurag)
            {
                go.transform.localPosition += new Vector3(4f, 0, 0);
            }

            go.transform.localEulerAngles = new Vector3(0, 40, 0);

            if (livingEntity is Crab)
            {
                go.transform.localPosition += new Vector3(0, 2, 0);
                go.transform.localEulerAngles = new Vector3(0, 180, 0);
                go.transform.localScale = Vector3.one * 3;
            }

            // Only fish play Swim, with the same time-scale compensation as the row's Idle
            // animation.
            if (livingEntity is Fish)
            {
                go.GetComponent<Animation>().Play("Swim");
                go.GetComponent<Animation>()["Swim"].speed = Time.timeScale > 0 ? 1f / Time.timeScale : 1f;
            }

            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = this.exampleButton.gameObject.layer;
            }

            foreach (LODGroup lodGroup in go.GetComponentsInChildren<LODGroup>(true))
            {
                Transform child = lodGroup.transform.GetChild(0);
                child.parent = lodGroup.transform.parent;
                child.transform.localPosition = Vector3.zero;
                child.transform.localScale = Vector3.one;
                Destroy(lodGroup.gameObject);
            }

            if (!achievementIsOk)
            {
                foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
                {
                    r.material = LockedMaterial;
                }
            }
        }

        /// <summary>
        /// Starts play as the selected entity only when the player can pay its cost and holds any
        /// required achievement; otherwise nothing happens.
        /// </summary>
        private void SPAWN()
        {
            var livingEntity = this.Buttons[this.Selected].ThisLivingEntity;
            
            RequiresAchievement achievement = livingEntity.GetComponent<RequiresAchievement>();
            bool achievementIsOk = true;
            if (achievement != null)
            {
                achievementIsOk = SteamStatsAndAchievements.IsAchieved(achievement.Achievement);
            }

            if (livingEntity.Cost <= PlayerCurrency.Amount && achievementIsOk)
            {
                // Stores the choice in the static CurrentlySelectedLivingEntity, turns spectating
                // off and turns the playtime menu.
                FishSelectButton.CurrentlySelectedLivingEntity = livingEntity;
                SpectateButton.IsSpectating = false;
                PlaytimeMenu.Instance.Turn(true);
                
                if (PlayerController.Instance != null)
                {
                    // When a PlayerController exists but Player.Exists is false, its current
                    // entity takes 1000000 damage from itself before the controller is destroyed.
                    if (!Player.Exists)
                    {
                        PlayerController.Instance.CurrentLivingEntity.TakeDamage(1000000, PlayerController.Instance.CurrentLivingEntity);
                    }

                    Destroy(PlayerController.Instance);
                }
            }
        }
    }
}
