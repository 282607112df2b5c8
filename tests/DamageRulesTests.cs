/*
 * Hits bodies with the mod's damage types and buffs, then checks the health, buffs, sounds,
 * effects and freeze state that result. Info builds a DamageInfo tagged with one modded type and
 * an optional attacker. Each test resets the game and makes fresh bodies, 1000 health by default
 * as the asserts show, and it advances time only through StandIn.World.
 */
using R2API;
using RoR2;
using RoR2.PostProcessing;
using StormboundFalseSon.Changes;
using StormboundFalseSon.Modules;
using Xunit;

namespace StormboundFalseSon.Tests
{
    /// <summary>The mod's damage rules on every hit, the devastator debuff's effects and the boss's freeze immunity.</summary>
    public class DamageRulesTests
    {
        static DamageInfo Info(DamageAPI.ModdedDamageType type, float damage = 100f, CharacterBody attacker = null)
        {
            // A null attacker body leaves attacker null instead of failing on .gameObject.
            var info = new DamageInfo { damage = damage, attacker = attacker ? attacker.gameObject : null };
            info.AddModdedDamageType(type);
            return info;
        }

        [Fact]
        public void StormLightningTakesAShareOfHealthOncePerFifthOfASecond()
        {
            Game.Reset();
            int scalingLevel = Main.scalingLevel;
            // scalingLevel is forced to 0 so the base share applies. It is restored in finally
            // because it is static.
            Main.scalingLevel = 0;
            try
            {
                CharacterBody victim = Game.Body(maxHealth: 1000f);
                victim.healthComponent.TakeDamage(Info(DamageTypes.stormboundLightning, 10f));
                // A 10-damage hit on 1000 health leaves 875: 125 is taken, not the raw 10.
                Assert.Equal(875f, victim.healthComponent.health, 3);
                Assert.Equal(1, victim.GetBuffCount(DLC2Content.Buffs.lunarruin));
                StandIn.World.Run(0.1f);
                // A second hit 0.1 s later, inside the fifth-of-a-second window, takes nothing.
                victim.healthComponent.TakeDamage(Info(DamageTypes.stormboundLightning, 10f));
                Assert.Equal(875f, victim.healthComponent.health, 3);
            }
            finally
            {
                Main.scalingLevel = scalingLevel;
            }
        }

        [Fact]
        public void TargetingBeamOnlyMarks()
        {
            Game.Reset();
            CharacterBody victim = Game.Body();
            victim.healthComponent.TakeDamage(Info(DamageTypes.stormboundLaserTargeting));
            // Default 100 damage, yet health stays at 1000: the hit only applies the debuff.
            Assert.Equal(1000f, victim.healthComponent.health);
            Assert.True(victim.HasBuff(Main.LaserTargetDebuff));
        }

        [Fact]
        public void RainShardBreaksOnTheFifthLaserCrystalHit()
        {
            Game.Reset();
            // The name token is what marks this body as the rain shard.
            CharacterBody shard = Game.Body(nameToken: "FALSESONBOSS_LUNARRAINSHARD_BODY_NAME");
            // Four crystal hits leave health untouched. The fifth kills the shard.
            for (int i = 0; i < 4; i++) shard.healthComponent.TakeDamage(Info(DamageTypes.stormboundLaserCrystal));
            Assert.Equal(1000f, shard.healthComponent.health);
            shard.healthComponent.TakeDamage(Info(DamageTypes.stormboundLaserCrystal));
            Assert.False(shard.healthComponent.alive);
        }

        [Fact]
        public void DevastatedAttackerDealsAQuarterToTheBoss()
        {
            Game.Reset();
            CharacterBody attacker = Game.Body(), boss = Game.Body();
            attacker.AddBuff(Main.StormboundDevastatorDebuff);
            boss.AddBuff(Main.FalseSonBossBuff);
            boss.healthComponent.TakeDamage(new DamageInfo { damage = 100f, attacker = attacker.gameObject });
            // The boss takes 25 of the 100, a quarter, so health ends at 975.
            Assert.Equal(975f, boss.healthComponent.health, 3);
        }

        [Fact]
        public void LunarRuinOnHitIsAFiveSecondBuffAndNoDot()
        {
            Game.Reset();
            CharacterBody victim = Game.Body();
            // A second body is the attacker. The hit must give a lunar ruin buff without creating
            // any DotController.
            victim.healthComponent.TakeDamage(Info(DamageTypes.stormboundLunarRuin, 10f, Game.Body()));
            Assert.Null(DotController.FindDotController(victim.gameObject));
            Assert.True(victim.HasBuff(DLC2Content.Buffs.lunarruin));
            // Still present at 4.9 s and gone by 5.1 s, which brackets the five-second duration.
            StandIn.World.Run(4.9f);
            Assert.True(victim.HasBuff(DLC2Content.Buffs.lunarruin));
            StandIn.World.Run(0.2f);
            Assert.False(victim.HasBuff(DLC2Content.Buffs.lunarruin));
        }

        [Fact]
        public void DevastatorDotTickAddsARuinStack()
        {
            Game.Reset();
            CharacterBody victim = Game.Body();
            // The same calculator object is put on the body and on its health component, so its
            // removal and end can both be checked.
            var screenEffect = new ScreenDamageCalculatorDisabledSkills();
            victim.screenDamageSkillsDisabled = screenEffect;
            victim.healthComponent.screenDamageCalculator = screenEffect;
            // A 1.5 s devastator DoT. After one debuff interval there must be one ruin stack, the
            // zap sound and the devastator effect on the victim.
            DotController.InflictDot(victim.gameObject, Game.Body().gameObject, Main.devastatorDotIndex, 1.5f);
            StandIn.World.Run(Configs.devastatorDebuffInterval);
            Assert.Equal(1, victim.GetBuffCount(DLC2Content.Buffs.lunarruin));
            Assert.Contains(Util.sounds, s => s.soundString == "Play_item_use_BFG_zaps" && s.gameObject == victim.gameObject);
            Assert.Contains(EffectManager.spawned, e => e.prefab == CoreChanges.devastatorEffect && e.effectData.rootObject == victim.gameObject);
            // The debuff's last stack goes with the DoT, and its screen effect ends.
            StandIn.World.Run(1f);
            Assert.False(victim.HasBuff(Main.StormboundDevastatorDebuff));
            Assert.Null(victim.healthComponent.screenDamageCalculator);
            Assert.True(screenEffect.ended);
        }

        [Fact]
        public void BossCannotBeFrozen()
        {
            Game.Reset();
            CharacterBody boss = Game.Body(), plain = Game.Body();
            boss.AddBuff(Main.FalseSonBossBuff);
            SetStateOnHurt bossState = boss.gameObject.AddComponent<SetStateOnHurt>(), plainState = plain.gameObject.AddComponent<SetStateOnHurt>();
            // The same 2 s freeze is applied to both bodies. Only the body with the boss buff
            // stays unfrozen.
            bossState.SetFrozen(2f);
            plainState.SetFrozen(2f);
            Assert.False(bossState.isFrozen);
            Assert.True(plainState.isFrozen);
        }
    }
}
