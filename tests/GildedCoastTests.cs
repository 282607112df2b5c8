/*
 * Tests the Gilded Coast changes. They cover the boss arriving early with chat warnings as beacons
 * are lit, the armour stacks the boss carries, gold dropped when the boss is hit, a lit beacon
 * going out on a timer, and the bonus chest on the goldshores stage. Each test starts with
 * Game.Reset and builds the mission object and its beacons through Mission. It then drives the
 * mission's state machine into ActivateBeacons or GoldshoresBossfight and advances time with
 * World.Run or World.Step before checking states, buffs, chat tokens or live objects. Tests that
 * change a static Configs value restore it in a finally block.
 */
using System.Linq;
using EntityStates.Interactables.GoldBeacon;
using EntityStates.Missions.Goldshores;
using RoR2;
using StandIn;
using StormboundFalseSon.Changes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Tests
{
    public class GildedCoastTests
    {
        /// <summary>The Gilded Coast's mission object (its state machine, with Aurelionite's encounter) and its unlit beacons.</summary>
        static EntityStateMachine Mission(out EntityStateMachine[] beacons)
        {
            var mission = new GameObject("GoldshoresMissionController");
            // The count is set to match the four beacon objects built below, so every beacon the
            // tests light is one the mission counts.
            mission.AddComponent<GoldshoresMissionController>().beaconCount = 4;
            // The boss spawned by the encounter is listed in this squad, and Boss reads it back
            // from here.
            mission.AddComponent<CombatSquad>();
            var card = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            // WaitForCompletion loads the prefab synchronously, so the card is complete before any
            // mission state runs.
            card.prefab = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_Base_Titan.TitanGoldMaster_prefab).WaitForCompletion();
            mission.AddComponent<ScriptedCombatEncounter>().spawnCards = new SpawnCard[] { card };
            beacons = Enumerable.Range(0, 4).Select(i =>
            {
                var beacon = new GameObject("GoldshoresBeacon");
                // The beacons sit 50 m apart along x, at 0, 50, 100 and 150, all at z 30.
                beacon.transform.position = new Vector3(50f * i, 0f, 30f);
                EntityStateMachine machine = beacon.AddComponent<EntityStateMachine>();
                // Every beacon starts unlit in NotReady, and a test lights one by moving its
                // machine to Ready.
                machine.SetState(new NotReady());
                return machine;
            }).ToArray();
            // The state machine is added after the controller, squad and encounter, so all of them
            // exist when a test puts the mission into a state.
            return mission.AddComponent<EntityStateMachine>();
        }

        /// <summary>
        /// Single throws unless the squad holds exactly one member, so each use also checks that
        /// only one boss was spawned.
        /// </summary>
        static CharacterBody Boss(EntityStateMachine mission) => mission.GetComponent<CombatSquad>().readOnlyMembersList.Single().GetBody();

        [Fact]
        public void WithTwoBeaconsLitTheBossComesFortySecondsEarlyAfterBothWarnings()
        {
            Game.Reset();
            EntityStateMachine mission = Mission(out EntityStateMachine[] beacons);
            mission.SetState(new ActivateBeacons());
            // Only messages posted after this count are compared, so nothing from setup is read.
            int chatBefore = Chat.messages.Count;
            World.Run(5f);
            // The beacons are lit 5 s into the countdown, and SetNextState applies Ready on the
            // machine's next update.
            beacons[0].SetNextState(new Ready());
            beacons[2].SetNextState(new Ready());
            // Each lit beacon brings the boss coastSpawnReduction seconds sooner, so two lit
            // beacons bring it twice that.
            float early = 2f * Configs.coastSpawnReduction;
            // With the 5 s already run, this stops 0.1 s before the expected spawn. For example,
            // with a timer of 120 and a reduction of 20, this runs 120 − 40 − 5 − 0.1 = 74.9 s,
            // for 79.9 s in all.
            World.Run(Configs.coastSpawnTimer - early - 5f - 0.1f);

            // Each message is cast to SimpleChatMessage, so a message of another type would throw
            // here.
            string[] Tokens() => Chat.messages.Skip(chatBefore).Select(m => ((Chat.SimpleChatMessage)m).baseToken).ToArray();
            Assert.IsType<ActivateBeacons>(mission.state);
            // Both warnings must already be posted, in this order, while the mission is still
            // waiting.
            Assert.Equal(new[] { "STORMBOUND_GOLDSHORES_BOSS_WARNING1", "STORMBOUND_GOLDSHORES_BOSS_WARNING2" }, Tokens());
            // The extra 0.2 s carries time to 0.1 s past the expected spawn.
            World.Run(0.2f);
            Assert.IsType<GoldshoresBossfight>(mission.state);
            // The spawn announcement must be the newest message.
            Assert.Equal("STORMBOUND_GOLDSHORES_BOSS_SPAWN", Tokens().Last());
        }

        [Fact]
        public void TheBossCarryingTwoBeaconArmourStacksHasBaseArmourPlusTwoSteps()
        {
            Game.Reset();
            EntityStateMachine mission = Mission(out EntityStateMachine[] beacons);
            // SetState changes state at once, so two of the four beacons are already lit when the
            // fight begins.
            beacons[1].SetState(new Ready());
            beacons[3].SetState(new Ready());
            var fight = new GoldshoresBossfight();
            mission.SetState(fight);
            // This runs just past the fight's transition, so the boss exists and its immunity has
            // ended.
            World.Run(GoldshoresBossfight.transitionDuration + 0.1f);

            CharacterBody boss = Boss(mission);
            Assert.False(fight.bossImmunity);
            // Stacks count the unlit beacons: four beacons less two lit leaves 2.
            Assert.Equal(2, boss.GetBuffCount(Main.AuriArmorBuff.buffIndex));
            // Armour adds the body's base armour, the flat coastBaseArmor, and coastBeaconArmor
            // per stack. For example, base 20, flat 10 and 5 per stack give 20 + 10 + 2 × 5 = 40.
            Assert.Equal(boss.baseArmor + Configs.coastBaseArmor + 2f * Configs.coastBeaconArmor, boss.armor);
        }

        [Fact]
        public void AHitOnTheBossDropsGold()
        {
            Game.Reset();
            CharacterBody boss = Game.Body(new Vector3(10f, 0f, 10f), TeamIndex.Monster, 5000f);
            // The monster body is treated as the boss only because it carries the armour stacks,
            // and no fight state is made.
            boss.SetBuffCount(Main.AuriArmorBuff.buffIndex, 2);
            CharacterBody player = Game.Body(Vector3.zero, TeamIndex.Player, player: true);
            // The step lets the new bodies start before they are hit.
            World.Step();
            // Damage is a share of full combined health, dealt at the boss's own position by the
            // player.
            void Hit(float fraction) => boss.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = boss.healthComponent.fullCombinedHealth * fraction, position = boss.transform.position });

            Hit(0.5f);
            // After a half-health hit and a 1% hit, exactly one pack must exist, so the second hit
            // adds no pack of its own.
            Hit(0.01f);
            World.Step();
            GameObject gold = Assert.Single(World.Live, g => g.name.StartsWith("BonusMoneyPack"));
            // The pack's team filter must be the player's team.
            Assert.Equal(TeamIndex.Player, gold.GetComponent<TeamFilter>().teamIndex);
            // The reward is read from the MoneyPickup on a child object, not from the pack's root.
            Assert.Equal(10u, (uint)gold.GetComponentInChildren<MoneyPickup>().baseGoldReward);
        }

        [Fact]
        public void ALitBeaconGoesOutTheConfiguredTimeAfterTheBossAppears()
        {
            Game.Reset();
            int before = Configs.coastBeaconTimer;
            // The default of 75 is checked first, so the value restored in finally is known.
            Assert.Equal(75, before);
            try
            {
                // A timer of 40 shows that the setting, not the default, drives the countdown.
                Configs.coastBeaconTimer = 40;
                EntityStateMachine mission = Mission(out EntityStateMachine[] beacons);
                mission.SetState(new ActivateBeacons());
                // The beacon is lit during ActivateBeacons, before the fight begins.
                beacons[0].SetNextState(new Ready());
                World.Run(1f);
                mission.SetState(new GoldshoresBossfight());
                World.Run(GoldshoresBossfight.transitionDuration + 0.05f);
                CharacterBody boss = Boss(mission);
                // With one of four beacons lit, the boss carries 3 stacks.
                Assert.Equal(3, boss.GetBuffCount(Main.AuriArmorBuff.buffIndex));

                // The countdown ticks once a second on the world's frames, so it may run a frame late per second.
                float appeared = Time.time;
                while (beacons[0].state is Ready && Time.time < appeared + 100f) World.Step();
                // With the timer at 40, the beacon must go out between 40 and 41 s after the boss
                // appears.
                Assert.InRange(Time.time - appeared, 40f, 41f);
                World.Step();
                // One step after the beacon goes out no beacon is lit, so the boss carries all 4
                // stacks.
                Assert.Equal(4, boss.GetBuffCount(Main.AuriArmorBuff.buffIndex));
            }
            finally
            {
                // Restoring the timer keeps later tests on the default of 75.
                Configs.coastBeaconTimer = before;
            }
        }

        [Fact]
        public void GoldshoresGetsTheBonusChestAndNoneWithBonusChestOff()
        {
            // Each call resets the game, starts a fresh goldshores stage, and counts chests within
            // 0.01 m of one fixed point.
            static int Chests()
            {
                Game.Reset();
                var sceneDef = ScriptableObject.CreateInstance<SceneDef>();
                // The cached scene name is what marks this stage as goldshores.
                sceneDef.cachedName = "goldshores";
                new GameObject("Stage").AddComponent<Stage>().sceneDef = sceneDef;
                // One step lets the stage start and place its objects.
                World.Step();
                return World.Live.Count(g => g.name.StartsWith("StormboundCoastChest") && Vector3.Distance(g.transform.position, new Vector3(76.39f, -10.3f, -111.2f)) < 0.01f);
            }

            // With the default setting, exactly one chest stands at that point.
            Assert.Equal(1, Chests());
            try
            {
                Configs.coastBonusChest = false;
                // Chests resets the game itself, so the chest from the first count is gone before
                // this one.
                Assert.Equal(0, Chests());
            }
            finally
            {
                // Setting coastBonusChest back to true restores the default that the first count
                // relied on.
                Configs.coastBonusChest = true;
            }
        }
    }
}
