/*
 * Tests for the geode changes in the meridian event. StartEvent builds a run with a DirectorCore
 * and the event with its arena centre, four arena geodes and five inner ring objects, then steps
 * once. The tests then read the static GeodeChanges.geode1 to geode3 and geodeMain. Opening three
 * geodes summons one tethered Halcyonite, its death regenerates them, and shattering a geode buffs
 * nearby players. Hard mode adds an elite aspect and golems.
 */
using System.Linq;
using EntityStates.Geode;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class GeodeTests
    {
        /// <summary>A run on the meridian; its event starts with its four arena geodes and the inner ring.</summary>
        static MeridianEventTriggerInteraction StartEvent()
        {
            Game.Reset();
            var runObject = new GameObject("Run");
            runObject.AddComponent<RunArtifactManager>();
            runObject.AddComponent<Run>();
            runObject.AddComponent<DirectorCore>();
            Transform center = new GameObject("ArenaCenter").transform;
            center.position = new Vector3(100f, 10f, -120f);
            MeridianEventTriggerInteraction meridianEvent = new GameObject("MeridianEvent").AddComponent<MeridianEventTriggerInteraction>();
            meridianEvent.arenaCenter = center;
            meridianEvent.arenaGeode1 = new GameObject("ArenaGeode1");
            meridianEvent.arenaGeode2 = new GameObject("ArenaGeode2");
            meridianEvent.arenaGeode3 = new GameObject("ArenaGeode3");
            meridianEvent.arenaGeode4 = new GameObject("ArenaGeode4");
            // The inner ring objects are only named, so the removal check can find them by their
            // name prefix.
            for (int i = 1; i <= 5; i++) new GameObject("GeodeInnerRing" + i);
            StandIn.World.Step();
            return meridianEvent;
        }

        /// <summary>The event in phase 1 with its three geodes opened by a player.</summary>
        static GeodeHalcyoniteMainController OpenThreeGeodes()
        {
            // The third geode only appears once phase 1 is handled, so this must come before
            // opening.
            StartEvent().HandleFSBFPhase1State();
            OpenGeodes();
            return GeodeChanges.geodeMain;
        }

        static void OpenGeodes()
        {
            // Each call makes a new player body with an Interactor to open all three geodes.
            Interactor player = Game.Body(team: TeamIndex.Player, player: true).gameObject.AddComponent<Interactor>();
            foreach (GameObject geode in Geodes()) player.AttemptInteraction(geode);
            // One second lets the openings finish before the summon is checked.
            StandIn.World.Run(1f);
        }

        /// <summary>
        /// Golems are counted as spawn requests that use the main controller's golem card.
        /// </summary>
        static int Golems() => DirectorCore.instance.spawnRequests.Count(r => r.request.spawnCard == GeodeChanges.geodeMain.golemSpawnCard);

        static GameObject[] Geodes() => new[] { GeodeChanges.geode1, GeodeChanges.geode2, GeodeChanges.geode3 };

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual);

        [Fact]
        public void ModGeodesReplaceTheEventsOwn()
        {
            MeridianEventTriggerInteraction meridianEvent = StartEvent();
            // The mod geodes stand at fixed places near the arena centre at (100, 10, -120).
            Near(new Vector3(170f, 9.2f, -108.2f), GeodeChanges.geode1.transform.position);
            Near(new Vector3(53.6f, 9.2f, -150.75f), GeodeChanges.geode2.transform.position);

            StandIn.World.Run(5f);
            // After 5 s the event's own geodes and inner rings are destroyed, and Unity's truth
            // test reads them as false. The third mod geode does not exist until phase 1.
            Assert.All(new[] { meridianEvent.arenaGeode1, meridianEvent.arenaGeode2, meridianEvent.arenaGeode3, meridianEvent.arenaGeode4 }, g => Assert.False(g));
            Assert.DoesNotContain(StandIn.World.Live, g => g.name.StartsWith("GeodeInnerRing"));
            Assert.False(GeodeChanges.geode3);

            meridianEvent.HandleFSBFPhase1State();
            Near(new Vector3(65.5f, 9.2f, -33.56f), GeodeChanges.geode3.transform.position);
        }

        [Fact]
        public void OpeningThreeGeodesSummonsOneTetheredHalcyonite()
        {
            GeodeHalcyoniteMainController main = OpenThreeGeodes();

            StormboundHalcyonite halcyonite = Object.FindObjectsOfType<StormboundHalcyonite>().Single();
            Assert.Same(main.halcBody, halcyonite.GetComponent<CharacterBody>());
            // The summoned Halcyonite is main.halcBody on the Void team, and each geode is
            // tethered to it alone.
            Assert.Equal(TeamIndex.Void, halcyonite.GetComponent<TeamComponent>().teamIndex);
            Assert.All(Geodes(), g => Assert.Same(halcyonite.transform, Assert.Single(g.GetComponent<TetherVfxOrigin>().tetheredTransforms)));
        }

        [Fact]
        public void InHardModeTheHalcyoniteCarriesAnEliteAspect()
        {
            StartEvent().HandleFSBFPhase1State();
            Main.hardMode = true;
            try
            {
                OpenGeodes();
                EquipmentDef aspect = EquipmentCatalog.GetEquipmentDef(GeodeChanges.geodeMain.halcBody.inventory.currentEquipmentIndex);
                Assert.Contains(aspect, new[] { RoR2Content.Elites.Ice, RoR2Content.Elites.Fire, RoR2Content.Elites.Lightning, DLC2Content.Elites.Aurelionite }.Select(e => e.eliteEquipmentDef));
                // Two golem spawn requests come with a successful hard mode summon.
                Assert.Equal(2, Golems());
            }
            finally { Main.hardMode = false; }
        }

        [Fact]
        public void InHardModeAHalcyoniteThatCannotSpawnBringsNoGolems()
        {
            StartEvent().HandleFSBFPhase1State();
            GeodeChanges.geodeMain.halcyoniteSpawnCard = ScriptableObject.CreateInstance<SpawnCard>(); // nothing to place: every try fails
            Main.hardMode = true;
            try
            {
                OpenGeodes();
                // When the Halcyonite cannot be placed, no golems are requested either.
                Assert.False(GeodeChanges.geodeMain.halcSpawned);
                Assert.Equal(0, Golems());
            }
            finally { Main.hardMode = false; }
        }

        [Fact]
        public void HalcyoniteDeathRegeneratesTheGeodesAndTheCountStartsAgain()
        {
            GeodeHalcyoniteMainController main = OpenThreeGeodes();

            main.halcBody.healthComponent.Suicide();
            // The opened count drops to 0 at the moment of death, before any frame runs.
            Assert.Equal(0, main.geodeNumber);
            StandIn.World.Run(0.1f);

            Assert.False(main.halcSpawned);
            foreach (GameObject geode in Geodes())
            {
                Assert.IsType<GeodeRegenerate>(geode.GetComponent<EntityStateMachine>().state);
                Assert.True(geode.GetComponent<GeodeHalcyoniteController>().geodeActive);
                // After 0.1 s each geode is regenerating and active again, with its tether
                // cleared.
                Assert.Empty(geode.GetComponent<TetherVfxOrigin>().tetheredTransforms);
            }

            // Whole again, the geodes count toward the next summon.
            StandIn.World.Run(GeodeRegenerate.duration);
            OpenGeodes();
            Assert.True(main.halcSpawned);
        }

        [Fact]
        public void ShatteringGeodeGivesNearbyPlayersRegenAndSpeed()
        {
            Game.Reset();
            // The player stands 3 units from the geode at the origin; 1000 is passed as the body's
            // third argument.
            CharacterBody player = Game.Body(new Vector3(3f, 0f, 0f), TeamIndex.Player, 1000f, player: true);
            float regen = player.regen, speed = player.moveSpeed;

            // Entering the shatter state gives the buffs at once, with no step needed.
            new GameObject("Geode").AddComponent<EntityStateMachine>().SetState(new GeodeShatter());

            Assert.True(player.HasBuff(Main.GeodeRegenBuff));
            Assert.True(player.HasBuff(Main.GeodeSpeedBuff));
            // Stats are recalculated so the buffs show. Regen rises by 5% of 1000 (50), and move
            // speed by half.
            player.RecalculateStats();
            Assert.Equal(regen + 1000f * 0.05f, player.regen, 3);
            Assert.Equal(speed * 1.5f, player.moveSpeed, 3);
        }

        [Fact]
        public void RingsFallAndTheEventClearsWithTheArenaGeodesRemoved()
        {
            MeridianEventTriggerInteraction meridianEvent = StartEvent();
            StandIn.World.Run(5f);

            // The ring and clear handlers are called directly after the 5 s start, and each must
            // set its flag.
            meridianEvent.OnMiddleRingStartFalling();
            meridianEvent.OnOuterRingStartFalling();
            meridianEvent.HandleEventClearedFX();

            Assert.True(meridianEvent.middleRingFalling);
            Assert.True(meridianEvent.outerRingFalling);
            Assert.True(meridianEvent.eventClearedFXPlayed);
        }
    }
}
