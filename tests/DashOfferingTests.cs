/*
 * Tests for the boss's dash and offering states, run in a simulated world that advances one frame
 * at a time. Each test resets the game, places a player and a boss whose AI is aimed at that
 * player, and puts a state on the boss's "Body" machine. It then runs the world and checks
 * positions, lightning strikes, damage, buffs or fired projectiles. Static settings such as
 * Main.strikeSpeed, Main.hardMode and the lightning prefab are changed inside try blocks and put
 * back in finally, so each test leaves the defaults for the next.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates.FalseSonBoss;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Tests
{
    public class DashOfferingTests
    {
        /// <summary>The arena at the origin, a player at the given place and the boss at the origin, its AI after the player.</summary>
        static CharacterBody Boss(CharacterBody player)
        {
            Game.Arena();
            CharacterBody boss = Game.Boss(1, Vector3.zero);
            // The AI's current enemy is what gives the dash a target; the no-target test below
            // skips this step.
            boss.masterObject.GetComponent<BaseAI>().currentEnemy.gameObject = player.gameObject;
            // Because the boss stands at the origin, the player's position is also the vector from
            // the boss to the player.
            boss.GetComponent<InputBankTest>().aimDirection = player.transform.position;
            return boss;
        }

        /// <summary>
        /// Queues the state and steps once so the machine has switched to it before returning;
        /// callers step further themselves.
        /// </summary>
        static EntityStateMachine Enter(CharacterBody boss, EntityStates.EntityState state)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(boss.gameObject, "Body");
            machine.SetNextState(state);
            StandIn.World.Step();
            return machine;
        }

        /// <summary>
        /// A 50 damage, full proc hit from the player, tagged with the Primary damage source, which
        /// is what the parry test sends.
        /// </summary>
        static DamageInfo PrimaryHit(CharacterBody player) => new DamageInfo
        {
            attacker = player.gameObject,
            damage = 50f,
            procCoefficient = 1f,
            damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Primary),
        };

        [Fact]
        public void TheDashRunsToThePlayerLeavingLightningAndEndsAfterPrepDurationAndSlamDelay()
        {
            Game.Reset();
            // Both statics are saved before the try so the finally can restore them even if an
            // assertion throws.
            float strikeSpeed = Main.strikeSpeed;
            GameObject lightning = LunarGazeExitLeap.lightningPrefab;
            try
            {
                Main.strikeSpeed = 1f;
                // The prefab is loaded only when none is set, and the finally puts back whatever
                // was there before, including nothing.
                if (!lightning) LunarGazeExitLeap.lightningPrefab = Game.Load(GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeInstance_prefab);
                CharacterBody player = Game.Body(new Vector3(0f, 0f, 60f), TeamIndex.Player, player: true);
                CharacterBody boss = Boss(player);
                EntityStateMachine machine = Enter(boss, new CorruptedPathsDash());
                // With the player 60 units away, the dash time must equal 60 × 0.1 divided by the
                // speed coefficient, plus 0.04 s.
                Assert.Equal(60f * 0.1f / CorruptedPathsDash.speedCoefficient + 0.04f, CorruptedPathsDash.dashDuration, 3);

                // The state should end at windup + dash + slam delay. The loop stops 0.05 s early,
                // where the dash must still be active, and 0.1 s more must end it, so the end is
                // pinned to within that window.
                float end = Configs.dashWindup + CorruptedPathsDash.dashDuration + Configs.dashSlamDelay;
                // A set, because a strike can stay alive across several frames and would otherwise
                // be counted once per frame.
                var strikes = new HashSet<LightningStrikeInstance>();
                while (Time.time < end - 0.05f)
                {
                    StandIn.World.Step();
                    // Where(s => s) uses Unity's object truth test to drop live objects that have
                    // no LightningStrikeInstance.
                    strikes.UnionWith(StandIn.World.Live.Select(g => g.GetComponent<LightningStrikeInstance>()).Where(s => s));
                }
                Assert.IsType<CorruptedPathsDash>(machine.state);
                StandIn.World.Run(0.1f);
                Assert.IsNotType<CorruptedPathsDash>(machine.state);

                Assert.InRange(Vector3.Distance(boss.transform.position, player.transform.position), 0f, 3f);
                // The player lies on the +z axis, so the strike trail is read by sorting impact z
                // values.
                float[] path = strikes.Select(s => s.impactPosition.z).OrderBy(z => z).ToArray();
                Assert.All(strikes, s => Assert.Equal(0f, s.impactPosition.y));
                // With strikeSpeed set to 1, each strike's delay must equal
                // Configs.dashLightningDelay.
                Assert.All(strikes, s => Assert.Equal(Main.strikeSpeed * Configs.dashLightningDelay, s.workingImpactDelay, 4));
                // About 4 units between strikes over a run of up to 60 units gives roughly 15
                // strikes, hence the 13 to 18 range. The first strike lands about 4 units out, and
                // the last lies at most 4.5 units behind the boss.
                Assert.InRange(path.Length, 13, 18);
                Assert.InRange(path[0], 3.5f, 4.5f);
                Assert.InRange(boss.transform.position.z - path[^1], 0f, 4.5f);
                for (int i = 1; i < path.Length; i++) Assert.InRange(path[i] - path[i - 1], 3.5f, 4.5f);
            }
            finally { Main.strikeSpeed = strikeSpeed; LunarGazeExitLeap.lightningPrefab = lightning; }
        }

        [Fact]
        public void WithNoTargetTheDashEndsWithoutAnError()
        {
            Game.Reset();
            // Clearing the log means only messages from this test are searched for exceptions.
            UnityEngine.Debug.logged.Clear();
            Game.Arena();
            CharacterBody boss = Game.Boss(1, Vector3.zero);
            EntityStateMachine machine = Enter(boss, new CorruptedPathsDash());
            // One more step after Enter is enough for a targetless dash to leave the state.
            StandIn.World.Step();
            Assert.IsNotType<CorruptedPathsDash>(machine.state);
            Assert.DoesNotContain(UnityEngine.Debug.logged, l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void InHardModeAPrimaryHitInsideTheParryWindowIsRejectedAndGivesSureProc()
        {
            Game.Reset();
            float strikeSpeed = Main.strikeSpeed;
            try
            {
                Main.hardMode = true;
                Main.strikeSpeed = 1f;
                CharacterBody player = Game.Body(new Vector3(0f, 0f, 60f), TeamIndex.Player, player: true);
                CharacterBody boss = Boss(player);
                // The boss is given Main.FalseSonBossBuff before the dash starts.
                boss.AddBuff(Main.FalseSonBossBuff);
                Enter(boss, new CorruptedPathsDash());

                // 0.3 s into the dash is still before the parry window, so the hit lands normally
                // and grants no SureProc.
                StandIn.World.Run(0.3f);
                float health = boss.healthComponent.health;
                DamageInfo early = PrimaryHit(player);
                boss.healthComponent.TakeDamage(early);
                Assert.False(early.rejected);
                Assert.True(boss.healthComponent.health < health);
                Assert.False(boss.HasBuff(DLC3Content.Buffs.SureProc));

                // At 0.7 s the Parrying buff is up. The effect count is taken first so only the
                // effect from this parry is measured.
                StandIn.World.Run(0.4f);
                Assert.True(boss.HasBuff(DLC3Content.Buffs.Parrying));
                health = boss.healthComponent.health;
                int parryEffects = EffectManager.spawned.Count(s => s.prefab == CharacterBody.CommonAssets.parryEffect);
                DamageInfo parried = PrimaryHit(player);
                boss.healthComponent.TakeDamage(parried);
                Assert.True(parried.rejected);
                Assert.Equal(health, boss.healthComponent.health);
                Assert.True(boss.HasBuff(DLC3Content.Buffs.SureProc));
                Assert.Equal(parryEffects + 1, EffectManager.spawned.Count(s => s.prefab == CharacterBody.CommonAssets.parryEffect));
            }
            finally { Main.hardMode = false; Main.strikeSpeed = strikeSpeed; }
        }

        [Fact]
        public void TaintedOfferingFiresOneStakeAndFourSpikesFasterWithDistanceAndInHardModeOnlyFasterStakes()
        {
            GameObject stake = Game.Load(GameAssetPathsBetter.RoR2_DLC2_FalseSon.LunarStake_prefab);
            // Each call resets the game, so the two runs below share nothing. The player stands
            // 120 units away, and the world runs 0.1 s past the state's firing delay. ToList takes
            // a snapshot of the fired projectiles.
            List<FireProjectileInfo> Offering()
            {
                Game.Reset();
                CharacterBody player = Game.Body(new Vector3(0f, 0f, 120f), TeamIndex.Player, player: true);
                var state = new TaintedOffering();
                Enter(Boss(player), state);
                StandIn.World.Run(state.delayBeforeFiringProjectile + 0.1f);
                return ProjectileManager.instance.firedProjectiles.ToList();
            }
            try
            {
                List<FireProjectileInfo> shots = Offering();
                // Normal mode fires exactly one stake at 76.5 and four other projectiles at 51,
                // five shots in all.
                Assert.Equal(76.5f, Assert.Single(shots, p => p.projectilePrefab == stake).speedOverride, 3);
                Assert.Equal(4, shots.Count(p => p.projectilePrefab != stake && p.projectilePrefab && Mathf.Abs(p.speedOverride - 51f) < 1e-3f));
                Assert.Equal(5, shots.Count);

                Main.hardMode = true;
                shots = Offering();
                Assert.Equal(5, shots.Count);
                Assert.All(shots, p => Assert.Same(stake, p.projectilePrefab));
                // Hard mode fires five stakes. The speeds are 1.1 times the normal ones: 51 × 1.1
                // = 56.1 for four and 76.5 × 1.1 = 84.15 for one. Rounding to two places and
                // sorting makes the check independent of firing order.
                Assert.Equal(new[] { 56.1f, 56.1f, 56.1f, 56.1f, 84.15f }, shots.Select(p => (float)System.Math.Round(p.speedOverride, 2)).OrderBy(s => s));
            }
            finally { Main.hardMode = false; }
        }
    }
}
