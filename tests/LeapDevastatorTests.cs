/*
 * Tests the phase-two boss's leap and Prime Devastator. The leap locks the other skills and starts
 * a cascade of lightning strikes, and a hard-mode landing lays rings or spiral arms. The
 * devastator teleports the boss to the centre and sets six orbs orbiting, and an orb leaves a
 * debuff, damage ticks and a tesla visual. Recorder hooks
 * LightningStrikeInstance.SetupDefaultBlastInfo to collect strikes, and each test adds it and
 * takes it off again. Arena builds the arena with a grid of ground nodes for strikes to land on.
 * Static settings a test changes are restored in finally.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates.FalseSonBoss;
using EntityStates.PrimeMeridian;
using RoR2;
using RoR2.Projectile;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class LeapDevastatorTests
    {
        [Fact]
        public void LeapBlocksTheSkillsAndStartsTheCascade()
        {
            Game.Reset();
            float oldSpeed = Main.strikeSpeed;
            var strikes = new List<LightningStrikeInstance>();
            On.RoR2.LightningStrikeInstance.hook_SetupDefaultBlastInfo record = Recorder(strikes);
            On.RoR2.LightningStrikeInstance.SetupDefaultBlastInfo += record;
            try
            {
                // At strike speed 1.2 a round comes every 1.2 × 1.5 / 25 = 0.072 s, so 2.5 s hold
                // 34 full rounds, giving the 34 × 4 to 34 × 5 range checked below.
                Main.strikeSpeed = 1.2f;
                MeridianEventTriggerInteraction arena = Arena();
                CharacterBody boss = Boss(new Vector3(0f, 0f, 20f));
                var manager = boss.masterObject.GetComponent<Main.StormboundSkillManager>();
                // The boss's body machine is found by its custom name.
                EntityStateMachine.FindByCustomName(boss.gameObject, "Body").SetNextState(new LunarGazeLeap());
                StandIn.World.Step();

                // The lock spans the laser's charge plus fire. For example, 15 s of fire with a 3
                // s charge gives 18 s, with 18.5, 20.5 and 18 for the three slots.
                float locked = Configs.laserDuration + LunarGazeLaserCharge.duration;
                Assert.Equal(locked + 0.5f, manager.timers[1], 1);
                Assert.Equal(locked + 2.5f, manager.timers[2], 1);
                Assert.Equal(locked, manager.timers[3], 1);
                // The three locked skills have no stock.
                Assert.All(new[] { boss.skillLocator.secondary, boss.skillLocator.utility, boss.skillLocator.special }, s => Assert.Equal(0, s.maxStock));
                StandIn.World.Run(2.9f);
                Assert.IsType<LunarGazeLaserCharge>(arena.colossusHead.GetComponent<EntityStateMachine>().state);
                // After 2.9 s the head is charging its laser, and the primary skill was never
                // locked.
                Assert.NotEqual(0, boss.skillLocator.primary.maxStock);

                // 2.5 s of rounds every 1.2 * 1.5 / 25 s, each of 4 or 5 strikes at unused nodes, landing 1.8 s later.
                Assert.InRange(strikes.Count, 34 * 4, 34 * 5);
                // Every strike lands 1.8 s after it is set up.
                Assert.All(strikes, s => Assert.Equal(1.8f, s.workingImpactDelay, 4));
                // No two strikes share an impact point.
                Assert.Equal(strikes.Count, strikes.Select(s => s.impactPosition).Distinct().Count());
                // Some strikes have already landed within the 2.9 s.
                Assert.Contains(strikes, s => s.hasStruck);
            }
            finally
            {
                On.RoR2.LightningStrikeInstance.SetupDefaultBlastInfo -= record;
                Main.strikeSpeed = oldSpeed;
            }
        }

        [Fact]
        public void HardModeLandingLaysRingsOrSpiralArms()
        {
            Game.Reset();
            bool oldHard = Main.hardMode;
            var strikes = new List<LightningStrikeInstance>();
            On.RoR2.LightningStrikeInstance.hook_SetupDefaultBlastInfo record = Recorder(strikes);
            On.RoR2.LightningStrikeInstance.SetupDefaultBlastInfo += record;
            try
            {
                Main.hardMode = true;
                Arena();
                CharacterBody boss = Boss(new Vector3(0f, 0f, 20f));
                var seen = new HashSet<int>();
                // Eight landings are made so both patterns get a chance to appear.
                for (int i = 0; i < 8; i++)
                {
                    strikes.Clear();
                    // SetState enters the exit leap at once, so its strikes are set up within this
                    // call.
                    EntityStateMachine.FindByCustomName(boss.gameObject, "Body").SetState(new LunarGazeExitLeap());
                    // Only strikes with at least 1.5 s delay count as the pattern.
                    List<LightningStrikeInstance> pattern = strikes.Where(s => s.workingImpactDelay >= 1.5f).ToList();
                    seen.Add(pattern.Count);
                    // A count of 81 means rings: each strike lies 25, 45 or 65 m out and lands at
                    // 1.5, 2 or 2.5 s, matching its ring. Any other count means spiral arms, with
                    // delays from 1.75 to 2.35 s.
                    if (pattern.Count == 81)
                        Assert.All(pattern, s => Assert.Contains((Mathf.Round(s.impactPosition.magnitude), s.workingImpactDelay), new[] { (25f, 1.5f), (45f, 2f), (65f, 2.5f) }));
                    else
                        Assert.All(pattern, s => Assert.InRange(s.workingImpactDelay, 1.75f, 2.35f + 1e-4f));
                }
                // Across the eight landings both counts must appear, and no other count.
                Assert.Equal(new HashSet<int> { 81, 104 }, seen);
            }
            finally
            {
                On.RoR2.LightningStrikeInstance.SetupDefaultBlastInfo -= record;
                Main.hardMode = oldHard;
            }
        }

        [Fact]
        public void PrimeDevastatorTeleportsToTheCentreAndOrbitsSixOrbs()
        {
            Game.Reset();
            MeridianEventTriggerInteraction arena = Arena();
            CharacterBody boss = Boss(new Vector3(30f, 0f, 0f));
            var body = EntityStateMachine.FindByCustomName(boss.gameObject, "Body");
            body.SetNextState(new PrimeDevastator());
            StandIn.World.Step();
            // The boss is moved onto the first node added, at (0, −1, 0).
            Assert.Equal(new Vector3(0f, -1f, 0f), boss.transform.position);

            // By the slam delay plus 4.5 s, all six orbs are out.
            StandIn.World.Run(PrimeDevastator.slamEffectDelay + 4.5f);
            List<GameObject> orbs = ProjectileManager.instance.firedObjects;
            Assert.Equal(6, orbs.Count);
            for (int i = 0; i < 6; i++)
            {
                Assert.True(orbs[i]);
                Assert.NotNull(orbs[i].GetComponent<PrimeDevastatorProjectileController>());
                Vector3 offset = orbs[i].transform.position - arena.arenaCenter.position;
                // Every orb hovers 2 m above the arena centre.
                Assert.Equal(2f, offset.y, 3);
                // The radius of orb i is 6/(i + 1) + 65/6 × (i + 1): the first sits at 6 + 10.83 =
                // 16.83 m, the sixth at 1 + 65 = 66 m.
                Assert.Equal(6f / (i + 1) + 65f / 6f * (i + 1), new Vector3(offset.x, 0f, offset.z).magnitude, 2);
            }
            Vector3 before = orbs[5].transform.position;
            StandIn.World.Step();
            Assert.NotEqual(before, orbs[5].transform.position);
            // One step later the outer orb has moved yet stays 66 m out, so it is circling.
            Assert.Equal(66f, Vector3.Distance(orbs[5].transform.position, arena.arenaCenter.position + Vector3.up * 2f), 2);
        }

        [Fact]
        public void DevastatorOrbLeavesTheDebuffItsTicksAndTheTeslaVisual()
        {
            Game.Reset();
            Arena();
            CharacterBody boss = Boss(new Vector3(0f, 0f, 0f));
            CharacterBody player = Game.Body(new Vector3(60f, 0f, 0f), TeamIndex.Player, 1000f, true);
            // The state is built by hand with its outer machine set, so CreateOrbChain can be
            // called directly.
            var state = new PrimeDevastator { outer = EntityStateMachine.FindByCustomName(boss.gameObject, "Body") };
            // The chain runs from the boss to the player, 60 m away.
            state.CreateOrbChain(boss.transform.position, player.mainHurtBox);

            StandIn.World.Step();
            // The debuff is not yet on after one step.
            Assert.False(player.HasBuff(Main.StormboundDevastatorDebuff));
            StandIn.World.Run(0.5f);
            Assert.True(player.HasBuff(Main.StormboundDevastatorDebuff));
            Assert.False(player.HasBuff(RoR2Content.Buffs.TeslaField));
            Assert.True(player.teslaFieldEffect);
            // After 0.5 s the debuff is on, with the tesla field visual but without the TeslaField
            // buff, and the screen damage calculator is the skills-disabled one.
            Assert.Same(player.screenDamageSkillsDisabled, player.healthComponent.screenDamageCalculator);

            float health = player.healthComponent.health;
            StandIn.World.Run(2.05f);
            // Over 2.05 s at least two ticks of 10% of the boss's damage land; the 0.01 allows for
            // float rounding.
            Assert.InRange(player.healthComponent.health, 0f, health - 2f * 0.1f * boss.damage + 0.01f);
        }

        /// <summary>A hook that keeps every lightning strike set up (the tests take it off again).</summary>
        static On.RoR2.LightningStrikeInstance.hook_SetupDefaultBlastInfo Recorder(List<LightningStrikeInstance> strikes)
            => (On.RoR2.LightningStrikeInstance.orig_SetupDefaultBlastInfo orig, LightningStrikeInstance self, ref BlastAttack info) => { orig(self, ref info); strikes.Add(self); };

        /// <summary>The meridian's arena at the origin, its colossus head, and ground nodes from the centre out to 100 m.</summary>
        static MeridianEventTriggerInteraction Arena()
        {
            MeridianEventTriggerInteraction arena = Game.Arena();
            arena.colossusHead = new GameObject("ColossusHead");
            arena.colossusHead.AddComponent<EntityStateMachine>();
            // The ground nodes go into a new SceneInfo's ground graph.
            NodeGraphFill(new GameObject("SceneInfo").AddComponent<SceneInfo>().groundNodes);
            return arena;
        }

        static void NodeGraphFill(RoR2.Navigation.NodeGraph graph)
        {
            // A centre node just below the origin comes first, then a grid every 7 m on x and z
            // from −100 to 96, which is 29 × 29 = 841 nodes.
            graph.AddNode(new Vector3(0f, -1f, 0f));
            for (float x = -100f; x <= 100f; x += 7f)
                for (float z = -100f; z <= 100f; z += 7f)
                    graph.AddNode(new Vector3(x, 0f, z));
        }

        /// <summary>The phase-two boss as the game spawns it: its master, then its body.</summary>
        static CharacterBody Boss(Vector3 position)
        {
            return Game.Boss(2, position);
        }
    }
}
