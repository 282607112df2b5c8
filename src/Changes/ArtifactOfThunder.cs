/*
 * Registers an artifact that turns on the mod's hard mode when it is active at the start of a run,
 * and keeps a description text that shows a per-profile count read from a summed stat. Init runs
 * four steps in order: it adds the name and description tokens with a count of 0, subscribes
 * UpdateLang so that each main menu load lays an overlay with the real count over that
 * description, builds and registers the ArtifactDef, and hooks run start to CheckHardMode. The
 * nested achievement class reads the same static ArtifactDef, so CreateArtifact must run before
 * any achievement check.
 */
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using StormboundFalseSon.Modules;
using RoR2.UI.MainMenu;
using RoR2.Achievements.Artifacts;
using EntityStates.FalseSonBoss;
using HG;
using R2API.ScriptableObjects;
using RoR2.Stats;
using UnityEngine.Networking;

namespace StormboundFalseSon.Changes
{
    public class ArtifactOfThunder
    {
        public static ArtifactDef ArtifactDef;
        public string ArtifactLangTokenName { get => "OF_THUNDER"; }
        public bool ArtifactEnabled { get => RunArtifactManager.instance.IsArtifactEnabled(ArtifactDef); }
        public static LanguageAPI.LanguageOverlay overlay;

        /// <summary>
        /// Registered once, when the class is first used; a Sum record type means each recorded
        /// value adds to the stored total, not replaces it.
        /// </summary>
        public static readonly StatDef hardModeWins = StatDef.Register("StormboundHardModeWins", StatRecordType.Sum, StatDataType.ULong, 0.0, null);

        public void Init()
        {
            CreateLang();
            
            // The overlay is rebuilt on every main menu load, so the count shown stays current
            // after a run ends and the menu returns.
            RoR2.UI.MainMenu.MainMenuController.OnMainMenuInitialised += UpdateLang;

            CreateArtifact();

            ThunderAchievementClass thunderAchievements = new ThunderAchievementClass();

            Run.onRunStartGlobal += CheckHardMode;
        }
        public void CreateLang()
        {
            LanguageAPI.Add("ARTIFACT_OF_THUNDER_NAME", "Artifact of Thunder");
            // Always 0 here; the real count needs a local user profile, which only exists once
            // UpdateLang runs.
            int defeatsCount = 0;
            LanguageAPI.Add("ARTIFACT_OF_THUNDER_DESCRIPTION", $"<color=#73ffab>THROUGH THUNDER AND LIGHTNING, I WILL CARVE MY OWN LEGACY</color>\n\n<style=cDeath>Times Defeated: {defeatsCount}</style>");
        }
        public static void UpdateLang()
        {
            int defeatsCount = 0;
            // Before a profile is chosen there is no local user, and the placeholder stays. The
            // ulong is cast to int, so very large counts would wrap.
            LocalUser localUser = RoR2.LocalUserManager.GetFirstLocalUser();
            if (localUser == null) { return; }
            defeatsCount = (int)(localUser.userProfile.statSheet.GetStatValueULong(hardModeWins));
            overlay = LanguageAPI.AddOverlay("ARTIFACT_OF_THUNDER_DESCRIPTION", $"<color=#73ffab>THROUGH THUNDER AND LIGHTNING, I WILL CARVE MY OWN LEGACY</color>\n\n<style=cDeath>Times Defeated: {defeatsCount}</style>");
        }
        public void CreateArtifact()
        {
            ArtifactDef = ScriptableObject.CreateInstance<ArtifactDef>();
            // With the token name "OF_THUNDER" these give "ARTIFACT_OF_THUNDER_NAME" and
            // "ARTIFACT_OF_THUNDER_DESCRIPTION", the same keys CreateLang fills.
            ArtifactDef.cachedName = "ARTIFACT_" + ArtifactLangTokenName;
            ArtifactDef.nameToken = "ARTIFACT_" + ArtifactLangTokenName + "_NAME";
            ArtifactDef.descriptionToken = "ARTIFACT_" + ArtifactLangTokenName + "_DESCRIPTION";
            ArtifactDef.smallIconSelectedSprite = Assets.mainBundle.LoadAsset<Sprite>("Assets/texArtifactOfThunderEnabled.png");
            ArtifactDef.smallIconDeselectedSprite = Assets.mainBundle.LoadAsset<Sprite>("Assets/texArtifactOfThunderDisabled.png");
            // The artifact stays locked until the HardModeUnlock unlockable is earned.
            ArtifactDef.unlockableDef = HardModeUnlock.thunderUnlockDef;
            ContentAddition.AddArtifactDef(ArtifactDef);
        }

        private void CheckHardMode(Run run)
        {
            // This handler only switches hard mode on; nothing here clears Main.hardMode when a
            // run starts without the artifact.
            if (ArtifactEnabled)
            {
                Main.hardMode = true;
                Main.UpdateSkillDrivers();
            }
        }
    }

    public class ThunderAchievementClass
    {
        [RegisterAchievement("Braleria_ThunderArtifact_Achievement", "Artifacts.ArtifactOfThunder", null, 5U, typeof(ThunderAchievement))]

        public class ThunderAchievement : BaseObtainArtifactAchievement
        {
            /// <summary>
            /// Points the obtain-artifact achievement at the artifact built in CreateArtifact.
            /// </summary>
            public override RoR2.ArtifactDef artifactDef { get => ArtifactOfThunder.ArtifactDef; }
        }
    }
}
