/*
 * Covers the void fields change. BeatArena sets up a run with the required expansion enabled, an
 * arena controller one round from the end and a temporary entitlement, then ends the last round
 * and returns the mini geodes that spawned. Tests break the geodes to see the portal spawn exactly
 * once, and read chat tokens to check the announcements. A run flagged as having beaten the boss
 * must spawn nothing and say nothing.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.EntitlementManagement;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;
using static EntityStates.Missions.MiniGeodeTracker.Listening;

namespace StormboundFalseSon.Tests
{
    public class VoidFieldsTests
    {
        /// <summary>A run with the expansion on and owned, on the void fields; its arena is beaten.</summary>
        static List<GameObject> BeatArena(bool bossFlag)
        {
            Game.Reset();
            Chat.Clear();
            var runObject = new GameObject("Run");
            runObject.AddComponent<RunArtifactManager>();
            Run run = runObject.AddComponent<Run>();
            // requiredExpansion and bannedFalseSonBossCompleteEventFlag come from the static
            // import of MiniGeodeTracker.Listening.
            run.enabledExpansions.Add(requiredExpansion);
            if (bossFlag) run.SetEventFlag(bannedFalseSonBossCompleteEventFlag);
            var arenaObject = new GameObject("ArenaMissionController");
            arenaObject.AddComponent<DirectorCore>();
            ArenaMissionController arena = arenaObject.AddComponent<ArenaMissionController>();
            StandIn.World.Step();
            // Set one round short of totalRoundsMax so the EndRound call below finishes the final
            // round.
            arena.clearedRounds = arena.totalRoundsMax - 1;
            // The entitlement is granted only around EndRound and removed in finally, so ownership
            // does not carry into other tests.
            EntitlementManager.localUserEntitlementTracker.Grant(requiredExpansion.requiredEntitlement);
            try { arena.EndRound(); }
            finally { EntitlementManager.localUserEntitlementTracker.owned.Remove(requiredExpansion.requiredEntitlement); }
            StandIn.World.Step();
            // Geodes are found by their instantiated name, which Unity suffixes with (Clone).
            return StandIn.World.Live.Where(g => g.name == "StormboundMiniGeode(Clone)").ToList();
        }

        /// <summary>
        /// Base tokens of plain chat messages, in the order they were sent.
        /// </summary>
        static string[] Said() => Chat.messages.OfType<Chat.SimpleChatMessage>().Select(m => m.baseToken).ToArray();

        [Fact]
        public void BeatingTheArenaSpreadsThreeMiniGeodes()
        {
            List<GameObject> geodes = BeatArena(false);

            Assert.Equal(3, geodes.Count);
            Vector3[] places = VoidFieldsChanges.VoidFieldsGeodeController.geodeSpawns.Select(s => s.pos).ToArray();
            Assert.All(geodes, g => Assert.Contains(g.transform.position, places));
            // The three geodes land on distinct configured spawn points, with one announcement
            // that the portal will open.
            Assert.Equal(3, geodes.Select(g => g.transform.position).Distinct().Count());
            Assert.Equal(new[] { "PORTAL_STORM_WILL_OPEN" }, Said());
        }

        [Fact]
        public void BreakingEveryMiniGeodeOpensThePortalOnce()
        {
            List<GameObject> geodes = BeatArena(false);

            Object.Destroy(geodes[0]);
            Object.Destroy(geodes[1]);
            // With one geode left, nothing has been spawned.
            StandIn.World.Run(1f);
            Assert.Empty(DirectorCore.instance.spawnRequests);

            Object.Destroy(geodes[2]);
            StandIn.World.Run(1f);
            // Breaking the last geode queues exactly one DirectorCore spawn using
            // colossusPortalCard, which succeeds, and posts a second announcement.
            var spawn = Assert.Single(DirectorCore.instance.spawnRequests);
            Assert.Same(VoidFieldsChanges.VoidFieldsGeodeController.colossusPortalCard, spawn.request.spawnCard);
            Assert.NotNull(spawn.spawned);
            Assert.Equal(new[] { "PORTAL_STORM_WILL_OPEN", "PORTAL_STORM_OPEN" }, Said());
        }

        [Fact]
        public void NothingSpawnsOnceTheBossIsBeaten()
        {
            Assert.Empty(BeatArena(true));
            Assert.Empty(Said());
        }
    }
}
