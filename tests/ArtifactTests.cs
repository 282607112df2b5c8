/*
 * Checks the artifact end to end. The main menu copies the hard-mode win count from the local
 * user's stat sheet into the artifact description. Enabling the artifact in a run turns on
 * Main.hardMode. Beating Phase3 in hard mode counts a win, and granting the artifact's unlockable
 * gives the achievement. Each test starts from Game.Reset. In finally, each puts back the static
 * state it touched (the user's profile, hardMode, the skill drivers and the artifact's overlay),
 * since that state outlives the test.
 */
using EntityStates.MeridianEvent;
using RoR2;
using RoR2.UI.MainMenu;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class ArtifactTests
    {
        /// <summary>Signs the local user in with a fresh profile; the returned one is put back afterwards.</summary>
        static UserProfile FreshProfile(out LocalUser user)
        {
            // The first local user is reused if there is one, and one is signed in only when none
            // exists, so the profile swap always has a user to act on.
            user = LocalUserManager.GetFirstLocalUser() ?? LocalUserManager.SignIn();
            UserProfile old = user.userProfile;
            user.userProfile = new UserProfile();
            return old;
        }

        /// <summary>
        /// An expression-bodied property, so each read fetches the description text as it stands
        /// after the step under test.
        /// </summary>
        static string Description => Language.GetString(ArtifactOfThunder.ArtifactDef.descriptionToken);

        [Fact]
        public void OpeningTheMainMenuShowsTheHardModeWins()
        {
            Game.Reset();
            UserProfile old = FreshProfile(out LocalUser user);
            try
            {
                // Two wins are pushed before the menu exists, so the 2 in the description can only
                // come from the menu reading this profile's stat sheet.
                user.userProfile.statSheet.PushStatValue(ArtifactOfThunder.hardModeWins, 2UL);
                new GameObject("MainMenu").AddComponent<MainMenuController>();
                // One world step lets the new controller run before the description is read.
                StandIn.World.Step();
                Assert.Contains("Times Defeated: 2", Description);
            }
            finally
            {
                user.userProfile = old;
                ArtifactOfThunder.overlay?.Remove();
            }
        }

        [Fact]
        public void TheMainMenuBeforeAnyProfileIsChosenKeepsThePlaceholder()
        {
            Game.Reset();
            // The log and all local users are cleared so the menu opens with no profile. An
            // exception it hit would show as a logged line with the "[Exception]" prefix checked
            // below.
            UnityEngine.Debug.logged.Clear();
            LocalUserManager.ClearUsers();
            new GameObject("MainMenu").AddComponent<MainMenuController>();
            StandIn.World.Step();
            Assert.DoesNotContain(UnityEngine.Debug.logged, l => l.StartsWith("[Exception]"));
            Assert.Contains("Times Defeated: 0", Description);
        }

        [Fact]
        public void ARunWithTheArtifactIsInHardMode()
        {
            Game.Reset();
            Run run = new GameObject("Run").AddComponent<Run>();
            try
            {
                // The Run is created first, and the artifact is then enabled through
                // RunArtifactManager.instance.
                RunArtifactManager.instance.SetArtifactEnabledServer(ArtifactOfThunder.ArtifactDef, true);
                StandIn.World.Step();
                Assert.True(Main.hardMode);
            }
            finally
            {
                // Object.Destroy is deferred, so a step follows it. hardMode is then reset by hand
                // and the skill drivers refreshed so later tests start in normal mode.
                Object.Destroy(run.gameObject);
                StandIn.World.Step();
                Main.hardMode = false;
                Main.UpdateSkillDrivers();
            }
        }

        [Fact]
        public void WinningTheFinalPhaseInHardModeCountsAWin()
        {
            Game.Reset();
            UserProfile old = FreshProfile(out LocalUser user);
            try
            {
                var machine = new GameObject("MeridianEvent").AddComponent<EntityStateMachine>();
                var phase3 = new Phase3();
                machine.SetState(phase3);
                // hardMode is set after the state is entered and before the defeat handler runs,
                // the point at which the win is counted.
                Main.hardMode = true;
                // The handler is called directly with an empty BossGroup. The win must land in the
                // fresh profile, which starts at zero, so both the stat and the description read
                // 1.
                phase3.OnBossGroupDefeated(machine.gameObject.AddComponent<BossGroup>());
                Assert.Equal(1UL, user.userProfile.statSheet.GetStatValueULong(ArtifactOfThunder.hardModeWins));
                Assert.Contains("Times Defeated: 1", Description);
            }
            finally
            {
                Main.hardMode = false;
                user.userProfile = old;
                ArtifactOfThunder.overlay?.Remove();
            }
        }

        [Fact]
        public void ObtainingTheArtifactGrantsTheAchievement()
        {
            Game.Reset();
            UserProfile old = FreshProfile(out LocalUser user);
            Run run = new GameObject("Run").AddComponent<Run>();
            try
            {
                // The fresh profile starts without the achievement, so the later assert shows the
                // grant added it.
                Assert.False(user.userProfile.HasAchievement("Braleria_ThunderArtifact_Achievement"));
                run.GrantUnlockToAllParticipatingPlayers(ArtifactOfThunder.ArtifactDef.unlockableDef);
                Assert.True(user.userProfile.HasAchievement("Braleria_ThunderArtifact_Achievement"));
            }
            finally
            {
                Object.Destroy(run.gameObject);
                StandIn.World.Step();
                user.userProfile = old;
            }
        }
    }
}
