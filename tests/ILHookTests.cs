using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using MonoMod.Cil;
using RoR2;
using StormboundFalseSon.Changes;
using Xunit;

namespace StormboundFalseSon.Tests
{
    /// <summary>The boss's damage rules that src/ splices into HealthComponent.TakeDamageProcess, and a splice that finds nothing.</summary>
    public class ILHookTests
    {
        static float Hit(CharacterBody victim, float damage, CharacterBody attacker = null)
        {
            float before = victim.healthComponent.health;
            victim.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = attacker ? attacker.gameObject : null });
            return before - victim.healthComponent.health;
        }

        [Fact]
        public void BossHitAboveFifteenPercentIsHalvedPastIt()
        {
            Game.Reset();
            Main.hardMode = false;
            CharacterBody boss = Game.Body(maxHealth: 10000f);
            boss.AddBuff(Main.FalseSonBossBuff);
            Assert.Equal(2000f, Hit(boss, 2500f), 3);
        }

        [Fact]
        public void LunarRuinBonusComesInBands()
        {
            Game.Reset();
            CharacterBody victim = Game.Body(maxHealth: 10000f);
            for (int i = 0; i < 10; i++) victim.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
            // 10 stacks: 0.75 + 0.25 / 2 = 0.875 in place of the linear 1.0.
            Assert.Equal(187.5f, Hit(victim, 100f, Game.Body()), 3);
        }

        [Fact]
        public void BossAttackerWithSureProcDoesNotCrit()
        {
            Game.Reset();
            CharacterBody plain = Game.Body(), boss = Game.Body();
            plain.AddBuff(DLC3Content.Buffs.SureProc);
            boss.AddBuff(DLC3Content.Buffs.SureProc);
            boss.AddBuff(Main.FalseSonBossBuff);
            Assert.Equal(200f, Hit(Game.Body(), 100f, plain), 3);
            Assert.Equal(100f, Hit(Game.Body(), 100f, boss), 3);
        }

        [Fact]
        public void EditThatFindsNothingLogsAndLeavesTheMethodAsItWas()
        {
            Game.Reset();
            Assert.DoesNotContain(ManualLogSource.Lines, l => l.Contains(" Hook ") && l.EndsWith(" failed!"));
            // src/'s lunar-ruin edit run against a method without the instructions it looks for.
            var edit = (ILContext.Manipulator)typeof(CoreChanges).GetMethod("LunarRuinDotFix", BindingFlags.Instance | BindingFlags.NonPublic)
                .CreateDelegate(typeof(ILContext.Manipulator), new CoreChanges());
            int logged = ManualLogSource.Lines.Count;
            StandIn.ILHooks.Add<On.RoR2.SetStateOnHurt.orig_SetFrozen>(edit);
            try
            {
                Assert.Contains(ManualLogSource.Lines, l => l.StartsWith("[Error") && l.EndsWith("] SetFrozen Hook 1 failed!"));
                SetStateOnHurt target = Game.Body().gameObject.AddComponent<SetStateOnHurt>();
                target.SetFrozen(2f);
                Assert.True(target.isFrozen);
            }
            finally
            {
                StandIn.ILHooks.Remove<On.RoR2.SetStateOnHurt.orig_SetFrozen>(edit);
                // The error is this test's own: other tests read the log for errors of the start.
                ManualLogSource.Lines.RemoveRange(logged, ManualLogSource.Lines.Count - logged);
            }
        }
    }
}
