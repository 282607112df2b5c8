/*
 * Checks StormboundSkillManager.BlockSkill and the boss's charged pulse. Each test spawns a fresh
 * phase 1 boss, gives its primary a known stock and recharge state, and uses World.Run to advance
 * time so a block's hold, its end and the pulse timer can be observed. A block zeroes a skill's
 * stock and max stock for its duration, then restores them with the recharge earned meanwhile;
 * blocking again while blocked only moves the end time. The pulse tests check that a player held
 * in range for the charge time makes the boss charge and then hit, and that leaving early cancels
 * it.
 */
using RoR2;
using RoR2.Skills;
using StandIn;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class SkillBlockTests
    {
        /// <summary>A phase 1 boss: its master made from the master prefab spawns the body prefab.</summary>
        static CharacterBody Boss(Vector3 position)
        {
            Game.Reset();
            return Game.Boss(1, position);
        }

        /// <summary>The boss's primary: max stock 2, one stock held, a 5 s interval with 1 s of it recharged.</summary>
        static GenericSkill Primary(CharacterBody boss)
        {
            SkillDef def = ScriptableObject.CreateInstance<SkillDef>();
            def.baseMaxStock = 2;
            def.baseRechargeInterval = 5f;
            GenericSkill primary = boss.skillLocator.primary;
            primary.SetBaseSkill(def);
            primary.stock = 1;
            primary.rechargeStopwatch = 1f;
            return primary;
        }

        [Fact]
        public void ABlockHoldsTheStocksAndGivesBackTheRechargeThatAccrued()
        {
            CharacterBody boss = Boss(Vector3.zero);
            GenericSkill primary = Primary(boss);
            // Index 0 is the primary here, blocked for 12 s.
            boss.masterObject.GetComponent<Main.StormboundSkillManager>().BlockSkill(0, 12f, boss.skillLocator);
            World.Run(6f);
            // Mid-block, both stock and maxStock read 0.
            Assert.Equal(0, primary.stock);
            Assert.Equal(0, primary.maxStock);
            // At 12.1 s the block has ended. The held stock, plus the recharge accrued over 1 s
            // before and 12 s during, fills the skill to its max of 2.
            World.Run(6.1f);
            Assert.Equal(2, primary.maxStock);
            Assert.Equal(2, primary.stock);
        }

        [Fact]
        public void ASecondBlockWhileBlockedOnlyExtendsTheTimer()
        {
            CharacterBody boss = Boss(Vector3.zero);
            GenericSkill primary = Primary(boss);
            Main.StormboundSkillManager manager = boss.masterObject.GetComponent<Main.StormboundSkillManager>();
            manager.BlockSkill(0, 4f, boss.skillLocator);
            World.Run(2f);
            // Re-blocking at 2 s for 8 s moves the end to 10 s rather than adding to the 2 s left,
            // which would give 12 s. So the skill is still blocked at 9 s and restored at 10.1 s.
            manager.BlockSkill(0, 8f, boss.skillLocator);
            World.Run(7f);
            Assert.Equal(0, primary.maxStock);
            World.Run(1.1f);
            Assert.Equal(2, primary.maxStock);
            Assert.Equal(2, primary.stock);
        }

        [Fact]
        public void APlayerInRangeForTheTimerDrawsAChargedPulse()
        {
            CharacterBody boss = Boss(Vector3.zero);
            // A player 10 units from the boss.
            CharacterBody player = Game.Body(new Vector3(0f, 0f, 10f), TeamIndex.Player, player: true);
            // After 5.05 s in range, the boss holds EnergizedCore and a charge object parented to
            // its transform, but no damage has landed yet.
            World.Run(5.05f);
            Assert.True(boss.HasBuff(DLC2Content.Buffs.EnergizedCore));
            Assert.Same(boss.transform, boss.GetComponent<Main.StormboundKnockbackManager>().chargeObject.transform.parent);
            Assert.Equal(player.maxHealth, player.healthComponent.health);
            // Three seconds later the pulse has fired and the buff is gone.
            World.Run(3f);
            // The pulse's damage rules lay a stack of lunar ruin before the hit lands, adding 10 %.
            Assert.Equal(player.maxHealth - boss.damage * Configs.pulseDamage * 1.1f, player.healthComponent.health, 3);
            Assert.False(boss.HasBuff(DLC2Content.Buffs.EnergizedCore));
        }

        [Fact]
        public void APlayerLeavingRangeEarlyStartsNothing()
        {
            CharacterBody boss = Boss(Vector3.zero);
            CharacterBody player = Game.Body(new Vector3(0f, 0f, 10f), TeamIndex.Player, player: true);
            World.Run(4f);
            // The player moves to 30 units at 4 s, before the charge would start, and nothing
            // starts in the next 8 s.
            player.transform.position = new Vector3(0f, 0f, 30f);
            World.Run(8f);
            Assert.False(boss.HasBuff(DLC2Content.Buffs.EnergizedCore));
            Assert.Equal(player.maxHealth, player.healthComponent.health);
        }
    }
}
