/*
 * Tests the colossus head's laser. Target stacks expire one at a time, and each player gets an
 * aiming and a damaging beam under the muzzle. Stacks build to ten before the damaging beam hurts,
 * and a parrying player is spared. The beams shrink during wind-down and are destroyed on exit,
 * and the statue light goes off at a low frame rate. Statue builds the phase-two arena with a
 * head, a muzzle and an eye. Beams sorts the muzzle's children by name into aiming and damaging
 * beams. Tests put the head's state machine into LunarGazeLaserCharge or LunarGazeLaserFire and
 * advance time.
 */
using System.Linq;
using EntityStates.PrimeMeridian;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class LaserTests
    {
        [Fact]
        public void TargetStacksRunOutOneAfterAnother()
        {
            Game.Reset();
            CharacterBody body = Game.Body(Vector3.zero, TeamIndex.Player, 1000f, true);
            BuffDef other = Main.LaserCrystalDebuff;
            for (int i = 0; i < 3; i++)
            {
                // Three rounds of each debuff are added, each stack lasting 2 s with a cap of 10.
                body.AddTimedBuff(Main.LaserTargetDebuff, 2f, 10);
                body.AddTimedBuff(other, 2f, 10);
            }
            // Each run advances to an absolute time, t minus the current time, so the samples fall
            // at 0.25, 0.4, 0.6 and 0.8 s. Select is lazy, so the runs happen only when ToArray
            // enumerates it.
            var counts = new[] { 0.25f, 0.4f, 0.6f, 0.8f }.Select(t => { StandIn.World.Run(t - Time.time); return body.GetBuffCount(Main.LaserTargetDebuff); });
            // The target debuff loses its stacks one after another, from 3 down to none by 0.8 s.
            Assert.Equal(new[] { 3, 2, 1, 0 }, counts.ToArray());
            // The other debuff keeps all three stacks meanwhile.
            Assert.Equal(3, body.GetBuffCount(other));
            StandIn.World.Run(1.95f - Time.time);
            Assert.Equal(3, body.GetBuffCount(other));
            StandIn.World.Run(0.1f);
            // The other debuff lasts until its full 2 s: all stacks remain at 1.95 s and none at
            // 2.05 s.
            Assert.Equal(0, body.GetBuffCount(other));
        }

        [Fact]
        public void FiringGivesEachPlayerABeamPair()
        {
            Game.Reset();
            (EntityStateMachine head, Transform muzzle) = Statue();
            Game.Body(new Vector3(20f, 0f, 10f), TeamIndex.Player, 1000f, true);
            Game.Body(new Vector3(-20f, 0f, 10f), TeamIndex.Player, 1000f, true);
            // The monster gets no beams; only the two players do.
            Game.Body(new Vector3(0f, 0f, 30f), TeamIndex.Monster);
            head.SetNextState(new LunarGazeLaserFire());
            // One step lets the fire state enter and make its beams.
            StandIn.World.Step();

            Assert.Equal(2, Beams(muzzle, true).Length);
            Assert.Equal(2, Beams(muzzle, false).Length);
            Assert.All(Beams(muzzle, true), b => Assert.True(b.activeSelf));
            // Aiming beams start active and damaging beams start inactive.
            Assert.All(Beams(muzzle, false), b => Assert.False(b.activeSelf));
        }

        [Fact]
        public void HeldPlayerReachesTenStacksAndTheDamagingBeamHurts()
        {
            Game.Reset();
            (EntityStateMachine head, Transform muzzle) = Statue();
            CharacterBody player = Game.Body(new Vector3(20f, 0f, 10f), TeamIndex.Player, 1000f, true);
            head.SetNextState(new LunarGazeLaserFire());
            StandIn.World.Step();
            // The beam sweeps from the arena centre onto the player (1 s), then tags it every 0.25 s.
            StandIn.World.Run(0.5f);
            // LaserEnd is the aiming beam's far end, which is still sweeping 0.5 s in, between 5
            // and 20 m from the player.
            Transform end = Beams(muzzle, true)[0].GetComponent<ChildLocator>().FindChild("LaserEnd");
            Assert.InRange(Vector3.Distance(end.position, player.transform.position), 5f, 20f);
            while (player.GetBuffCount(Main.LaserTargetDebuff) < 10 && Time.time < 6f) StandIn.World.Step();
            // Ten stacks are reached with the player's health still full.
            Assert.Equal(10, player.GetBuffCount(Main.LaserTargetDebuff));
            Assert.Equal(player.healthComponent.fullHealth, player.healthComponent.health);

            // One step after the tenth stack, the damaging beam turns on and the aiming beam turns
            // off.
            StandIn.World.Step();
            Assert.True(Beams(muzzle, false)[0].activeSelf);
            Assert.False(Beams(muzzle, true)[0].activeSelf);
            StandIn.World.Run(0.5f);
            // Half a second of the damaging beam lowers the player's health.
            Assert.True(player.healthComponent.health < player.healthComponent.fullHealth);
        }

        [Fact]
        public void ParryingPlayerAtTenStacksIsParried()
        {
            Game.Reset();
            (EntityStateMachine head, Transform muzzle) = Statue();
            CharacterBody player = Game.Body(new Vector3(20f, 0f, 10f), TeamIndex.Player, 1000f, true);
            // Parrying is given before the laser fires.
            player.AddBuff(DLC3Content.Buffs.Parrying);
            head.SetNextState(new LunarGazeLaserFire());
            StandIn.World.Run(6f);

            // The parry leaves SureProc on the player and stops the stacks between 1 and 9, short
            // of ten.
            Assert.True(player.HasBuff(DLC3Content.Buffs.SureProc));
            Assert.InRange(player.GetBuffCount(Main.LaserTargetDebuff), 1, 9);
            // The damaging beam never turns on, so health stays full.
            Assert.False(Beams(muzzle, false)[0].activeSelf);
            Assert.Equal(player.healthComponent.fullHealth, player.healthComponent.health);
        }

        [Fact]
        public void WindDownAndExitLeaveNoBeam()
        {
            Game.Reset();
            (EntityStateMachine head, Transform muzzle) = Statue();
            Game.Body(new Vector3(20f, 0f, 10f), TeamIndex.Player, 1000f, true);
            head.SetNextState(new LunarGazeLaserFire());
            // Half a second past laserDuration, the fire state is still current but winding down.
            StandIn.World.Run(Configs.laserDuration + 0.5f);
            var fire = Assert.IsType<LunarGazeLaserFire>(head.state);
            Assert.True(fire.isWindingDown);
            // The aiming beam's current length is kept to compare after a further 0.4 s.
            float halfway = Vector3.Distance(Beams(muzzle, true)[0].GetComponent<ChildLocator>().FindChild("LaserEnd").position, muzzle.position);
            StandIn.World.Run(0.4f);
            // The beams are kept before the state exits so the test can check they are destroyed.
            GameObject[] beams = Beams(muzzle, true).Concat(Beams(muzzle, false)).ToArray();
            Assert.True(Vector3.Distance(beams[0].GetComponent<ChildLocator>().FindChild("LaserEnd").position, muzzle.position) < halfway);

            StandIn.World.Run(0.3f);
            Assert.IsNotType<LunarGazeLaserFire>(head.state);
            // Assert.False on each kept object uses Unity's destroyed-object check.
            Assert.All(beams, b => Assert.False(b));
            // No beam remains under the muzzle.
            Assert.Empty(Beams(muzzle, true).Concat(Beams(muzzle, false)));
        }

        [Fact]
        public void LowFrameRateSwitchesTheLightOff()
        {
            Game.Reset();
            (EntityStateMachine head, _) = Statue();
            head.SetNextState(new LunarGazeLaserCharge());
            StandIn.World.Run(0.5f);
            Assert.True(LaserChanges.statueLight.enabled);
            // The light is on and lit during the charge.
            Assert.True(LaserChanges.statueLight.intensity > 0f);

            // One step lasts one frame at two frames per second below laserLightAutoDisable; for
            // example, a setting of 20 gives a step of 1/18 s.
            StandIn.World.Step(1f / (Configs.laserLightAutoDisable - 2f));
            Assert.False(LaserChanges.statueLight.enabled);
        }

        /// <summary>The beams under the muzzle: the aiming ones, or the damaging ones.</summary>
        static GameObject[] Beams(Transform muzzle, bool aiming)
            => muzzle.Cast<Transform>().Select(t => t.gameObject).Where(g => g && g.name.StartsWith("StormboundLaserTarget") == aiming).ToArray();

        /// <summary>The meridian's arena at the origin, and the colossus head above it, its muzzle, eye and state machine.</summary>
        static (EntityStateMachine, Transform) Statue()
        {
            MeridianEventTriggerInteraction arena = Game.Arena();
            // The arena is put in Phase2 before any laser state runs.
            arena.meridianEventState = MeridianEventTriggerInteraction.MeridianEventState.Phase2;
            arena.colossusHeadEyeMeshRenderer = new GameObject("Eye");
            // The eye gets a MeshRenderer with a material before the laser states run.
            arena.colossusHeadEyeMeshRenderer.AddComponent<MeshRenderer>().material = new Material((Shader)null);

            var head = new GameObject("ColossusHead");
            head.transform.position = new Vector3(0f, 40f, -80f);
            head.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            head.AddComponent<CharacterBody>().baseDamage = 20f;
            var muzzle = new GameObject("HeadMuzzleLaser");
            // The muzzle is parented without keeping its world position, so its offset counts from
            // the head and it sits at (0, 42, −76).
            muzzle.transform.SetParent(head.transform, false);
            muzzle.transform.localPosition = new Vector3(0f, 2f, 4f);
            // The ChildLocator maps the name HeadMuzzleLaser to the muzzle, so a FindChild lookup
            // by that name returns it.
            head.AddComponent<ChildLocator>().transformPairs = new[] { new ChildLocator.NameTransformPair { name = "HeadMuzzleLaser", transform = muzzle.transform } };
            arena.colossusHead = head;
            return (head.AddComponent<EntityStateMachine>(), muzzle.transform);
        }
    }
}
