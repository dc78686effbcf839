/*
 * Runs the single-player world end to end through the GameTest harness. Each test loads a map with
 * LoadMap and places either the player's fish (Play) or a computer-controlled one (Creature). It
 * then advances the engine with Step or StepUntil while pressing simulated keys and axes through
 * Input. Assertions read the map's ActiveThings and Things registries, the static
 * LivingEntity.FishAmountList counter, PlayerCurrency and the HUD singletons, so each test first
 * sets the statics it depends on. Events such as OnEat, OnCast, OnAdd and OnRemove are hooked
 * before stepping, so values are captured at the moment they change, and most tests end with
 * AssertCleanLog.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.Things.Insects;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The single-player world on the host's placeholder map: generators, the player's fish and the
    /// creatures, driven by the engine loop.
    /// </summary>
    public class WorldTests : GameTest
    {

        /// <summary>
        /// Counts the live things of type T on the map; a null name counts every T, otherwise only
        /// those whose GameObject name matches exactly, which is how spawned creatures are matched
        /// to their prefab's name.
        /// </summary>
        static int Count<T>(Map map, string name = null) where T : ActiveThing
        {
            return map.ActiveThings.OfType<T>().Count(t => name == null || t.name == name);
        }

        [Fact]
        public void TheMapFillsWithFoodAndCreaturesAtItsSpawns()
        {
            // No player yet, as in a new game: the creatures are spawned without one.
            PlayerController.Instance = null;
            Map map = LoadMap(true);
            NpcGenerator generator = map.GetComponent<NpcGenerator>();
            FoodGenerator food = map.GetComponent<FoodGenerator>();
            // One step lets the generator fill Fishes. Assert.Equal then compares it with the
            // spawns' prefabs element by element, so order matters as well as content.
            Step();
            Assert.Equal(generator.Fishes, map.NpcSpawns.Select(s => s.fish));

            // Each creature of the NPCS folder up to rarity x map amount (the evil king hatches evil crabs
            // beside it); plankton in full, the rest of the food to two thirds of its amount off a server.
            StepUntil(() => generator.Fishes.All(f => Count<LivingEntity>(map, f.name) >= (int)f.GetMaxCount())
                && Count<Plancton>(map) == food.PlanctonAmount
                && Count<Bumph>(map) == (int)System.Math.Ceiling(food.BumphAmount * 0.66f)
                && Count<Shrimp>(map) == (int)System.Math.Ceiling(food.ShrimpAmount * 0.66f)
                && Count<Insect>(map) == (int)System.Math.Ceiling(food.InsectAmount * 0.66f), 600);

            // Each creature is registered in its Map slot, counted by name and placed at its own spawn.
            foreach (LivingEntity prefab in generator.Fishes)
            {
                // Single needs exactly one spawn per prefab; a missing or duplicated spawn throws
                // and fails the test here.
                NPCSpawn spawn = map.NpcSpawns.Single(s => s.fish == prefab);
                List<LivingEntity> living = map.ActiveThings.OfType<LivingEntity>().Where(e => e.name == prefab.name).ToList();
                // The static per-name counter must agree with the live count, so a creature added
                // or removed without updating the counter shows up as a mismatch.
                Assert.Equal(living.Count, LivingEntity.FishAmountList[prefab.name]);
                Assert.All(living, e => Assert.Same(e, map.Things[e.ID]));
                // The bound is the corner distance of a box with half-side 0.7 x range around the
                // spawn: for range 10 that is 7 x 1.732 ≈ 12.12, plus 0.01 for float rounding.
                Assert.True(living.Count(e => Vector3.Distance(e.Home, spawn.transform.position) <= spawn.range * 0.7f * Mathf.Sqrt(3f) + 0.01f) >= (int)prefab.GetMaxCount());
            }
            AssertCleanLog();
        }

        [Fact]
        public void ARandomSpawnSearchEndsWhenNoGroundLiesUnderTheArea()
        {
            Map map = LoadMap(false);
            // The colliders on layer 8 act as ground here; moving each one to layer 0 leaves
            // nothing on that layer for the search to hit.
            foreach (Collider ground in map.GetComponentsInChildren<Collider>().Where(c => c.gameObject.layer == 8))
            {
                ground.gameObject.layer = 0;
            }
            // On another thread, so a search that never ends fails the test instead of hanging the run.
            var search = System.Threading.Tasks.Task.Run(() => map.GetComponent<NpcGenerator>().GetRandomTerrainSpawn());
            // Wait returns false after ten seconds, failing the assert even if the search is still
            // running.
            Assert.True(search.Wait(10000));
            // A result with a null collider is how the search reports that it found no ground.
            Assert.Null(search.Result.collider);
        }

        [Fact]
        public void EatingGivesTheComputedGainsAndALevelThatGrowsTheFish()
        {
            LoadMap(false);
            LivingEntity fish = Play("Goldfish", Spot);
            Step();
            // The fruit is created at the eater's position, so the bite reaches it without the
            // fish moving.
            Food fruit = ((GameObject)Object.Instantiate(Resources.Load<Food>("Food/Fruit").gameObject, fish._eater.transform.position, Quaternion.identity)).GetComponent<Food>();
            Step();
            // Half health leaves room for the gain, so a clamp at max health cannot hide it; the
            // small experience lets one meal pass the level threshold.
            fish.Health = fish.MaxHealth / 2f;
            fish.Experience = 0.01f;
            // Starting currency at zero makes the final amount equal to the meal's payout.
            PlayerCurrency.Amount = 0;
            float health = 0f, energy = 0f, experience = 0f, gain = 0f;
            // Each physics step overwrites these, so the last capture before OnEat is the baseline
            // the gains are measured from.
            fish.OnFixedUpdate += dt => { health = fish.Health; energy = fish.Energy; experience = fish.Experience; };
            fish.OnExperience += value => gain = value;
            float[] after = null;
            // The snapshot is taken inside OnEat, before later steps change the values again.
            fish.OnEat += thing => after = new[] { fish.Health, fish.Energy, fish.Experience };

            Input.SetKey(KeyCode.Mouse0, true);
            StepUntil(() => after != null, 200);
            Input.SetKey(KeyCode.Mouse0, false);

            // A fruit worth 4 gives nutrition 0.005 x 4: health and energy by the fruit's max health,
            // experience 0.02, and a Goldfish's currency 1 + 3 bonus + nutrition x 100.
            float nutrition = 0.005f * fruit.BonusValue;
            Assert.Equal(health + fruit.MaxHealth / 16f * nutrition, after[0], 5);
            Assert.Equal(energy + fruit.MaxHealth / 3f * nutrition, after[1], 5);
            Assert.Equal(nutrition, gain, 5);
            // The cast truncates, so with nutrition 0.02 the payout is 1 + 3 + 2 = 6.
            Assert.Equal(1 + 3 + (int)(nutrition * 100f), PlayerCurrency.Amount);

            // 0.01 + 0.02 passes the 0.3 x 0.6 / 7 a scale 0.3 fish needs: level 2, 0.1 bigger, rest kept.
            Assert.Equal(2, fish.Level);
            Assert.Equal(0.4f, fish.Scale, 5);
            // The remainder is kept: 0.01 + 0.02 - 0.0257 ≈ 0.0043 when the baseline is 0.01.
            Assert.Equal(experience + nutrition - 0.3f * 0.6f / 7f, after[2], 5);
            Assert.Equal("2", MyLevel.Instance.TextMesh.text);
            Assert.Contains("Level UP!", ConsoleText);

            // The fruit is pulled into the mouth and removed; the HUD's bars show the new values.
            Assert.False(fruit.enabled);
            // Unity's overloaded == makes a destroyed object equal null, which is how its removal
            // is detected.
            StepUntil(() => fruit == null, 60);
            // Bar widths are percentages: energy 0.5 gives a width of 50, and experience is shown
            // as a share of what the level needs.
            Assert.Equal(fish.Energy * 100f, MyEnergy.Instance.tiled.dimensions.x, 3);
            Assert.Equal(fish.Experience / fish.GetRequiredExp() * 100f, MyExperience.Instance.tiled.dimensions.x, 3);
            AssertCleanLog();
        }

        [Fact]
        public void ABiteDealsItsDamageHoldsThePreyAndTheBleedFollows()
        {
            LoadMap(false);
            LivingEntity pike = Play("Pike", Spot);
            LivingEntity prey = Creature("Goldfish", Spot + Vector3.forward * 0.5f);
            prey.Stunned = true;
            // The list receives each damage value dealt to the prey, in order; damage[0] is the
            // bite and the rest are bleed ticks.
            List<float> damage = Hits(prey);

            // The Bleed passive charges for five seconds.
            StepUntil(() => pike.PassiveValue >= 1f, 300);
            // The right button is held for a single step, which is enough to start the charged
            // active.
            Input.SetKey(KeyCode.Mouse1, true);
            Step();
            Input.SetKey(KeyCode.Mouse1, false);
            StepUntil(() => damage.Count > 0, 100);

            float bite = LivingEntity.CalculateDamage(pike.Scale) * pike.DamageStat;
            Assert.Equal(bite, damage[0], 5);
            // Health checked against max minus the bite shows the prey was at full health and took
            // nothing else.
            Assert.Equal(prey.MaxHealth - bite, prey.Health, 5);
            Assert.Same(pike, prey.LastDamage);
            // The joint ties the prey's body to the pike, and Bitten is filled on both sides while
            // it holds.
            Assert.Same(prey.rigidbody, pike._joint.connectedBody);
            Assert.Contains(prey, pike.Bitten);
            Assert.Contains(pike, prey.Bitten);

            // Five bleed ticks of the charged bite over three seconds, each again times DamageStat;
            // then the bite lets go and leaves blood on the prey.
            StepUntil(() => damage.Count == 6, 200);
            // Each tick is bite / 5 x DamageStat, so DamageStat counts twice on top of
            // CalculateDamage.
            Assert.All(damage.Skip(1), d => Assert.Equal(bite / 5f * pike.DamageStat, d, 5));
            // The joint is destroyed when the bite lets go, and Bitten is cleared with it.
            StepUntil(() => pike._joint == null, 100);
            Assert.Empty(pike.Bitten);
            Assert.Contains(prey.GetComponentsInChildren<Transform>(), t => t.name == "BloodOP(Clone)");
            AssertCleanLog();
        }

        [Fact]
        public void AHunterBitesPreyTooLargeToSwallowInsteadOfEatingIt()
        {
            LoadMap(false);
            LivingEntity prey = Creature("Goldfish", Spot);
            LivingEntity hunter = Creature("Catfish", Spot - Vector3.forward * 2f);
            prey.Stunned = true;
            var casts = new List<ThingAction.Type>();
            hunter.OnCast += (type, start) =>
            {
                if (start)
                {
                    casts.Add(type);
                }
            };
            var eaten = new List<ActiveThing>();
            hunter.OnEat += eaten.Add;
            Step();
            // This is the test's precondition: if the prey were small enough to swallow, the
            // hunter could eat it and the bite path would not be exercised.
            Assert.True(prey.Scale >= hunter.Scale * LivingEntity.EAT_SCALE);

            hunter.TargetToEat = prey;
            // The target and the Killing state are set directly rather than waiting for the hunter
            // to choose them.
            hunter.state = LivingEntity.State.Killing;
            StepUntil(() => prey.Health < prey.MaxHealth, 1500);

            Assert.NotEmpty(casts);
            // Only casts reported with start true were recorded, and every one of them must be a
            // Bite.
            Assert.All(casts, type => Assert.Equal(ThingAction.Type.Bite, type));
            Assert.Empty(eaten);
            Assert.Same(hunter, prey.LastDamage);
            Assert.Same(prey, hunter.BittenInto);
            Assert.True(prey.enabled);
            Assert.Contains(prey, Map.Instance.ActiveThings);
            AssertCleanLog();
        }

        [Fact]
        public void ACorpsePastItsThresholdDropsMeatWorthItsExpValue()
        {
            LoadMap(false);
            LivingEntity killer = Creature("Pike", Spot);
            LivingEntity body = Creature("Catfish", Spot + Vector3.right * 40f);
            var meat = new List<Food>();
            // Every Meat added to the map is collected, so the drop can be checked in order.
            Map.Instance.OnAdd += thing =>
            {
                if (thing is Meat)
                {
                    meat.Add((Food)thing);
                }
            };
            Step();

            // Dead below zero, but a corpse stays until it is past -0.75 x max health.
            body.TakeDamage(body.MaxHealth * 1.5f, killer);
            Step(10);
            Assert.True(body.Dead);
            // Unity's == is false here only because the corpse still exists.
            Assert.True(body != null);
            Assert.Empty(meat);

            // The value is read before the final blow, since the body is destroyed by it.
            float value = body.GetExpValue();
            // Another 0.5 x max takes health to -1.0 x max, past the threshold.
            body.TakeDamage(body.MaxHealth * 0.5f, killer);
            Step();

            // Scale 0.9 on Normal: 0.9 x 0.9 x 12 x 1.25 = 12.15, paid as Meat1 (9), then Meat3 (1)
            // until less than 0.1 is left.
            Assert.Equal(12.15f, value, 4);
            Assert.Equal(new[] { "Food/Meat/Meat1", "Food/Meat/Meat3", "Food/Meat/Meat3", "Food/Meat/Meat3", "Food/Meat/Meat3" }, meat.Select(m => m.Refe.path));
            // The pieces may overshoot the value by up to 1 but fall short by no more than 0.1: 9
            // + 4 x 1 = 13 is 0.85 over 12.15.
            Assert.InRange(meat.Sum(m => m.BonusValue) - value, -0.1f, 1f);
            Assert.True(body == null);
            // The name's counter drops back to zero once the corpse is destroyed.
            Assert.Equal(0, LivingEntity.FishAmountList["Catfish"]);
            AssertCleanLog();
        }

        [Fact]
        public void TheRespawnSpawnsTheSelectedFishAndChargesItsCost()
        {
            Map map = LoadMap(false);
            // Clearing the selection makes the null check after a failed purchase meaningful.
            FishSelectButton.CurrentlySelectedLivingEntity = null;
            PlayerCurrency.Amount = 5;
            var filter = Object.FindObjectOfType<FishSelectFilterButton>();
            // The play button is found by the message it sends on click.
            tk2dUIItem play = filter.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == "SPAWN");
            // Clicking the filter fills its slider with the selection buttons.
            filter.GetComponent<tk2dUIItem>().SimulateClick();
            Step();

            // The playable creatures the map spawns, smallest first.
            FishSelectButton[] buttons = filter.parentSlider.gameObject.GetComponentsInChildren<FishSelectButton>(true).Where(b => b.ThisLivingEntity != null).ToArray();
            Assert.Equal(new[] { "Piranha", "Goldfish", "Zibra", "Trout", "Pike", "Lobster", "Octopus", "Bonrex", "MorayEel", "TigerShark" }, buttons.Select(b => b.ThisLivingEntity.name));
            buttons[2].GetComponent<tk2dUIItem>().SimulateClick();
            Assert.Equal("10", filter.Price.text);

            // Five points do not buy a Zibra; fifteen do.
            play.SimulateClick();
            // With 5 points and a price of 10, the purchase is refused and nothing is selected.
            Assert.Null(FishSelectButton.CurrentlySelectedLivingEntity);
            PlayerCurrency.Amount = 15;
            play.SimulateClick();
            Assert.Same(buttons[2].ThisLivingEntity, FishSelectButton.CurrentlySelectedLivingEntity);

            // Until Space is pressed the player has no fish, so PlayerController.Instance stays
            // null.
            StepUntil(() => ConsoleText.Contains("Press [Space] if you're ready"), 400);
            Assert.True(PlayerController.Instance == null);
            Input.SetKey(KeyCode.Space, true);
            Step();
            Input.SetKey(KeyCode.Space, false);
            Step();

            LivingEntity fish = PlayerController.Instance.CurrentLivingEntity;
            NPCSpawn spawn = map.NpcSpawns.Single(s => s.fish.name == "Zibra");
            Assert.Equal("Zibra", fish.name);
            Assert.True(fish.IsMyPlayer);
            // The 10-point price is taken from the 15: 15 - 10 = 5.
            Assert.Equal(5, PlayerCurrency.Amount);
            Assert.Equal(1, LivingEntity.FishAmountList["Zibra"]);
            Assert.Equal(fish.MinSize, fish.Scale);
            // The player's home lies within the same spawn bound as the creatures' homes.
            Assert.True(Vector3.Distance(fish.Home, spawn.transform.position) <= spawn.range * 0.7f * Mathf.Sqrt(3f) + 0.01f);
            Assert.True(PlaytimeMenu.STATE);
            Assert.True(MyActive.Instance.gameObject.activeSelf);
            Assert.False(MyPassive.Instance.gameObject.activeSelf);
            AssertCleanLog();
        }

        [Fact]
        public void TheMapsWallsHoldAFishSwimmingIntoThemAndACrabDrivenIntoTheFarCorner()
        {
            LoadMap(false);
            // The fish starts one unit from the wall at x = 0, and the crab two units from the
            // corner at (100, 100).
            LivingEntity fish = Creature("Goldfish", new Vector3(1f, -20f, 50f));
            LivingEntity crab = Creature("RedCrab", new Vector3(98f, -20f, 98f));
            Step();
            for (int i = 0; i < 40; i++)
            {
                // Velocity is set again before every step, overriding whatever the last collision
                // left.
                fish.rigidbody.velocity = Vector3.left * 30f;
                crab.rigidbody.velocity = new Vector3(5f, 0f, 5f);
                Step();
            }
            Assert.InRange(fish.transform.position.x, 0f, 1f);
            Assert.InRange(crab.transform.position.x, 99f, 100f);
            Assert.InRange(crab.transform.position.z, 99f, 100f);
        }

        [Fact]
        public void AMinuteOnTheRiverMapMovesThePlayerAndTheGeneratorsReplaceWhatIsEaten()
        {
            Map map = LoadMap(true);
            var removed = new List<Thing>();
            int refills = 0;
            // Food is counted as a refill only after some food has been removed, so additions made
            // before any removal are ignored.
            map.OnAdd += thing =>
            {
                if (thing is Food && removed.Count > 0)
                {
                    refills++;
                }
            };
            map.OnRemove += thing =>
            {
                if (thing is Food)
                {
                    removed.Add(thing);
                }
            };
            Vector3 start = new Vector3(50f, -25f, 50f);
            // The player's fish starts near the middle of the map, at height -25.
            LivingEntity fish = Play("Zibra", start);
            Input.SetKey(KeyCode.W, true);
            Input.SetAxis("Mouse X", 0.3f);
            // Sixty blocks of 50 steps; the left button is held every other block, so the fish
            // bites repeatedly as W moves it forward and Mouse X turns it.
            for (int second = 0; second < 60; second++)
            {
                Input.SetKey(KeyCode.Mouse0, second % 2 == 0);
                Step(50);
            }
            Input.SetKey(KeyCode.W, false);
            Input.SetKey(KeyCode.Mouse0, false);
            Input.SetAxis("Mouse X", 0f);

            // A fish that moved under input ends more than 5 units from its start.
            Assert.True(Vector3.Distance(start, fish.transform.position) > 5f);
            Assert.NotEmpty(removed);
            Assert.True(refills > 0);
            AssertCleanLog();
        }
    }
}
