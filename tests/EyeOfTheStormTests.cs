/*
 * Tests for the Eye of the Storm item. A hit worth twenty times the holder's base damage calls a
 * volley of strikes around the holder, and the holder is not hurt by them. The boss's death drops
 * one eye at the arena centre, and with sharing every player ends up with exactly one. World
 * aliases StandIn.World, whose live objects are searched for strikes.
 */
using System.Linq;
using EntityStates.FalseSonBoss;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;
using World = StandIn.World;

namespace StormboundFalseSon.Tests
{
    public class EyeOfTheStormTests
    {
        static PickupIndex EyePickup => PickupCatalog.FindPickupIndex(EyeOfTheStorm.eyetemDef.itemIndex);

        /// <summary>
        /// Collected afresh on each call, so the counts below show strikes that exist at that
        /// moment.
        /// </summary>
        static LightningStrikeInstance[] Strikes() => World.Live.Select(g => g.GetComponent<LightningStrikeInstance>()).Where(s => s).ToArray();

        /// <summary>A player holding the eye hits a monster for 200 (20 times its base damage of 10); the first strike is returned.</summary>
        static LightningStrikeInstance HolderHitsFor200(out CharacterBody holder, out CharacterBody monster)
        {
            Game.Reset();
            holder = Game.Body(player: true, team: TeamIndex.Player);
            holder.inventory.GiveItemPermanent(EyeOfTheStorm.eyetemDef);
            monster = Game.Body(new Vector3(0f, 0f, 40f));
            World.Step();
            monster.healthComponent.TakeDamage(new DamageInfo { attacker = holder.gameObject, damage = 200f, position = monster.corePosition, procCoefficient = 1f });
            // Right after the hit exactly one strike must exist; the rest of the volley follows
            // over time.
            return Assert.Single(Strikes());
        }

        [Fact]
        public void TwentyTimesBaseDamageCallsAVolleyOfThreeStrikesAroundTheHolder()
        {
            LightningStrikeInstance strike = HolderHitsFor200(out CharacterBody holder, out CharacterBody monster);
            Vector3 offset = strike.impactPosition - holder.footPosition;
            // The first strike lands 15 units from the holder's feet, measured in the horizontal
            // plane.
            Assert.Equal(15f, new Vector2(offset.x, offset.z).magnitude, 3);
            // The monster is moved onto the impact point so the following strikes can hit it.
            monster.transform.position = strike.impactPosition;
            World.Run(0.25f);
            Assert.Equal(2, Strikes().Length);
            World.Run(0.25f);
            // The volley adds one strike every 0.25 s, three in all by 0.5 s.
            Assert.Equal(3, Strikes().Length);
            World.Run(0.1f);
            // The monster starts at 1000 health and loses the 200 hit plus 50 of strike damage by
            // 0.6 s.
            Assert.Equal(1000f - 200f - 50f, monster.healthComponent.health, 3);
        }

        [Fact]
        public void TheHolderIsNotHurtByItsOwnStrikes()
        {
            LightningStrikeInstance strike = HolderHitsFor200(out CharacterBody holder, out _);
            // Standing the holder on the impact point makes any self damage show in its health.
            holder.transform.position = strike.impactPosition;
            World.Run(0.6f);
            Assert.True(strike.hasStruck);
            Assert.Equal(holder.healthComponent.fullHealth, holder.healthComponent.health);
        }

        [Fact]
        public void TheBossDeathDropsOneEyeAtTheArenaCentre()
        {
            Game.Reset();
            GameObject run = new GameObject("Run");
            run.AddComponent<RunArtifactManager>();
            run.AddComponent<Run>();
            var meridianEvent = new GameObject("MeridianEvent");
            // The event sits at (100, 0, 50) and the boss at (0, 0, 80), so the drop position
            // shows which of the two is used.
            meridianEvent.transform.position = new Vector3(100f, 0f, 50f);
            meridianEvent.AddComponent<MeridianEventTriggerInteraction>();
            CharacterBody boss = Game.Body(new Vector3(0f, 0f, 80f));
            boss.gameObject.AddComponent<EntityStateMachine>().SetNextState(new SkyJumpDeathState());
            World.Run(SkyJumpDeathState.duration + 0.1f);
            GenericPickupController eye = Assert.Single(World.Live.Select(g => g.GetComponent<GenericPickupController>()).Where(p => p && p.pickup.pickupIndex == EyePickup));
            Assert.Equal(new Vector3(100f, 0f, 50f), eye.transform.position);
        }

        [Fact]
        public void WithSharingBothPlayersHoldExactlyOneAfterOneTakesTheEye()
        {
            Game.Reset();
            var sceneDef = ScriptableObject.CreateInstance<SceneDef>();
            sceneDef.cachedName = "skymeadow";
            new GameObject("Stage").AddComponent<Stage>().sceneDef = sceneDef;
            CharacterBody taker = Game.Body(player: true, team: TeamIndex.Player);
            CharacterBody other = Game.Body(player: true, team: TeamIndex.Player);
            // The taker already holds an eye when it picks one up, so the counts show the total is
            // held at one each rather than growing.
            taker.inventory.GiveItemPermanent(EyeOfTheStorm.eyetemDef);
            GenericPickupController.CreatePickup(new GenericPickupController.CreatePickupInfo { pickupIndex = EyePickup }).AttemptGrant(taker);
            Assert.Equal(1, taker.inventory.GetItemCountPermanent(EyeOfTheStorm.eyetemDef));
            Assert.Equal(1, other.inventory.GetItemCountPermanent(EyeOfTheStorm.eyetemDef));
        }
    }
}
