/*
 * Tests the hard-mode puzzle. A pedestal adds pieces to a four-slot code, and a receiver on
 * meridian reads the code. Only the right code turns on hard mode and grants the
 * Artifacts.ArtifactOfThunder unlock. Both objects are removed when the meridian event's first
 * phase begins, and the hard-mode flag is sent from host to peer. StartStage builds a run and a
 * stage by hand with a chosen code, and Find and Use locate and interact with the puzzle objects.
 * The code, the hard-mode flag and the receiver's activated flag are static and shared between
 * tests, so every test calls CleanUp in finally.
 */
using System.Linq;
using EntityStates.MeridianEvent;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using World = StandIn.World;

namespace StormboundFalseSon.Tests
{
    public class HardModePuzzleTests
    {
        /// <summary>A run, then the stage of that scene starting as the game starts one; the code as given.</summary>
        static void StartStage(string sceneName, params int[] code)
        {
            Game.Reset();
            // Hard mode and chat are cleared so no flag or message from an earlier test is read.
            Main.hardMode = false;
            Chat.Clear();
            GameObject run = new GameObject("Run");
            run.AddComponent<RunArtifactManager>();
            run.AddComponent<Run>();
            // One step lets the run start before the stage object exists.
            World.Step();
            // Only a four-piece code is used as given; any other length, including none, starts
            // with all four slots at 0, the empty value.
            HardModeUnlock.codeInput = code.Length == 4 ? code : new int[4];
            var sceneDef = ScriptableObject.CreateInstance<SceneDef>();
            sceneDef.cachedName = sceneName;
            var stage = new GameObject("Stage");
            stage.AddComponent<SceneInfo>().sceneDef = sceneDef;
            // Both SceneInfo and Stage carry the same scene def naming the stage.
            stage.AddComponent<Stage>().sceneDef = sceneDef;
            World.Step();
            // The tests look for the puzzle objects only after these two steps.
            World.Step();
        }

        /// <summary>
        /// SingleOrDefault returns null when no live object has the component and throws when more
        /// than one does.
        /// </summary>
        static GameObject Find<T>() where T : Component => World.Live.SingleOrDefault(g => g.GetComponent<T>());

        /// <summary>
        /// Each call makes a new player body with an Interactor and interacts once.
        /// </summary>
        static void Use(GameObject interactable) => Game.Body(player: true, team: TeamIndex.Player).gameObject.AddComponent<Interactor>().AttemptInteraction(interactable);

        static void CleanUp()
        {
            Main.hardMode = false;
            HardModeUnlock.ThunderReceiverController.activated = false;
            HardModeUnlock.codeInput = new int[4];
            // Reset runs last, after the static puzzle state is cleared.
            Game.Reset();
        }

        [Fact]
        public void TemplePedestalStandsInPlaceAndTurnsToCircleWhenUsedTwice()
        {
            try
            {
                StartStage("lemuriantemple");
                GameObject pedestal = Find<HardModeUnlock.ThunderPedestalController>();
                // The pedestal stands at a fixed place on lemuriantemple.
                Assert.Equal(new Vector3(-133.66f, -47.24f, -30.67f), pedestal.transform.position);
                Use(pedestal);
                World.Run(0.75f);
                World.Step(); // the 0.75 s cooldown, counted down in float steps, ends one step later
                // Each use adds one to the first slot, so two uses from 0 give 2.
                Use(pedestal);
                Assert.Equal(new[] { 2, 0, 0, 0 }, HardModeUnlock.codeInput);
                // The message must appear exactly once, not once per use.
                Assert.Single(Chat.log, l => l.Contains("The first piece of an ancient code shifts into place"));
            }
            finally { CleanUp(); }
        }

        [Fact]
        public void ReceiverRejectsCodeWithTwoSlotsEmpty()
        {
            try
            {
                // Slots two and four are 0, which counts as empty.
                StartStage("meridian", 3, 0, 4, 0);
                GameObject receiver = Find<HardModeUnlock.ThunderReceiverController>();
                // The empty slots show nothing: no object was ever made for them.
                Assert.All(new[] { 1, 3 }, i => Assert.True(receiver.GetComponent<HardModeUnlock.ThunderReceiverController>().codeObjects[i] is null));
                Use(receiver);
                // Two empty slots give the message asking for 2 more pieces.
                Assert.Contains(Chat.log, l => l.Contains("The Meridian rejects your incomplete code... 2 more pieces are required."));
                // A rejected code leaves the receiver unactivated.
                Assert.False(HardModeUnlock.ThunderReceiverController.activated);
            }
            finally { CleanUp(); }
        }

        /// <summary>
        /// The two codes differ only in the last piece, and only the first is the right one.
        /// </summary>
        [Theory]
        [InlineData(new[] { 3, 2, 4, 2 }, true)]
        [InlineData(new[] { 3, 2, 4, 1 }, false)]
        public void ReceiverReadsTheCodeAndOnlyTheRightOneAwakensTheStorm(int[] code, bool right)
        {
            try
            {
                StartStage("meridian", code);
                Use(Find<HardModeUnlock.ThunderReceiverController>());
                // Six seconds give the receiver's sequence time to finish before the result is
                // read.
                World.Run(6f);
                Assert.Equal(right, Main.hardMode);
                // The unlock is looked up in the run's granted unlocks by its cached name.
                Assert.Equal(right, Run.instance.grantedUnlocks.Any(u => u.cachedName == "Artifacts.ArtifactOfThunder"));
                Assert.Contains(Chat.log, l => l.Contains(right ? "The Primordial Storm Awakens!" : "...but nothing happened"));
            }
            finally { CleanUp(); }
        }

        [Fact]
        public void AfterAWrongCodeTheNextRunsPedestalsChangeTheCode()
        {
            try
            {
                StartStage("meridian", 3, 2, 4, 1);
                Use(Find<HardModeUnlock.ThunderReceiverController>());
                // A wrong code is used on the receiver first.
                World.Run(6f);
                // StartStage resets the code to all zeros, so one pedestal use must give 1 even
                // after a rejected code.
                StartStage("lemuriantemple");
                Use(Find<HardModeUnlock.ThunderPedestalController>());
                Assert.Equal(new[] { 1, 0, 0, 0 }, HardModeUnlock.codeInput);
            }
            finally { CleanUp(); }
        }

        [Fact]
        public void StartingPhaseOneRemovesThePedestalAndTheReceiver()
        {
            try
            {
                // On meridian a pedestal stands as well as the receiver.
                StartStage("meridian", 1, 2, 3, 0);
                Use(Find<HardModeUnlock.ThunderPedestalController>());
                Assert.NotNull(Find<HardModeUnlock.ThunderPedestalController>());
                Assert.NotNull(Find<HardModeUnlock.ThunderReceiverController>());
                var meridianEvent = new GameObject("MeridianEvent");
                meridianEvent.AddComponent<MeridianEventTriggerInteraction>();
                // Phase1 is applied on the event machine's next update.
                meridianEvent.AddComponent<EntityStateMachine>().SetNextState(new Phase1());
                World.Step();
                // Both objects are checked as gone after two steps.
                World.Step();
                Assert.Null(Find<HardModeUnlock.ThunderPedestalController>());
                Assert.Null(Find<HardModeUnlock.ThunderReceiverController>());
                // The display objects for filled and empty code slots must be gone too.
                Assert.DoesNotContain(World.Live, g => g.name.Contains("CodePrefab") || g.name.Contains("EmptyCode"));
            }
            finally { CleanUp(); }
        }

        [Fact]
        public void HardModeSerializedOnTheHostIsSetOnAnotherPeer()
        {
            try
            {
                StartStage("meridian");
                // The updater is found on the receiver object the stage made.
                HardModeUpdater host = Find<HardModeUpdater>().GetComponent<HardModeUpdater>();
                Main.hardMode = true;
                // One step lets the host updater take up the new flag before it is written.
                World.Step();
                var writer = new NetworkWriter();
                // OnSerialize returning true means it wrote data to the writer.
                Assert.True(host.OnSerialize(writer, false));

                // A second copy of the receiver prefab acts as the peer.
                HardModeUpdater peer = Object.Instantiate(HardModeUnlock.receiverPrefab).GetComponent<HardModeUpdater>();
                // Clearing the static flag means only the read below can set it again.
                Main.hardMode = false;
                // The reader is built over the bytes the host wrote.
                peer.OnDeserialize(new NetworkReader(writer), false);
                Assert.True(Main.hardMode);
                Assert.True(peer.hardModeActive);
            }
            finally { CleanUp(); }
        }
    }
}
