/*
 * Checks the Meridian event phases and the lightning storm. Event builds a trigger interaction
 * with its arena centre at the origin, an empty strike pattern and the storm switched off. It
 * returns a fresh state machine on the same object, into which each test pushes Phase1, Phase2 or
 * Phase3. Tests then advance the clock and read statics on Main (scaling level, strike speed,
 * current phase) and on LightningStormController. Because those statics outlive a test, each one
 * is saved first and restored in a finally block. The last two tests cover a lightning strike's
 * halfway warning and which players the storm may target.
 */
using System.Linq;
using EntityStates;
using EntityStates.Destructible;
using EntityStates.LightningStorm;
using EntityStates.MeridianEvent;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class MeridianPhaseTests
    {
        /// <summary>The Meridian event: its arena centre at the origin, its strike pattern and the phases' state machine.</summary>
        static EntityStateMachine Event(float entryDelay = 0f)
        {
            var eventObject = new GameObject("MeridianEvent");
            MeridianEventTriggerInteraction meridian = eventObject.AddComponent<MeridianEventTriggerInteraction>();
            meridian.arenaCenter = eventObject.transform;
            // The entry delay is passed through so a test can check that the storm start also
            // waits for this extra entry delay.
            meridian.additionalEntryVFXDelay = entryDelay;
            meridian.startingLightningStrikePattern = ScriptableObject.CreateInstance<LightningStrikePattern>();
            // The storm is switched off here so each test starts from a known storm state,
            // whatever earlier tests did.
            LightningStormController.SetStormActive(false);
            return eventObject.AddComponent<EntityStateMachine>();
        }

        [Fact]
        public void PhaseOneScalesFromStagesClearedAndCleansesPlayers()
        {
            Game.Reset();
            // Eight cleared stages is the input whose scaling is checked below.
            new GameObject("Run").AddComponent<Run>().stageClearCount = 8;
            CharacterBody player = Game.Body(team: TeamIndex.Player, player: true);
            // A timed lunar ruin stack on the player, which entering phase one must remove.
            player.AddTimedBuff(DLC2Content.Buffs.lunarruin, 10f);
            // scalingLevel is static and Phase1 overwrites it, so the saved value is restored in
            // finally.
            int level = Main.scalingLevel;
            try
            {
                Event().SetState(new Phase1());
                // With 8 stages cleared, the level is 2 and the strike speed is 1.2/1.4 (about
                // 0.857), checked to four places.
                Assert.Equal(2, Main.scalingLevel);
                Assert.Equal(1.2f / 1.4f, Main.strikeSpeed, 4);
                Assert.False(player.HasBuff(DLC2Content.Buffs.lunarruin));
            }
            finally
            {
                Main.scalingLevel = level;
            }
        }

        [Fact]
        public void HardModePhaseOneStartsTheStormAfterItsDelaysInEachFight()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            Main.hardMode = true;
            try
            {
                // The first fight ends in phase 1; the second fight's storm starts all the same.
                for (int fight = 0; fight < 2; fight++)
                {
                    EntityStateMachine machine = Event(entryDelay: 1f);
                    machine.SetState(new Phase1());
                    // With a 1 s entry delay the storm is still off at 6.9 s and on by 7.1 s, so
                    // it starts between the two.
                    StandIn.World.Run(6.9f);
                    Assert.False(LightningStormController.stormActive);
                    StandIn.World.Run(0.2f);
                    Assert.True(LightningStormController.stormActive);
                    Assert.Equal(1, Main.currentPhase);
                    // The storm takes the event's starting strike pattern and strikes at frequency
                    // 3.5 in hard mode.
                    Assert.Same(MeridianEventTriggerInteraction.instance.startingLightningStrikePattern, LightningStormController.stormStrikePattern);
                    Assert.Equal(3.5f, LightningStormController.stormStrikePattern.frequencyOfLightningStrikes);
                    // DestroyImmediate removes this fight's event at once rather than at the end
                    // of the frame, so the next pass starts without it.
                    Object.DestroyImmediate(machine.gameObject);
                }
            }
            finally
            {
                Main.hardMode = false;
                Main.currentPhase = phase;
            }
        }

        [Fact]
        public void PhaseTwoWithoutHardModeStopsTheStormAndStartsAtOnce()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                EntityStateMachine machine = Event();
                // The storm is started by hand so the test can see Phase2 stop it.
                LightningStormController.SetStormActive(true);
                var phase2 = new Phase2();
                // SetState enters the state at once, so the storm stop, currentPhase and the
                // health bar time are all checked without advancing the clock.
                machine.SetState(phase2);
                Assert.False(LightningStormController.stormActive);
                Assert.Equal(2, Main.currentPhase);
                // The health bar is due healthBarShowDelay after the current fixed time.
                Assert.Equal(Time.fixedTime + FSBFPhaseBaseState.healthBarShowDelay, phase2.healthBarShowTime.time, 4);
            }
            finally
            {
                Main.currentPhase = phase;
            }
        }

        [Fact]
        public void APhaseMovesOnOnlyOnceTheSquadIsGoneAndTheEndDelayIsOver()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                EntityStateMachine machine = Event();
                // The squad holds only this boss, so the boss's death empties it.
                CombatSquad squad = machine.gameObject.AddComponent<CombatSquad>();
                CharacterBody boss = Game.Body();
                squad.AddMember(boss.master);
                // Phase3 gets an encounter component on the event object so it has something to
                // spawn from.
                var phase3 = new Phase3 { phaseScriptedCombatEncounter = machine.gameObject.AddComponent<ScriptedCombatEncounter>() };
                machine.SetState(phase3);
                // After one second the phase has spawned but, with the boss alive, has not moved
                // on.
                StandIn.World.Run(1f);
                Assert.True(phase3.hasSpawned);
                Assert.Same(phase3, machine.state);

                // The end delay runs only once the encounter is 2 s old, however early the squad dies.
                boss.healthComponent.Suicide();
                // The boss dies 1 s in. The phase still holds at 3.5 s and the machine is Idle by
                // 4.2 s, so with the delay starting at 2 s it lasts more than 1.5 s and at most
                // 2.2 s.
                StandIn.World.Run(2.5f);
                Assert.Same(phase3, machine.state);
                StandIn.World.Run(0.7f);
                Assert.IsType<Idle>(machine.state);
            }
            finally
            {
                Main.currentPhase = phase;
            }
        }

        [Fact]
        public void ABossGroupDeathBreaksTheRainShardsNearTheCentre()
        {
            Game.Reset();
            EntityStateMachine machine = Event();
            var phase1 = new Phase1();
            machine.SetState(phase1);
            // Two shard bodies are made by name token, 30 and 600 units from the centre at the
            // origin. Each gets a state machine so a queued next state can be read.
            EntityStateMachine near = Game.Body(new Vector3(30f, 0f, 0f), nameToken: "LUNARRAINSHARD_BODY_NAME").gameObject.AddComponent<EntityStateMachine>();
            EntityStateMachine far = Game.Body(new Vector3(600f, 0f, 0f), nameToken: "LUNARRAINSHARD_BODY_NAME").gameObject.AddComponent<EntityStateMachine>();

            // Calls the defeat handler directly with a bare BossGroup.
            phase1.OnBossGroupDefeated(machine.gameObject.AddComponent<BossGroup>());

            // Only the near shard has LunarRainDeathState queued; the far one's nextState stays
            // null.
            Assert.IsType<LunarRainDeathState>(near.nextState);
            Assert.Null(far.nextState);
        }

        [Fact]
        public void AOneSecondStrikeShowsItsSecondWarningHalfwayIn()
        {
            Game.Reset();
            // The list is cleared so that Single below sees only this strike's effects.
            EffectManager.spawned.Clear();
            var strike = new GameObject("Strike").AddComponent<LightningStrikeInstance>();
            // A 1 s strike at (5, 0, 5) with no blast info.
            strike.Initialize(new Vector3(5f, 0f, 5f), null, 1f, true);
            // The second warning is not out at 0.45 s, and by 0.55 s there is exactly one, so it
            // appears at the halfway mark.
            StandIn.World.Run(0.45f);
            Assert.DoesNotContain(EffectManager.spawned, e => e.prefab == CoreChanges.lightningWarningEffect);
            StandIn.World.Run(0.1f);
            EffectManager.Spawned warning = Assert.Single(EffectManager.spawned, e => e.prefab == CoreChanges.lightningWarningEffect);
            Assert.NotNull(CoreChanges.lightningWarningEffect);
            // genericFloat carries 0.5, half of the 1 s strike, and the effect sits at the
            // strike's position.
            Assert.Equal(0.5f, warning.effectData.genericFloat, 4);
            Assert.Equal(new Vector3(5f, 0f, 5f), warning.effectData.origin);
        }

        [Fact]
        public void APlayerWithoutACharacterMotorIsNoStormTarget()
        {
            Game.Reset();
            CharacterBody player = Game.Body(team: TeamIndex.Player, player: true);
            PlayerCharacterMasterController controller = player.master.GetComponent<PlayerCharacterMasterController>();
            var storm = new LightningStormState();
            // The same controller is valid while its body has a CharacterMotor and invalid once
            // the motor is destroyed.
            Assert.True(storm.ValidatePlayerCharacterMasterController(controller));
            Object.DestroyImmediate(player.characterMotor);
            Assert.False(storm.ValidatePlayerCharacterMasterController(controller));
        }
    }
}
