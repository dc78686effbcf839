/*
 * Tests of the creatures, each run against a freshly loaded map through the GameTest base class.
 * Each test sets a game mode if it needs one, loads the map, and spawns creatures. Play gives a
 * creature the player controls, and Creature gives an AI one. The test then presses keys or calls
 * game methods directly, steps the game forward, and asserts on state, damage or achievements.
 * Damage is observed through the list that Hits returns, and most tests end with AssertCleanLog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using Assets.Code.UI.Extensions;
using UnityEngine;
using Xunit;
using Achievement = SteamStatsAndAchievements.Achievement;

namespace Game.Tests
{
    /// <summary>
    /// The creatures of the NPCS folder: the crabs and their claw, the bite of a fish in Simulation
    /// mode, the abilities' rules, what a creature sees, a Nilin's counterattack, an octopus's eyes
    /// and wounds, and the crab achievements.
    /// </summary>
    public class CreatureTests : GameTest
    {
        /// <summary>
        /// A spawn point on the ground, shared by the tests whose crabs must stand on the floor.
        /// </summary>
        static readonly Vector3 Floor = new Vector3(20f, -49f, 20f);

        [Fact]
        public void CrabMadnessOffersTheCrabsAndACrabPlaysWithItsClaw()
        {
            Gameplay.Instance.GameMode = Gameplay.Mode.Crab_madness;
            LoadMap(false);
            var filter = Object.FindObjectOfType<FishSelectFilterButton>();
            Click(filter);
            Step();
            FishSelectButton[] buttons = filter.parentSlider.GetComponentsInChildren<FishSelectButton>();
            // The three crabs must appear in exactly this order, so reordering the selection list
            // breaks this test.
            Assert.Equal(new[] { "RedCrab", "GreenKingCrab", "RedKingCrab" }, buttons.Select(b => b.ThisLivingEntity.name));
            Click(buttons[1]);
            Assert.Equal("Ultimate: Flip", filter.Ultimate.title);
            Click(buttons[0]);
            // The spawn button is found by its click message name; Single throws if none or more
            // than one item has it.
            Click(filter.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == "SPAWN"));
            Assert.Same(buttons[0].ThisLivingEntity, FishSelectButton.CurrentlySelectedLivingEntity);

            // On the ground, the prey in its damager: the attack key casts the Claw, which hits once.
            var crab = (Crab)Play("RedCrab", Floor);
            Step(20);
            // The prey is placed at the crab's damager, so the claw hits without the crab moving.
            LivingEntity prey = Creature("Goldfish", crab.Damager.transform.position);
            prey.Stunned = true;
            // Hits is set up after the prey is created; damage.Single() below proves that exactly
            // one hit landed.
            List<float> damage = Hits(prey);
            Step();
            Press(KeyCode.Mouse1);
            Assert.IsType<Claw>(crab.Action);
            StepUntil(() => damage.Count > 0, 100);
            // The expected hit is the scaled base damage times the crab's DamageStat, compared to
            // 5 decimal places.
            Assert.Equal(LivingEntity.CalculateDamage(crab.Scale) * crab.DamageStat, damage.Single(), 5);
            Assert.Same(prey.rigidbody, crab._joint.connectedBody);
            AssertCleanLog();
        }

        [Fact]
        public void InSimulationModeAFishBitesFromItsNeck()
        {
            Gameplay.Instance.GameMode = Gameplay.Mode.Simulation;
            LoadMap(false);
            var pike = (Fish)Play("Pike", Spot);
            LivingEntity prey = Creature("Goldfish", Spot + Vector3.forward * 0.5f);
            prey.Stunned = true;
            Press(KeyCode.Mouse1);
            // Waits, with a limit of 100, until the bite has taken any health at all.
            StepUntil(() => prey.Health < prey.MaxHealth, 100);

            // The neck is the body the jaw hangs from: it holds the prey and is joined to the fish.
            Assert.Same(pike.GetComponentInChildren<Jaw>().transform.parent.gameObject, pike.NeckRigidbody.gameObject);
            Assert.Same(pike.NeckRigidbody.gameObject, pike._joint.gameObject);
            Assert.Same(prey.rigidbody, pike._joint.connectedBody);
            Assert.Same(pike.rigidbody, pike.NeckJoint.connectedBody);
            AssertCleanLog();
        }

        [Fact]
        public void HitsSpeedAndTimeChargeThePassives()
        {
            LoadMap(false);
            LivingEntity prey = Creature("BigBoss", Spot + Vector3.right * 10f);
            LivingEntity ambusher = Creature("Dragonfish", Spot);
            LivingEntity enraged = Creature("Browurag", Spot + Vector3.forward * 10f);
            LivingEntity thirsty = Creature("Piranha", Spot + Vector3.back * 10f);
            LivingEntity devourer = Creature("TigerShark", Spot + Vector3.up * 10f);
            foreach (LivingEntity e in new[] { prey, ambusher, enraged, thirsty, devourer })
            {
                e.Stunned = true;
            }
            Step(50);
            List<float> damage = Hits(prey);

            // Ambush: at twice its MovemSpeed a hit takes 0.4 of charge, x 2.5: double damage.
            ambusher.Magnitude = ambusher.MovemSpeed * 2f;
            // Magnitude is set directly, so the speed ratio is exactly 2 and the charge it gives
            // is exactly 0.4.
            ambusher.DealDamage(prey, 0.1f);
            Assert.Equal(0.4f, ambusher.PassiveValue, 5);
            Assert.Equal(0.1f * Fish("Dragonfish").DamageStat * 2f, damage.Last(), 5);

            // Rage: five hits fill it; full, damage is 1.5 times and attack speed twice the base.
            for (int i = 0; i < 5; i++)
            {
                // Five hits of 0.01 each; the resulting rage stats are checked only after the Step
                // below.
                enraged.DealDamage(prey, 0.01f);
            }
            // Bloodthirst: each hit adds 0.4; from 0.9 on a hit lunges at the target.
            for (int i = 0; i < 3; i++)
            {
                // At 0.4 a hit, the charge goes 0.4, 0.8, then past 0.9, so the third hit lunges.
                thirsty.DealDamage(prey, 0.01f);
            }
            // Devour: a tenth a second widens the mouth by half the charge; a hit clears it.
            Assert.Equal(0.1f, devourer.PassiveValue, 2);
            // For example, with a base EatModifier of 1 and a charge of 0.1, the mouth is 1 × (1 +
            // 0.05) = 1.05.
            Assert.Equal(Fish("TigerShark").EatModifier * (1f + devourer.PassiveValue * 0.5f), devourer.EatModifier, 5);
            devourer.DealDamage(prey, 0.01f);
            Assert.Equal(0f, devourer.PassiveValue);
            // The stat checks below read values after this one step.
            Step();

            Assert.Equal(Fish("Browurag").DamageStat * 1.5f, enraged.DamageStat, 3);
            Assert.Equal(Fish("Browurag").AttackSpeed * 2f, enraged.AttackSpeed, 3);
            Assert.Equal(Fish("Piranha").DamageStat + thirsty.PassiveValue, thirsty.DamageStat, 5);
            // The lunge shows as velocity toward the prey above 4 units per unit of scale.
            Assert.True(Vector3.Dot(thirsty.rigidbody.velocity, (prey.Position - thirsty.Position).normalized) > 4f * thirsty.Scale);
            AssertCleanLog();
        }

        [Fact]
        public void TheViewTakesInWhatIsAheadAndDropsWhatIsGone()
        {
            LoadMap(false);
            LivingEntity watcher = Creature("Goldfish", Spot);
            watcher.Stunned = true;
            // It faces about +z; its view's sphere lies 0.4 of the range ahead, so 0.8 of the range
            // ahead is inside it and 0.8 behind is not.
            Vector3 reach = Vector3.forward * watcher.GroupRange * 0.8f;
            LivingEntity ahead = Creature("Pike", Spot + reach);
            LivingEntity behind = Creature("Pike", Spot - reach);
            ahead.Stunned = behind.Stunned = true;
            // Forty steps give the view time to collect what is in its sphere.
            Step(40);
            Assert.Contains(ahead, watcher.View.thingsIn);
            Assert.DoesNotContain(behind, watcher.View.thingsIn);

            // A thing destroyed in the list is dropped from it.
            Object.Destroy(ahead.gameObject);
            Step(40);
            // The destroyed pike must be gone from the list, not left in it as a destroyed object
            // that compares equal to null.
            Assert.DoesNotContain(watcher.View.thingsIn, t => t == null);
            AssertCleanLog();
        }

        [Fact]
        public void ANilinFightsBackOnlyAgainstAMuchSmallerAttacker()
        {
            LoadMap(false);
            LivingEntity nilin = Creature("Nilin", Spot);
            LivingEntity attacker = Creature("Goldfish", Spot + Vector3.right * 5f);
            Step();
            // At equal size the Nilin escapes; at half its size (below), the same hit makes it
            // attack the attacker.
            attacker.Scale = nilin.Scale;
            attacker.DealDamage(nilin, 0.01f);
            Assert.Equal(LivingEntity.State.Escaping, nilin.state);
            attacker.Scale = nilin.Scale / 2f;
            attacker.DealDamage(nilin, 0.01f);
            Assert.Equal(LivingEntity.State.Killing, nilin.state);
            Assert.Same(attacker, nilin.TargetToEat);
            AssertCleanLog();
        }

        [Fact]
        public void AnOctopusEyeTiltsBackWithItsAngerAndArrowKeysLeaveItsWoundsAlone()
        {
            LoadMap(false);
            LivingEntity octopus = Creature("Octopus", InGameCamera.Instance.transform.position + Vector3.forward * 2f);
            octopus.Stunned = true;
            // Near the camera it turns to high detail, which shows its wounds, within 2 seconds.
            Step(120);
            Press(KeyCode.LeftArrow);
            // The decal projector list is private, so it is read by reflection; it must still be
            // empty after the arrow key.
            var wounds = (System.Collections.IList)typeof(DecalRenderer).GetField("m_DecalProjectors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(octopus.WoundDecals);
            Assert.Empty(wounds);

            Transform eye = octopus.GetEyes[0].transform;
            Quaternion rest = eye.localRotation;
            octopus.Anger = 1f;
            // After 400 steps at full anger, the eye must end within 1 degree of its rest
            // rotation.
            Step(400);
            Assert.InRange(Quaternion.Angle(rest, eye.localRotation), 0f, 1f);
            AssertCleanLog();
        }

        [Fact]
        public void SnapChargesWhileTheBiteIsHeldAndSpendsItOnTheHit()
        {
            LoadMap(false);
            LivingEntity eel = Play("MorayEel", Spot);
            LivingEntity prey = Creature("BigBoss", Spot + Vector3.forward * 2f);
            prey.Stunned = true;
            List<float> damage = Hits(prey);
            float charge = 0f;
            // Records the charge at the moment of the hit, before the hit spends it.
            eel.BeforeDealDamage += (thing, d) => charge = eel.PassiveValue;

            Input.SetKey(KeyCode.Mouse1, true);
            Step(50);
            // Holding the bite for 50 steps must build a charge between 0.3 and 0.5, which also
            // raises DamageStat by the same fraction.
            Assert.InRange(eel.PassiveValue, 0.3f, 0.5f);
            Assert.Equal(Fish("MorayEel").DamageStat * (1f + eel.PassiveValue), eel.DamageStat, 5);
            Input.SetKey(KeyCode.Mouse1, false);
            StepUntil(() => damage.Count > 0, 100);

            Assert.InRange(charge, 0.3f, 0.5f);
            // For example, a charge of 0.4 gives a hit 1.4 times the scaled base damage; the
            // charge then returns to 0.
            Assert.Equal(LivingEntity.CalculateDamage(eel.Scale) * Fish("MorayEel").DamageStat * (1f + charge), damage.Single(), 3);
            Assert.Equal(0f, eel.PassiveValue, 2);
            AssertCleanLog();
        }

        [Fact]
        public void CamouflageHidesACreatureLyingStillBesideTheMapsRockUntilItSwims()
        {
            // The rock is the single box collider named Rock in the loaded map; the octopus lies
            // 1.5 units from it on the floor.
            Transform rock = LoadMap(false).GetComponentsInChildren<BoxCollider>().Single(c => c.name == "Rock").transform;
            LivingEntity octopus = Creature("Octopus", new Vector3(rock.position.x - 1.5f, Floor.y, rock.position.z));
            octopus.Stunned = true;

            // Waits up to 600 steps for camouflage; full charge means PassiveValue is at least
            // 0.9.
            StepUntil(() => octopus.Invisible, 600);
            Assert.True(octopus.PassiveValue >= 0.9f);
            Assert.NotEmpty(octopus.GetEyes);
            Assert.All(octopus.GetEyes, eye => Assert.False(eye.gameObject.activeSelf));
            // Only the renderers that are not high detail must be hidden.
            Assert.All(octopus.GetDetailRenderers.Where(r => !r.HD), r => Assert.False(r.Renderer.enabled));

            // Swimming alone must end the camouflage within one step, clear the charge, and show
            // the eyes again.
            octopus.IsSwimming = true;
            Step();
            Assert.False(octopus.Invisible);
            Assert.Equal(0f, octopus.PassiveValue);
            Assert.All(octopus.GetEyes, eye => Assert.True(eye.gameObject.activeSelf));
            AssertCleanLog();
        }

        [Fact]
        public void TheEvilKingCrabHatchesAGroupThatItsLeaderChargeCounts()
        {
            LoadMap(false);
            LivingEntity king = Creature("EvilKingCrab", Floor);
            int members = 0;
            float charge = 0f;
            // Group size and charge are sampled in the same fixed update, so the ratio checked
            // below matches one moment.
            king.OnFixedUpdate += dt =>
            {
                members = king.Group == null ? 0 : king.Group.LivingEntityes.Count;
                charge = king.PassiveValue;
            };
            StepUntil(() => members >= 3, 1500);

            // Each follower is an EvilCrab hatched from an egg at the king, which leads for good.
            Assert.Same(king, king.Group.Leader);
            Assert.All(king.Group.LivingEntityes.Where(e => e != king), e => Assert.IsType<EvilCrab>(e));
            // The leader's charge is the member count over 40; for example, 3 members give 0.075.
            Assert.Equal(members / 40f, charge, 5);
            AssertCleanLog();
        }

        [Fact]
        public void AGreenKingThatClawsTheFallenScepterTakesItAndTheConquerorAchievement()
        {
            Gameplay.Instance.GameMode = Gameplay.Mode.Crab_madness;
            LoadMap(false);

            // The evil king drops its scepter as it dies.
            var evil = (EvilKingCrab)Creature("EvilKingCrab", Floor);
            Step(2);
            // Damage of twice the maximum health, with no attacker, kills the evil king outright.
            evil.TakeDamage(evil.MaxHealth * 2f, null);
            KingScepter scepter = evil.scepter;
            // Waits until the dropped scepter has a rigidbody and has come to rest.
            StepUntil(() => scepter.rigidbody != null && scepter.rigidbody.velocity.magnitude < 0.01f, 200);
            // The green king is spawned half a unit behind the scepter along z, so its claw
            // reaches it.
            var king = (GreenKingCrab)Play("GreenKingCrab", scepter.transform.position - Vector3.forward * 0.5f);
            Step(10);
            Press(KeyCode.Mouse1);
            StepUntil(() => SteamStatsAndAchievements.IsAchieved(Achievement.ACH_CONQUEROR_CRAB2), 100);
            // Taking the scepter parents it to the green king's left arm.
            Assert.Same(king.leftArm, scepter.transform.parent);
            AssertCleanLog();
        }
    }
}
