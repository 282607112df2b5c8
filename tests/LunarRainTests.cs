/*
 * Exercises the LunarRain boss state. Each test builds a stage with a known ring of ground nodes,
 * casts the state through the boss's Body state machine, then advances the world clock. The tests
 * check where crystals land, when fissure pillars fire, how a crystal's timed blast deals damage,
 * and how a second cast detonates the crystals of the first. Every test starts from Stage, which
 * resets the game, so no live objects carry over between tests. Static flags such as Main.hardMode
 * outlive a test, so they are put back in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates.Destructible;
using EntityStates.FalseSonBoss;
using RoR2;
using RoR2.Navigation;
using RoR2.Projectile;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class LunarRainTests
    {
        /// <summary>
        /// A stage whose ground nodes are a ring of 40 at 30 units round the arena (at the origin), with a few
        /// nodes too near and too far to be used; the boss stands at the centre.
        /// </summary>
        static CharacterBody Stage()
        {
            Game.Reset();
            Game.Arena();
            NodeGraph nodes = new GameObject("SceneInfo").AddComponent<SceneInfo>().groundNodes;
            // Node i sits at 9·i degrees about the up axis, so the 40 nodes close the full circle.
            // Neighbours are about 4.7 units apart (60·sin 4.5°), so two chosen crystals at least
            // 15 apart must be four or more nodes apart; three steps span only about 14.0.
            for (int i = 0; i < 40; i++) nodes.AddNode(Quaternion.AngleAxis(9f * i, Vector3.up) * new Vector3(0f, 0f, 30f));
            // Even i gives radius 5 at 0° and 180°, odd i gives radius 90 at 90° and 270°, so the
            // ring assertions below can tell these off-ring nodes from the 30-unit ring.
            for (int i = 0; i < 4; i++) nodes.AddNode(Quaternion.AngleAxis(90f * i, Vector3.up) * new Vector3(0f, 0f, i % 2 == 0 ? 5f : 90f));
            GameObject run = new GameObject("Run");
            run.AddComponent<RunArtifactManager>();
            run.AddComponent<Run>();
            // A phase 1 boss at the origin, so a node's distance from the boss equals its distance
            // from the arena centre.
            return Game.Boss(1, Vector3.zero);
        }

        static LunarRain Cast(CharacterBody boss)
        {
            var rain = new LunarRain();
            // The state is queued on the body machine named "Body", and the Step that follows lets
            // the machine enter it. By the time this returns, fissureLocs and
            // totalLunarDropsToFire are already chosen.
            EntityStateMachine.FindByCustomName(boss.gameObject, "Body").SetNextState(rain);
            StandIn.World.Step();
            return rain;
        }

        /// <summary>
        /// The `b &amp;&amp;` check uses Unity's overloaded bool, so destroyed bodies still in the
        /// list are skipped. Shards are recognised only by the LUNARRAINSHARD token.
        /// </summary>
        static List<CharacterBody> Crystals() => CharacterBody.instancesList.Where(b => b && b.baseNameToken.Contains("LUNARRAINSHARD")).ToList();

        [Fact]
        public void ACastPlacesTheConfiguredCrystalsOnGroundNodesWithAFissureColumnEach()
        {
            CharacterBody boss = Stage();
            LunarRain rain = Cast(boss);

            List<Vector3> places = rain.fissureLocs;
            Assert.Equal(Configs.crystalCount, places.Count);
            Assert.Equal(Configs.crystalCount, rain.totalLunarDropsToFire);
            // A place passes if it lies on the 30-unit ring (within 1e-3) or is listed in
            // FalseSonChanges.extraCrystalNodes. The 5- and 90-unit nodes from Stage fail unless
            // they are listed there.
            Assert.All(places, p => Assert.True(Mathf.Abs(p.magnitude - 30f) < 1e-3f || FalseSonChanges.extraCrystalNodes.Contains(p)));
            // Checks every unordered pair: no two crystals may be closer than 15 units.
            for (int i = 0; i < places.Count; i++)
                for (int j = i + 1; j < places.Count; j++) Assert.True(Vector3.Distance(places[i], places[j]) >= 15f);

            // Just short of warningDuration nothing has been fired, so the first drop waits out
            // the full warning.
            StandIn.World.Run(rain.warningDuration - 0.1f);
            Assert.Empty(ProjectileManager.instance.firedProjectiles);
            // Drops are spaced delayBetweenDrops apart, so the count times that delay plus 0.2 s
            // of margin covers the last one.
            StandIn.World.Run(rain.delayBetweenDrops * places.Count + 0.2f);
            List<FireProjectileInfo> pillars = ProjectileManager.instance.firedProjectiles;
            Assert.Equal(places.Count * Configs.crystalFissures, pillars.Count);
            Assert.All(pillars, p => Assert.Same(FissureSlam.pillarProjectilePrefab, p.projectilePrefab));
            // Both sides are sorted by x then z, so the firing order does not matter and positions
            // are compared as collections.
            Assert.Equal(places.OrderBy(p => p.x).ThenBy(p => p.z), pillars.Select(p => p.position).OrderBy(p => p.x).ThenBy(p => p.z));
        }

        [Fact]
        public void InHardModeEveryFissureColumnStandsOnACrystal()
        {
            CharacterBody boss = Stage();
            // hardMode is static; the finally block resets it so later tests run in normal mode
            // even if an assertion throws.
            Main.hardMode = true;
            try
            {
                LunarRain rain = Cast(boss);
                // Waiting rainWindup plus one second lets every crystal spawn before anything is
                // counted.
                StandIn.World.Run(Configs.rainWindup + 1f);
                // Hard mode places thunderCrystalCount crystals instead of crystalCount, and each
                // fissure location gets its own crystal.
                Assert.Equal(Configs.thunderCrystalCount, rain.fissureLocs.Count);
                Assert.Equal(rain.fissureLocs.Count, Crystals().Count);
            }
            finally { Main.hardMode = false; }
        }

        [Fact]
        public void ACrystalWarnsThenExplodesAfterItsTimerHurtingOnlyThePlayerInItsRadius()
        {
            Cast(Stage());
            StandIn.World.Run(Configs.rainWindup + 1f);
            // Picks a crystal standing at ground height (y below 1) as the blast centre.
            CharacterBody crystal = Crystals().First(c => c.transform.position.y < 1f);
            Vector3 place = crystal.transform.position;
            CharacterBody inside = Game.Body(place, TeamIndex.Player, player: true);
            // This second player stands 3 units beyond explosionRadius along x, so the blast must
            // leave it unharmed.
            CharacterBody outside = Game.Body(place + new Vector3(LunarRainDeathState.explosionRadius + 3f, 0f, 0f), TeamIndex.Player, player: true);
            StandIn.World.Step();
            float full = inside.healthComponent.health;
            // Warnings already spawned by the cast are counted here, so the Skip below isolates
            // the one from this detonation.
            int warnings = EffectManager.spawned.Count(s => s.prefab == FalseSonChanges.rainWarningPrefab);

            // Forcing the death state starts the crystal's timer directly, without waiting for the
            // crystal to be killed.
            crystal.GetComponent<EntityStateMachine>().SetNextState(new LunarRainDeathState());
            // At 0.05 s before crystalTimer, the warning is up at the crystal's position, the
            // crystal still exists and nobody has taken damage.
            StandIn.World.Run(Configs.crystalTimer - 0.05f);
            EffectManager.Spawned warning = EffectManager.spawned.Where(s => s.prefab == FalseSonChanges.rainWarningPrefab).Skip(warnings).Single();
            Assert.Equal(place, warning.effectData.origin);
            Assert.True(crystal);
            Assert.Equal(full, inside.healthComponent.health);

            // Another 0.1 s crosses the timer by 0.05 s. The crystal is destroyed by then, so
            // Unity's bool conversion reports it as false.
            StandIn.World.Run(0.1f);
            Assert.False(crystal);
            // No falloff at the centre; the blast's lunar ruin lays one stack (10 % more damage) before the hit lands.
            Assert.Equal(LunarRainDeathState.baseDamage * Configs.crystalDamage * Run.instance.teamlessDamageCoefficient * 1.1f, full - inside.healthComponent.health, 3);
            // Outside the radius, health is unchanged.
            Assert.Equal(full, outside.healthComponent.health);
        }

        [Fact]
        public void ASecondCastDetonatesTheCrystalsOfTheFirst()
        {
            CharacterBody boss = Stage();
            Cast(boss);
            StandIn.World.Run(Configs.rainWindup + 1f);
            List<CharacterBody> first = Crystals();
            Assert.Equal(Configs.crystalCount, first.Count);

            // A second cast on the same boss must push every first-cast crystal into
            // LunarRainDeathState. After crystalTimer plus 0.1 s, all of them are destroyed.
            Cast(boss);
            // An extra step so the state change on each crystal's machine has landed before it is
            // read.
            StandIn.World.Step();
            Assert.All(first, c => Assert.IsType<LunarRainDeathState>(c.GetComponent<EntityStateMachine>().state));
            StandIn.World.Run(Configs.crystalTimer + 0.1f);
            Assert.All(first, c => Assert.False(c));
        }
    }
}
