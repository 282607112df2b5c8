/*
 * Drives Aurelionite's changed skills through the simulated world: its spawn health and adaptive
 * armour, where a channelled titan lands in the boss arena, the stone-sword blast cross from
 * FireGoldFist, the crown laser ring from RechargeRocks and the luster beam charge into
 * FireGoldLaser. Titan builds a minimal gold titan body with a state machine. Meridian places the
 * event at a chosen phase and arena height, and as the crown test shows, its presence switches the
 * skills into their boss-fight form. Time moves only through World.Step and World.Run, so timings
 * are checked against Time.time and the Configs values.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates.TitanMonster;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using StandIn;
using StormboundFalseSon.Changes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class AurelioniteTests
    {
        /// <summary>Aurelionite: a monster body whose name holds "Gold", with a state machine for its skills.</summary>
        static CharacterBody Titan(Vector3 position, out EntityStateMachine machine)
        {
            CharacterBody titan = Game.Body(position, TeamIndex.Monster, 2000f);
            titan.gameObject.name = "TitanGoldBody";
            // Its eyes, where it aims from, are high above its feet.
            titan.aimOriginTransform = new GameObject("Head").transform;
            // worldPositionStays is false, so the local offset set next is the head's whole
            // offset: 10 m above the body's position.
            titan.aimOriginTransform.SetParent(titan.transform, false);
            titan.aimOriginTransform.localPosition = new Vector3(0f, 10f, 0f);
            titan.gameObject.AddComponent<InputBankTest>();
            // The model carries an Animator and is registered through the ModelLocator, so the
            // entered states find the components a titan body has.
            var model = new GameObject("mdlTitanGold", typeof(Animator));
            model.transform.SetParent(titan.transform, false);
            titan.gameObject.AddComponent<ModelLocator>().modelTransform = model.transform;
            machine = titan.gameObject.AddComponent<EntityStateMachine>();
            return titan;
        }

        static MeridianEventTriggerInteraction Meridian(MeridianEventTriggerInteraction.MeridianEventState state, float arenaHeight = 0f)
        {
            // arenaHeight only sets the y of the arena centre. The channel test raises it to 35 to
            // check that the titan lands at that height.
            var meridian = new GameObject("Meridian").AddComponent<MeridianEventTriggerInteraction>();
            meridian.arenaCenter = new GameObject("ArenaCenter").transform;
            meridian.arenaCenter.position = new Vector3(0f, arenaHeight, 0f);
            meridian.meridianEventState = state;
            return meridian;
        }

        [Fact]
        public void ATitanSpawningInTheBossFightGetsTheConfigHealthAndAdaptiveArmour()
        {
            Game.Reset();
            Meridian(MeridianEventTriggerInteraction.MeridianEventState.Phase1);
            CharacterBody titan = Titan(Vector3.zero, out EntityStateMachine machine);
            machine.SetState(new SpawnState());
            World.Step();

            // Health is the config base plus per-level growth. At level 1 the growth term is zero
            // and maxHealth is just auriBaseHP.
            Assert.Equal(Configs.auriBaseHP + Configs.auriLevelHP * (titan.level - 1), titan.maxHealth);
            // The titan must also start at full health, not merely with a raised cap.
            Assert.Equal(titan.maxHealth, titan.healthComponent.health);
            // Both the inventory count and the health component's cached item count are checked,
            // since each holds the armour separately.
            Assert.Equal(1, titan.inventory.GetItemCountEffective(RoR2Content.Items.AdaptiveArmor));
            Assert.Equal(1, titan.healthComponent.itemCounts.adaptiveArmor);
        }

        [Fact]
        public void InTheBossFightTheChannelledTitanLandsAtTheFixedArenaPoint()
        {
            Game.Reset();
            // The boss fight is at Phase3, with the arena centre raised to y 35.
            Meridian(MeridianEventTriggerInteraction.MeridianEventState.Phase3, 35f);
            new GameObject("Director").AddComponent<DirectorCore>();
            var card = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            card.prefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.TitanGoldMaster_prefab).WaitForCompletion();
            try
            {
                GoldTitanManager.goldTitanSpawnCard = card;
                // These statics are set only for this call and cleared in finally, since they
                // outlive the test.
                GoldTitanManager.isFalseSonBossLunarShardBrokenMaster = true;
                // The channeller stands at (-40, 35, 60), far from the expected landing point, so
                // landing near that point cannot come from the channeller's position.
                CharacterBody channeler = Game.Body(new Vector3(-40f, 35f, 60f), TeamIndex.Player, player: true);
                Assert.True(GoldTitanManager.TryStartChannelingTitansServer(channeler.gameObject, channeler.transform.position));

                // Last() is the titan just channelled. It must sit at the arena height of 35 and
                // within 25 m of (120, 35, -170).
                Vector3 landed = GoldTitanManager.channeledTitans.Last().transform.position;
                Assert.Equal(35f, landed.y, 3);
                Assert.InRange(Vector3.Distance(landed, new Vector3(120f, 35f, -170f)), 0f, 25f);
            }
            finally
            {
                GoldTitanManager.goldTitanSpawnCard = null;
                GoldTitanManager.isFalseSonBossLunarShardBrokenMaster = false;
            }
        }

        [Fact]
        public void TheStoneSwordLaysACrossOfBlastsAroundTheTargetOuterArmsLater()
        {
            Game.Reset();
            CharacterBody target = Game.Body(new Vector3(30f, 0f, 40f), TeamIndex.Player, player: true);
            CharacterBody titan = Titan(Vector3.zero, out EntityStateMachine machine);
            // The AI's current enemy is the target that the fist tracks.
            titan.master.gameObject.AddComponent<BaseAI>().currentEnemy.gameObject = target.gameObject;
            var fist = new FireGoldFist();
            machine.SetState(fist);
            // Runs 0.1 s past the tracking window, so every blast has been placed by the time of
            // the checks.
            World.Run(FireFist.trackingDuration + 0.1f);

            // Nine blasts: one at the target, four at 12.5 m and four at 25 m from it.
            Assert.Equal(9, fist.placedBlasts.Count);
            (Vector3 centre, float first) = fist.placedBlasts[0];
            // The centre may be up to 1.5 m off the target on the ground plane.
            Assert.InRange(Flat(centre - target.transform.position).magnitude, 0f, 1.5f);
            var distances = fist.placedBlasts.Skip(1).Select(b => Flat(b.position - centre).magnitude).ToList();
            Assert.All(distances.Take(4), d => Assert.Equal(12.5f, d, 3));
            Assert.All(distances.Skip(4), d => Assert.Equal(25f, d, 3));
            // The arms form a cross: each blast lies on one of two perpendicular lines through the centre.
            Vector3 arm = Flat(fist.placedBlasts[1].position - centre).normalized;
            // For unit vectors, the y of the cross product is the sine of the angle between them.
            // A value near 0 means the blast lies along the first arm's line, and near 1 means it
            // lies on the perpendicular line.
            Assert.All(fist.placedBlasts.Skip(1), b => Assert.True(Mathf.Abs(Vector3.Cross(arm, Flat(b.position - centre).normalized).y) is < 1e-3f or > 0.999f));
            // The expected wait from now is auriSwordDelay less the gap between entryDuration and
            // trackingDuration. Up to 0.2 s less is allowed, as the world was run 0.1 s past
            // tracking in discrete steps.
            float firstDelay = Configs.auriSwordDelay - (FireFist.entryDuration - FireFist.trackingDuration);
            Assert.InRange(first - Time.time, firstDelay - 0.2f, firstDelay);
            // Inner arms go off one auriSwordInterval after the centre, and outer arms two
            // intervals after it.
            Assert.All(fist.placedBlasts.Skip(1).Take(4), b => Assert.Equal(first + Configs.auriSwordInterval, b.time, 3));
            Assert.All(fist.placedBlasts.Skip(5), b => Assert.Equal(first + 2f * Configs.auriSwordInterval, b.time, 3));
        }

        /// <summary>
        /// Drops the height, so distances and directions are measured on the ground plane.
        /// </summary>
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        [Fact]
        public void TheGildedCrownRingsTwelveLasersInTheBossFightEighteenElsewhereThatHurtOnlyAfterTheirDelay()
        {
            Game.Reset();
            // First pass, in the boss fight: a fifth of the way through the crown's duration, the
            // single crown must hold auriCrownLasersFS lasers.
            Meridian(MeridianEventTriggerInteraction.MeridianEventState.Phase3);
            Titan(Vector3.zero, out EntityStateMachine bossFightTitan);
            bossFightTitan.SetState(new RechargeRocks());
            World.Run(Configs.auriCrownDuration / 5f + 0.1f);
            Assert.Equal(Configs.auriCrownLasersFS, Object.FindObjectsOfType<AurelioniteChanges.GoldRockController>().Single().lasers.Count);

            // The second Reset clears the Meridian, so the rest of the test runs outside the boss
            // fight.
            Game.Reset();
            CharacterBody titan = Titan(Vector3.zero, out EntityStateMachine machine);
            // A player hovering beside the crown, 20 m up: the ring's beams pass through it from the moment they appear.
            CharacterBody player = Game.Body(new Vector3(5f, 19f, -2f), TeamIndex.Player, player: true);
            player.GetComponent<CharacterMotor>().isFlying = true;
            machine.SetState(new RechargeRocks());
            World.Step();
            AurelioniteChanges.GoldRockController crown = Object.FindObjectsOfType<AurelioniteChanges.GoldRockController>().Single();
            float firstHit = -1f, firstDamage = 0f;
            // Steps until the crown destroys itself, capped at one second past its duration. The
            // first drop in health records the crown's own stopwatch and the damage of that hit.
            while (crown && Time.time < Configs.auriCrownDuration + 1f)
            {
                World.Step();
                if (firstHit < 0f && player.healthComponent.health < player.maxHealth)
                {
                    firstHit = crown.stopwatch;
                    firstDamage = player.maxHealth - player.healthComponent.health;
                }
            }
            // Outside the boss fight the ring holds auriCrownLasers lasers.
            Assert.Equal(Configs.auriCrownLasers, crown.lasers.Count);
            // Although the beams pass through the player as soon as they appear, the first hit
            // must come within 0.1 s after startDelay plus auriCrownDamageDelay.
            float damageFrom = AurelioniteChanges.startDelay + Configs.auriCrownDamageDelay;
            Assert.InRange(firstHit, damageFrom, damageFrom + 0.1f);
            // One hit deals auriCrownDamage times the titan's damage.
            Assert.Equal(Configs.auriCrownDamage * titan.damage, firstDamage, 3);
            // The crown must be destroyed by the end rather than the loop stopping on the time
            // cap.
            Assert.False(crown);
        }

        [Fact]
        public void TheLusterBeamChargeFiresAuriBeamShotsThenTheGoldLaserBlastsThePlayerOnItsLine()
        {
            Game.Reset();
            // Aurelionite as the game spawns it, from its master.
            CharacterMaster master = Object.Instantiate(Game.Load(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.TitanGoldMaster_prefab)).GetComponent<CharacterMaster>();
            CharacterBody titan = master.SpawnBody(Vector3.zero, Quaternion.identity);
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(titan.gameObject, "Body");
            // A large health pool keeps the player alive through the shots and the blast, at 40 m
            // in front of the titan.
            CharacterBody player = Game.Body(new Vector3(0f, 0f, 40f), TeamIndex.Player, maxHealth: 100000f, player: true);
            var blasts = new List<DamageReport>();
            // Only damage to the player whose type includes IgniteOnHit is recorded. This is how
            // the test picks out the gold laser blast from the beam shots.
            void Record(DamageReport report) { if (report.victimBody == player && (report.damageInfo.damageType.damageType & DamageType.IgniteOnHit) != 0) blasts.Add(report); }
            // The handler goes on a static event, so finally removes it for later tests.
            GlobalEventManager.onServerDamageDealt += Record;
            try
            {
                machine.SetState(new ChargeGoldMegaLaser());
                // Runs to just before the charge ends. Shots fire at auriBeamFrequency per second,
                // so at most frequency × duration can be fired, with two fewer allowed for partial
                // steps. For example, a frequency of 10 over 3 s allows 28 to 30 shots.
                World.Run(Configs.auriBeamDuration - 0.05f);
                var shots = ProjectileManager.instance.firedProjectiles;
                Assert.InRange(shots.Count, Configs.auriBeamFrequency * Configs.auriBeamDuration - 2, Configs.auriBeamFrequency * Configs.auriBeamDuration);
                Assert.All(shots, s => Assert.Equal("auriBeam", s.projectilePrefab.name));
                Assert.Empty(blasts);

                // Another 0.1 s crosses the end of the charge into FireGoldLaser. Its single blast
                // deals titan.damage × auriBeamDamage.
                World.Run(0.1f);
                Assert.IsType<FireGoldLaser>(machine.state);
                DamageReport blast = Assert.Single(blasts);
                Assert.Equal(titan.damage * Configs.auriBeamDamage, blast.damageInfo.damage, 3);
            }
            finally
            {
                GlobalEventManager.onServerDamageDealt -= Record;
            }
        }
    }
}
