/*
 * Tests for the money, director credit, shrine and boss reward changes, each built on a bare run
 * and stage made by Stage. Stage resets the game, creates a Run at the given difficulty, and adds
 * a stage object whose SceneInfo names the scene. It then steps once so the components start. Each
 * test then adds directors, interactables or shrines and checks the credits, weights, spawns, chat
 * messages or reward counts that result.
 */
using System.Linq;
using EntityStates.FalseSonBoss;
using EntityStates.ShrineRebirth;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class EconomyTests
    {
        /// <summary>A run, and a stage on the scene named.</summary>
        static Run Stage(string sceneName, float difficulty = 1f)
        {
            Game.Reset();
            var runObject = new GameObject("Run");
            runObject.AddComponent<RunArtifactManager>();
            Run run = runObject.AddComponent<Run>();
            run.difficultyCoefficient = difficulty;
            SceneDef sceneDef = ScriptableObject.CreateInstance<SceneDef>();
            // The scene name set here is the only thing that tells the meridian stage apart from
            // the others.
            sceneDef.cachedName = sceneName;
            var stageObject = new GameObject("Stage");
            stageObject.AddComponent<SceneInfo>().sceneDef = sceneDef;
            stageObject.AddComponent<DirectorCore>();
            stageObject.AddComponent<Stage>();
            StandIn.World.Step();
            return run;
        }

        /// <summary>
        /// Builds an interactable card with weight 10 whose prefab carries a NetworkIdentity and a
        /// PurchaseInteraction. Spawned copies take the Unity name form "name(Clone)", which the
        /// shrine test searches for.
        /// </summary>
        static DirectorCard Card(string name, int cost)
        {
            InteractableSpawnCard card = ScriptableObject.CreateInstance<InteractableSpawnCard>();
            card.name = name;
            card.directorCreditCost = cost;
            card.prefab = GameObject.CreateTemplate(name);
            card.prefab.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            card.prefab.AddComponent<PurchaseInteraction>();
            return new DirectorCard { spawnCard = card, selectionWeight = 10 };
        }

        [Fact]
        public void MoneyIsCutOnlyOnTheMeridian()
        {
            // On the meridian a gift of 25 leaves the player with 10; on blackbeach all 25 arrive.
            foreach ((string scene, uint expected) in new[] { ("meridian", 10u), ("blackbeach", 25u) })
            {
                Stage(scene);
                CharacterMaster master = Game.Body(team: TeamIndex.Player, player: true).master;
                master.GiveMoney(25, false);
                Assert.Equal(expected, master.money);
            }
        }

        [Fact]
        public void MeridianSceneDirectorKeepsAFifthOfItsMonsterCredit()
        {
            Stage("meridian");
            var directorObject = new GameObject("SceneDirector");
            CombatDirector combatDirector = directorObject.AddComponent<CombatDirector>();
            SceneDirector director = directorObject.AddComponent<SceneDirector>();
            director.monsterCredit = 100;
            // After one step the scene director's monster credit of 100 has become 20, and the
            // combat director's multiplier is 0.2.
            StandIn.World.Step();
            Assert.Equal(20, director.monsterCredit);
            Assert.Equal(0.2f, combatDirector.creditMultiplier, 4);
        }

        [Fact]
        public void ThirdSecretGeodeStartsAnEncounterWorthItsCredits()
        {
            // Difficulty 2 and a single monster card costing 40 are the inputs that the expected
            // encounter credit of 180 comes from.
            Stage("meridian", 2f);
            var stageInfo = new GameObject("StageInfo").AddComponent<ClassicStageInfo>();
            stageInfo.monsterCards.Add(new DirectorCard { spawnCard = ScriptableObject.CreateInstance<CharacterSpawnCard>(), selectionWeight = 1 });
            stageInfo.monsterCards[0].spawnCard.directorCreditCost = 40;
            var missionController = new GameObject("Mission").AddComponent<GeodeSecretMissionController>();
            // The tracker starts at 2, so this interaction is the third secret geode.
            missionController.geodeInteractionsTracker = 2;
            var geodeObject = new GameObject("Geode");
            GeodeController geode = geodeObject.AddComponent<GeodeController>();
            geode.geodeSecretMissionController = missionController;
            geode.isSecretMissionGeode = true;
            Interactor player = Game.Body(team: TeamIndex.Player, player: true).gameObject.AddComponent<Interactor>();

            player.AttemptInteraction(geodeObject);

            // Single also proves exactly one CombatDirector exists, the one started by the geode.
            CombatDirector encounter = Object.FindObjectsOfType<CombatDirector>().Single();
            Assert.Equal(3, missionController.geodeInteractionsTracker);
            Assert.Equal(180f, Assert.Single(encounter.shrineActivations).monsterCredit);
        }

        [Fact]
        public void HalcyonShrineIsPlacedOnceOnListedStagesAndWeightedElsewhere()
        {
            Stage("village");
            var director = new GameObject("SceneDirector").AddComponent<SceneDirector>();
            DirectorCard shrine = Card("iscShrineHalcyonite", 30);
            director.interactableCards.Add(shrine);
            director.interactableCards.Add(Card("iscChest1", 15));
            director.interactableCredit = 100;
            // On village the shrine's weight in the normal selection is 0, yet after a step
            // exactly one shrine is placed anyway, next to at least one chest.
            Assert.Equal(0f, director.GenerateInteractableCardSelection().choices[0].weight);
            StandIn.World.Step();
            Assert.Single(StandIn.World.Live, g => g.name == "iscShrineHalcyonite(Clone)");
            Assert.Contains(StandIn.World.Live, g => g.name == "iscChest1(Clone)");

            Stage("blackbeach");
            director = new GameObject("SceneDirector").AddComponent<SceneDirector>();
            director.interactableCards.Add(shrine);
            // On blackbeach the shrine keeps a drawable weight of 10 × 1.15 = 11.5.
            Assert.Equal(10f * 1.15f, director.GenerateInteractableCardSelection().choices[0].weight, 4);
        }

        [Fact]
        public void RebirthShrineOpensAVoidPortalAfterFiveStagesInTheLoop()
        {
            Run run = Stage("village");
            // Five cleared stages is the count at which the shrine is expected to open a portal
            // instead.
            run.stageClearCount = 5;
            Chat.Clear();
            var shrineObject = new GameObject("ShrineRebirth");
            var portalPosition = new GameObject("PortalPosition").transform;
            portalPosition.position = new Vector3(5f, 0f, 7f);
            shrineObject.AddComponent<ShrineRebirthController>().acPortalPosition = portalPosition;
            EntityStateMachine machine = shrineObject.AddComponent<EntityStateMachine>();
            machine.SetState(new RebirthOrPortalChoice());

            StandIn.World.Run(2.1f);

            Assert.Equal("PORTAL_VOID_OPEN", Assert.Single(Chat.messages.OfType<Chat.SimpleChatMessage>()).baseToken);
            var spawn = Assert.Single(DirectorCore.instance.spawnRequests);
            Assert.Same(CoreChanges.voidPortalCard, spawn.request.spawnCard);
            // The portal is spawned from CoreChanges.voidPortalCard at the marker's position (5,
            // 0, 7).
            Assert.Equal(portalPosition.position, spawn.spawned.transform.position);
        }

        [Fact]
        public void BossRewardHoldsThreeChoicesAndFiveInHardMode()
        {
            try
            {
                foreach ((bool hard, int expected) in new[] { (false, 3), (true, 5) })
                {
                    Stage("meridian");
                    // The mode is set per pass after Stage's reset, and the finally switches it
                    // off for other tests.
                    Main.hardMode = hard;
                    new GameObject("MeridianEvent").AddComponent<MeridianEventTriggerInteraction>();
                    CharacterBody boss = Game.Body();
                    var state = new SkyJumpDeathState();
                    boss.gameObject.AddComponent<EntityStateMachine>().SetState(state);
                    // Running 0.1 s past the death state's duration lets it build its reward
                    // options.
                    StandIn.World.Run(SkyJumpDeathState.duration + 0.1f);
                    Assert.Equal(expected, state.rewardOptions.Count);
                }
            }
            finally { Main.hardMode = false; }
        }
    }
}
