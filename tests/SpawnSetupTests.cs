/*
 * Covers spawn-time setup of the boss and the lightning strikes it relies on. SpawnPhase2Boss
 * builds a phase 2 boss from the prefabs on an arena and steps it into Lightning1SpawnState. Tests
 * then read Main.currentPhase, the boss's buffs and items, and the skills registered on its
 * master's StormboundSkillManager. Hard mode adds BoostHp and a StormboundHardModeController,
 * whose timed lightning line is checked by collecting live LightningStrikeInstance objects. Static
 * flags and the controller's lineBlock are restored in finally blocks.
 */
using System.Linq;
using EntityStates.FalseSonBoss;
using R2API;
using RoR2;
using StandIn;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class SpawnSetupTests
    {
        /// <summary>
        /// A phase 2 boss made from the prefabs, on an arena centred at the origin, that has entered
        /// Lightning1SpawnState through its body machine.
        /// </summary>
        static CharacterBody SpawnPhase2Boss()
        {
            Game.Arena();
            CharacterBody boss = Game.Boss(2, new Vector3(0f, 0f, 20f));
            EntityStateMachine.FindByCustomName(boss.gameObject, "Body").SetNextState(new Lightning1SpawnState());
            // One step enters Lightning1SpawnState, whose entry does the setup the callers check.
            World.Step();
            return boss;
        }

        /// <summary>
        /// Live objects carrying a LightningStrikeInstance; the Where drops objects without one.
        /// </summary>
        static LightningStrikeInstance[] Strikes() => World.Live.Select(g => g.GetComponent<LightningStrikeInstance>()).Where(s => s).ToArray();

        [Fact]
        public void Phase2SpawnMarksThePhaseArmsTheBossAndRegistersItsSkills()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                // Set explicitly so that a true value left from elsewhere cannot add hard-mode
                // items.
                Main.hardMode = false;
                CharacterBody boss = SpawnPhase2Boss();
                Assert.Equal(2, Main.currentPhase);
                Assert.True(boss.HasBuff(Main.FalseSonBossBuff));
                Assert.Equal(1, boss.inventory.GetItemCountEffective(RoR2Content.Items.AdaptiveArmor));
                SkillLocator locator = boss.skillLocator;
                // The manager's skills are the four slots in primary, secondary, utility, special
                // order.
                Assert.Equal(new[] { locator.primary, locator.secondary, locator.utility, locator.special }, boss.masterObject.GetComponent<Main.StormboundSkillManager>().skills);
                Assert.Null(boss.GetComponent<FalseSonChanges.StormboundHardModeController>());
                Assert.Equal(0, boss.inventory.GetItemCountEffective(RoR2Content.Items.BoostHp));
            }
            finally { Main.currentPhase = phase; }
        }

        [Fact]
        public void HardModeSpawnBoostsHealthAndAddsTheArenaController()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                Main.hardMode = true;
                CharacterBody boss = SpawnPhase2Boss();
                // Hard mode gives five BoostHp and adds the arena controller.
                Assert.Equal(5, boss.inventory.GetItemCountEffective(RoR2Content.Items.BoostHp));
                Assert.NotNull(boss.GetComponent<FalseSonChanges.StormboundHardModeController>());
            }
            finally { Main.hardMode = false; Main.currentPhase = phase; }
        }

        [Fact]
        public void EnergizedCoreSlowsTheBossTo30Percent()
        {
            Game.Reset();
            CharacterBody body = Game.Body();
            body.AddBuff(Main.FalseSonBossBuff);
            body.RecalculateStats();
            float speed = body.moveSpeed;
            // EnergizedCore on a body with the boss buff cuts its move speed to 0.3 of the
            // previous value.
            body.AddBuff(DLC2Content.Buffs.EnergizedCore);
            body.RecalculateStats();
            Assert.Equal(speed * 0.3f, body.moveSpeed, 4);
        }

        [Fact]
        public void AnAttackerlessStrikeIsSmallerShockingAndTakesAShareOfFullHealth()
        {
            Game.Reset();
            CharacterBody player = Game.Body(new Vector3(2f, 0f, 0f), TeamIndex.Player, player: true);
            LightningStrikeInstance strike = Object.Instantiate(LunarGazeExitLeap.lightningPrefab).GetComponent<LightningStrikeInstance>();
            // A blast with radius 10 and no attacker, on a 0.5 s strike at the origin.
            strike.Initialize(Vector3.zero, new BlastAttack { radius = 10f }, 0.5f, true);
            // The radius shrinks to 9 (0.9 of 10), the damage type becomes Shock5s and falloff is
            // removed.
            Assert.Equal(9f, strike.blastInfo.radius, 4);
            Assert.Equal(DamageType.Shock5s, strike.blastInfo.damageType.damageType);
            Assert.Equal(BlastAttack.FalloffModel.None, strike.blastInfo.falloffModel);
            World.Run(0.55f);
            // After 0.55 s, the player 2 units away is left with 0.875 of max health, having lost
            // 12.5 % of full health.
            Assert.Equal(player.maxHealth * 0.875f, player.healthComponent.health, 3);
        }

        [Fact]
        public void TheHardModeControllerSweepsALightningLineAcrossTheArena()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            float lineBlock = FalseSonChanges.StormboundHardModeController.lineBlock;
            try
            {
                Main.hardMode = true;
                // lineBlock is zeroed for the test and restored in finally.
                FalseSonChanges.StormboundHardModeController.lineBlock = 0f;
                SpawnPhase2Boss();
                // There are no strikes right after spawn; the first line comes after
                // thunderLightningLineInterval.
                Assert.Empty(Strikes());
                World.Run(Configs.thunderLightningLineInterval);
                LightningStrikeInstance[] strikes = Strikes();
                // 31 strikes, each with a zero cross product against the first, lie on one line
                // through the arena centre and reach out to 112.5 units.
                Assert.Equal(31, strikes.Length);
                Vector3 along = strikes[0].impactPosition;
                Assert.All(strikes, s => Assert.Equal(0f, Vector3.Cross(s.impactPosition, along).magnitude, 2));
                Assert.Equal(112.5f, strikes.Max(s => s.impactPosition.magnitude), 2);
            }
            finally { Main.hardMode = false; Main.currentPhase = phase; FalseSonChanges.StormboundHardModeController.lineBlock = lineBlock; }
        }
    }
}
