using RoR2;
using UnityEngine;

namespace StormboundFalseSon.Tests
{
    /// <summary>Live bodies as the game spawns them: a master with an inventory, and the body it controls.</summary>
    public static class Game
    {
        /// <summary>Starts the plug-in (once) and empties the world, so each test begins on a clean stage.</summary>
        public static void Reset()
        {
            _ = PluginHost.Plugin;
            StandIn.World.Reset();
        }

        public static CharacterBody Body(Vector3 position = default, TeamIndex team = TeamIndex.Monster, float maxHealth = 1000f, bool player = false, string nameToken = "TEST_BODY_NAME")
        {
            var masterObject = new GameObject("TestMaster");
            masterObject.AddComponent<Inventory>();
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            master.teamIndex = team;
            if (player) masterObject.AddComponent<PlayerCharacterMasterController>();

            var bodyObject = new GameObject("TestBody");
            bodyObject.transform.position = position;
            bodyObject.AddComponent<TeamComponent>().teamIndex = team;
            CharacterBody body = bodyObject.AddComponent<CharacterBody>();
            body.baseNameToken = nameToken;
            body.baseMaxHealth = maxHealth;
            body.baseDamage = 10f;
            body.baseMoveSpeed = 7f;
            body.isPlayerControlled = player;
            body.masterObject = masterObject;
            HealthComponent healthComponent = bodyObject.AddComponent<HealthComponent>();
            bodyObject.AddComponent<CharacterMotor>();
            var hurtBoxObject = new GameObject("HurtBox");
            hurtBoxObject.transform.SetParent(bodyObject.transform, false);
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            body.mainHurtBox = hurtBox;
            master.bodyInstanceObject = bodyObject;
            body.RecalculateStats();
            return body;
        }
    }
}
