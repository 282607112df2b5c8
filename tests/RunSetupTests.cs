/*
 * Covers what happens at run start and run end. StartRun adds a Run with a chosen difficulty and
 * steps once so start-up code runs; EndRun destroys it and steps so teardown runs. Tests then read
 * the boss skill cooldowns on CoreChanges, the hardMode flag and the AI skill drivers on the boss
 * master prefabs. These are shared objects, so each test puts them back in finally. The cooldowns
 * are restored by starting and ending a Normal run, and hard mode by restoring the config and
 * calling Main.UpdateSkillDrivers.
 */
using System.Linq;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class RunSetupTests
    {
        static Run StartRun(DifficultyIndex difficulty)
        {
            Run run = new GameObject("Run").AddComponent<Run>();
            run.selectedDifficulty = difficulty;
            // One step lets the run's start handlers apply the difficulty-based changes before the
            // caller reads them.
            StandIn.World.Step();
            return run;
        }

        static void EndRun(Run run)
        {
            // Object.Destroy is deferred by Unity, so the Step afterwards is what actually tears
            // the run down.
            Object.Destroy(run.gameObject);
            StandIn.World.Step();
        }

        [Fact]
        public void RunStartSetsTheBossCooldownsByDifficulty()
        {
            Game.Reset();
            try
            {
                EndRun(StartRun(DifficultyIndex.Normal));
                // Normal gives 5.5 s for the slam and 20 s for the rain. Eclipse7 below gives 8.25
                // s and 30 s, each 1.5 times as long.
                Assert.Equal(5.5f, CoreChanges.slamSkill.baseRechargeInterval);
                Assert.Equal(20f, CoreChanges.rainSkill.baseRechargeInterval);
                Assert.Contains(CoreChanges.slamSkill, SkillCatalog._allSkillDefs);
                Assert.Equal("FissureSlamWindup", CoreChanges.slamSkill.skillName);
                Assert.Equal("CorruptedPaths", CoreChanges.rainSkill.skillName);

                EndRun(StartRun(DifficultyIndex.Eclipse7));
                Assert.Equal(8.25f, CoreChanges.slamSkill.baseRechargeInterval);
                Assert.Equal(30f, CoreChanges.rainSkill.baseRechargeInterval);
            }
            finally
            {
                // Ends with a Normal run so the shared skill defs carry Normal cooldowns for later
                // tests.
                EndRun(StartRun(DifficultyIndex.Normal));
            }
        }

        [Fact]
        public void ForceHardModeWidensTheSwatUntilTheRunEnds()
        {
            Game.Reset();
            // The single driver named SwatAwayPlayers on the phase 2 master prefab; its
            // maxDistance is the value hard mode changes.
            AISkillDriver swat = Main.fs2MasterPrefab.GetComponents<AISkillDriver>().Single(d => d.customName == "SwatAwayPlayers");
            bool force = Configs.forceHardMode;
            try
            {
                Run run = StartRun(DifficultyIndex.Normal);
                Assert.False(Main.hardMode);
                Assert.Equal(60f, swat.maxDistance);
                EndRun(run);

                // With the config forced on, a Normal run still starts in hard mode and widens the
                // swat from 60 to 100. Ending the run clears the flag again.
                Configs.forceHardMode = true;
                run = StartRun(DifficultyIndex.Normal);
                Assert.True(Main.hardMode);
                Assert.Equal(100f, swat.maxDistance);
                EndRun(run);
                Assert.False(Main.hardMode);
            }
            finally
            {
                Configs.forceHardMode = force;
                Main.hardMode = false;
                // Rewrites the driver distances from the restored flag so the prefab leaves the
                // test at its normal value.
                Main.UpdateSkillDrivers();
            }
        }

        [Fact]
        public void PhaseTwoAndThreeMastersHoldThePillarDriverEighth()
        {
            // Reading PluginHost.Plugin makes sure the plugin has started before the prefabs are
            // inspected.
            _ = PluginHost.Plugin;
            // The expected driver order for the phase 2 master. The phase 3 master must match it
            // except at slot 4.
            var old2 = new[] { "FissureSlam", "SwatAwayPlayers", "Corrupted Paths (Step Brothers)", "Lunar Rain", "LunarGaze", "PrimeDevastator", "Follow Last Known Target", "moveAroundPillars", "Chase", "Wander" };
            Assert.Equal(old2, Main.fs2MasterPrefab.GetComponents<AISkillDriver>().Select(d => d.customName));
            old2[4] = "LunarGazePlus";
            Assert.Equal(old2, Main.fs3MasterPrefab.GetComponents<AISkillDriver>().Select(d => d.customName));
            // Slot 7 is moveAroundPillars, which moves toward a custom target and has a max
            // distance of 40.
            AISkillDriver pillars = Main.fs3MasterPrefab.GetComponents<AISkillDriver>()[7];
            Assert.Equal(AISkillDriver.TargetType.Custom, pillars.moveTargetType);
            Assert.Equal(40f, pillars.maxDistance);
        }
    }
}
