/*
 * Tests for the boss's phase 2 fissure slam. In phase 2 the swat windup turns into a slam windup
 * and blocks the primary skill. In hard mode the swat alternates between a dash and, inside its
 * cooldown, a slam. The slam strikes two rings of lightning, fires pillars at the player and locks
 * skills, and FireFissureColumn fires its pillars a quarter turn apart. Main.currentPhase and
 * other statics are saved and restored around each test.
 */
using System.Linq;
using EntityStates.FalseSonBoss;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using StandIn;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class FissureSlamTests
    {
        /// <summary>
        /// A phase 2 boss made from the prefabs at (0, 0, 20), facing +z, on an arena centred at the
        /// origin, with a player at (0, 0, -15) as its AI's current enemy.
        /// </summary>
        static CharacterBody Phase2Boss()
        {
            Game.Arena();
            CharacterBody boss = Game.Boss(2, new Vector3(0f, 0f, 20f));
            boss.masterObject.GetComponent<BaseAI>().currentEnemy.gameObject = Game.Body(new Vector3(0f, 0f, -15f), TeamIndex.Player, player: true).gameObject;
            return boss;
        }

        /// <summary>Sets the state on the boss's body machine and steps until the machine has moved on from it.</summary>
        static EntityStateMachine Enter(CharacterBody boss, EntityStates.EntityState state)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(boss.gameObject, "Body");
            machine.SetNextState(state);
            // Two steps: the first switches into the given state, and the second lets that state
            // hand over to its successor, such as the swat windup to the slam windup.
            World.Step();
            World.Step();
            return machine;
        }

        /// <summary>
        /// Heading about the vertical axis in degrees, measured from +z toward +x: forward gives 0
        /// and right gives 90.
        /// </summary>
        static float Yaw(Quaternion rotation) => Mathf.Atan2((rotation * Vector3.forward).x, (rotation * Vector3.forward).z) * Mathf.Rad2Deg;

        [Fact]
        public void APhase2SwatBecomesASlamAndBlocksThePrimary()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                Main.hardMode = false;
                Main.currentPhase = 2;
                CharacterBody boss = Phase2Boss();
                Assert.IsType<FissureSlamWindup>(Enter(boss, new SwatAwayPlayersWindup()).state);
                // The slam empties the primary's stock and sets the first entry of the skill
                // manager's blocks.
                Assert.Equal(0, boss.skillLocator.primary.maxStock);
                Assert.True(boss.masterObject.GetComponent<Main.StormboundSkillManager>().blocks[0]);
            }
            finally { Main.currentPhase = phase; }
        }

        [Fact]
        public void InHardModeTheFirstSwatDashesAndOneWithinItsCooldownSlams()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            try
            {
                Main.hardMode = true;
                Main.currentPhase = 2;
                CharacterBody boss = Phase2Boss();
                EntityStateMachine machine = Enter(boss, new SwatAwayPlayersWindup());
                Assert.IsType<CorruptedPathsDash>(machine.state);
                // The dash is cut short by returning to the main state, and a second swat follows
                // 5 s later.
                machine.SetNextStateToMain();
                World.Run(5f);
                Assert.IsType<FissureSlamWindup>(Enter(boss, new SwatAwayPlayersWindup()).state);
            }
            finally { Main.hardMode = false; Main.currentPhase = phase; }
        }

        [Fact]
        public void APhase2SlamStrikesTwoRingsFiresPillarsAtThePlayerAndLocksSkills()
        {
            Game.Reset();
            int phase = Main.currentPhase;
            float strikeSpeed = Main.strikeSpeed;
            try
            {
                Main.hardMode = false;
                Main.currentPhase = 2;
                Main.strikeSpeed = 1f;
                CharacterBody boss = Phase2Boss();
                Enter(boss, new FissureSlam());
                World.Run(1.4f);
                LightningStrikeInstance[] strikes = World.Live.Select(g => g.GetComponent<LightningStrikeInstance>()).Where(s => s).ToArray();
                // With strikeSpeed 1 there are 24 strikes, two rings of 12. One ring has delays
                // from 1.0 up to 1.12 s and the other from 1.5 up to 1.62 s.
                Assert.Equal(24, strikes.Length);
                Assert.All(strikes, s => Assert.Equal(0f, s.impactPosition.y));
                Assert.Equal(12, strikes.Count(s => s.workingImpactDelay >= 1f && s.workingImpactDelay < 1.12f));
                Assert.Equal(12, strikes.Count(s => s.workingImpactDelay >= 1.5f && s.workingImpactDelay < 1.62f));
                SkillLocator skills = boss.skillLocator;
                // Only the secondary keeps a stock; primary, utility and special are at 0.
                Assert.Equal(new[] { 0, 1, 0, 0 }, new[] { skills.primary.maxStock, skills.secondary.maxStock, skills.utility.maxStock, skills.special.maxStock });

                Vector3 player = new Vector3(0f, 0f, -15f);
                // No pillar has been fired at the player's spot by 1.4 s; one second later there
                // are three there, each 120 degrees from the next.
                Assert.DoesNotContain(ProjectileManager.instance.firedProjectiles, p => p.position == player);
                World.Run(1f);
                float[] yaws = ProjectileManager.instance.firedProjectiles.Where(p => p.position == player).Select(p => Yaw(p.rotation)).ToArray();
                Assert.Equal(3, yaws.Length);
                Assert.Equal(120f, Mathf.Abs(Mathf.DeltaAngle(yaws[0], yaws[1])), 2);
                Assert.Equal(120f, Mathf.Abs(Mathf.DeltaAngle(yaws[1], yaws[2])), 2);
            }
            finally { Main.currentPhase = phase; Main.strikeSpeed = strikeSpeed; }
        }

        [Fact]
        public void FourFissurePillarsFireAQuarterTurnApartAfterTheDelay()
        {
            Game.Reset();
            CharacterBody body = Game.Body();
            // A column at (10, 0, 0) around a centre at the origin, with a 0.5 s delay and 4
            // pillars. Nothing is fired before the delay runs out.
            body.StartCoroutine(FalseSonChanges.FireFissureColumn(new Vector3(10f, 0f, 0f), Vector3.zero, body, 0.5f, 4, true));
            Assert.Empty(ProjectileManager.instance.firedProjectiles);
            World.Run(0.5f);
            Vector3[] forwards = ProjectileManager.instance.firedProjectiles.Select(p => p.rotation * Vector3.forward).ToArray();
            Assert.Equal(4, forwards.Length);
            // The first pillar points from the centre toward the column (+x), and each following
            // one is turned a further quarter turn: yaw 90, 180, -90, 0.
            Vector3[] expected = { Vector3.right, Vector3.back, Vector3.left, Vector3.forward };
            for (int i = 0; i < 4; i++) Assert.True((forwards[i] - expected[i]).magnitude < 1e-3f, $"pillar {i}: {forwards[i]}");
        }
    }
}
