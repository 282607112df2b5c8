// Stand-in for the game's players, users and their records: Chat (a record of what was said), Language,
// LocalUserManager/LocalUser/UserProfile, NetworkUser, PlayerCharacterMasterController, RoR2.Stats
// (StatDef, StatSheet), achievements (RegisterAchievement, the achievement manager, BaseAchievement, artifact achievements),
// the main menu's start event, TeleportHelper, and the few UI/HUD/networking/mannequin/item types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RoR2.Stats;
using UnityEngine;

namespace RoR2
{
    public abstract class ChatMessageBase
    {
        public abstract string ConstructChatString();
    }

    /// <summary>The chat: every broadcast message is kept, in order, with its text.</summary>
    public static class Chat
    {
        public class SimpleChatMessage : ChatMessageBase
        {
            public string baseToken;
            public string[] paramTokens;
            public override string ConstructChatString()
            {
                string text = Language.GetString(baseToken);
                if (paramTokens != null && paramTokens.Length > 0)
                {
                    try { text = string.Format(text, paramTokens.Select(Language.GetString).ToArray<object>()); }
                    catch (FormatException) { }
                }
                return text;
            }
        }

        public static readonly List<ChatMessageBase> messages = new List<ChatMessageBase>();
        public static readonly List<string> log = new List<string>();
        public static event Action<ChatMessageBase> onChatChanged;

        /// <summary>
        /// Unlike the game's version, this one has no server-only check and sends nothing over the
        /// network: the message is stored, turned into text at once and the event raised, all on
        /// the caller's thread.
        /// </summary>
        public static void SendBroadcastChat(ChatMessageBase message)
        {
            messages.Add(message);
            log.Add(message.ConstructChatString());
            onChatChanged?.Invoke(message);
        }
        public static void AddMessage(string message) => log.Add(message);
        public static void Clear() { messages.Clear(); log.Clear(); }
    }

    /// <summary>Token to text; tokens without a string give themselves back.</summary>
    public class Language
    {
        public static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        /// <summary>Overlays win over the plain strings (R2API's LanguageAPI adds both).</summary>
        public static readonly Dictionary<string, string> overlays = new Dictionary<string, string>();
        public static Language currentLanguage = new Language();
        public string name = "en";

        public static string GetString(string token)
        {
            if (token == null) return null;
            string added = R2API.LanguageAPI.Lookup(token);
            if (added != null) return added;
            if (overlays.TryGetValue(token, out string o)) return o;
            return strings.TryGetValue(token, out string s) ? s : token;
        }
        public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
        public static bool IsTokenInvalid(string token) => token == null || !strings.ContainsKey(token) && !overlays.ContainsKey(token) && R2API.LanguageAPI.Lookup(token) == null;
        public string GetLocalizedStringByToken(string token) => GetString(token);
    }

    /// <summary>A profile: its stat sheet and the unlockables it has earned.</summary>
    public class UserProfile
    {
        public string name = "Player";
        public StatSheet statSheet = new StatSheet();
        public readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public readonly List<string> achievements = new List<string>();

        public void GrantUnlockable(UnlockableDef unlockableDef)
        {
            if (unlockableDef == null || unlockables.Contains(unlockableDef)) return;
            unlockables.Add(unlockableDef);
            AchievementManager.CheckAchievements(this);
        }
        public bool HasUnlockable(UnlockableDef unlockableDef) => unlockables.Contains(unlockableDef);
        public bool HasAchievement(string achievementName) => achievements.Contains(achievementName);
        public void AddAchievement(string achievementName, bool isExternal) { if (!achievements.Contains(achievementName)) achievements.Add(achievementName); }
    }

    public class LocalUser
    {
        public UserProfile userProfile = new UserProfile();
        public NetworkUser currentNetworkUser;
        public PlayerCharacterMasterController cachedMasterController;
        public CharacterBody cachedBody => cachedMasterController && cachedMasterController.master ? cachedMasterController.master.GetBody() : null;
    }

    /// <summary>The local users: none until a profile is chosen (SignIn), as on a first launch.</summary>
    public static class LocalUserManager
    {
        static readonly List<LocalUser> localUsers = new List<LocalUser>();
        public static ReadOnlyCollection<LocalUser> readOnlyLocalUsersList => localUsers.AsReadOnly();
        public static LocalUser GetFirstLocalUser() => localUsers.Count > 0 ? localUsers[0] : null;
        /// <summary>What choosing a profile does: a local user with a fresh profile.</summary>
        public static LocalUser SignIn()
        {
            var user = new LocalUser();
            localUsers.Add(user);
            return user;
        }
        public static void ClearUsers() => localUsers.Clear();
    }

    public class NetworkUser : MonoBehaviour
    {
        public static readonly List<NetworkUser> instancesList = new List<NetworkUser>();
        public static ReadOnlyCollection<NetworkUser> readOnlyInstancesList => instancesList.AsReadOnly();
        public LocalUser localUser;
        public GameObject masterObject;
        public CharacterMaster master => masterObject ? masterObject.GetComponent<CharacterMaster>() : null;
        public bool isParticipating = true;

        void OnEnable() { instancesList.Add(this); }
        void OnDisable() { instancesList.Remove(this); }
    }

    /// <summary>Marks a master as a player's: every live one is in instances.</summary>
    public class PlayerCharacterMasterController : MonoBehaviour
    {
        static readonly List<PlayerCharacterMasterController> instancesList = new List<PlayerCharacterMasterController>();
        public static ReadOnlyCollection<PlayerCharacterMasterController> instances => instancesList.AsReadOnly();
        public NetworkUser networkUser;
        CharacterMaster cachedMaster;
        public CharacterMaster master => cachedMaster ? cachedMaster : (cachedMaster = GetComponent<CharacterMaster>());
        /// <summary>
        /// This is always true here, whereas the game's controller reports whether its player's
        /// network user is still present, so a disconnected player never shows up as one in this
        /// stub.
        /// </summary>
        public bool isConnected => true;

        void OnEnable() { if (!instancesList.Contains(this)) instancesList.Add(this); }
        void OnDisable() { instancesList.Remove(this); }
    }

    /// <summary>Names an achievement class to the achievement system (which would make one per profile).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;
        public readonly string prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.lunarCoinReward = lunarCoinReward;
            this.serverTrackerType = serverTrackerType;
        }
    }

    /// <summary>
    /// The achievement system: the [RegisterAchievement] classes of the loaded assemblies, one of each tracked
    /// per profile (made when the profile is first checked); each grants itself once its condition holds.
    /// </summary>
    public static class AchievementManager
    {
        static readonly Dictionary<UserProfile, List<BaseAchievement>> tracked = new Dictionary<UserProfile, List<BaseAchievement>>();

        public static List<(RegisterAchievementAttribute def, Type type)> FindAchievementDefs()
            => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => !t.IsAbstract && typeof(BaseAchievement).IsAssignableFrom(t))
                .Select(t => (def: (RegisterAchievementAttribute)Attribute.GetCustomAttribute(t, typeof(RegisterAchievementAttribute)), type: t))
                .Where(d => d.def != null).ToList();

        public static IReadOnlyList<BaseAchievement> GetAchievements(UserProfile profile)
        {
            if (tracked.TryGetValue(profile, out List<BaseAchievement> achievements)) return achievements;
            achievements = tracked[profile] = new List<BaseAchievement>();
            // Only the identifier and the unlockable reward are copied from each attribute. The
            // prerequisite, lunar coin reward and server tracker type are never read here, so an
            // achievement is tracked even when its prerequisite is unearned, and granting it pays
            // out no coins, unlike the game.
            foreach (var (def, type) in FindAchievementDefs())
            {
                var achievement = (BaseAchievement)Activator.CreateInstance(type);
                achievement.userProfile = profile;
                achievement.identifier = def.identifier;
                achievement.unlockableRewardIdentifier = def.unlockableRewardIdentifier;
                achievement.granted = profile.HasAchievement(def.identifier);
                achievements.Add(achievement);
                achievement.OnInstall();
            }
            return achievements;
        }

        /// <summary>Grants each of the profile's achievements whose condition now holds.</summary>
        public static void CheckAchievements(UserProfile profile)
        {
            foreach (BaseAchievement achievement in GetAchievements(profile)) if (!achievement.granted) achievement.Check();
        }
    }

    /// <summary>An achievement tracked for one profile: Grant records it and gives its unlockable.</summary>
    public abstract class BaseAchievement
    {
        public UserProfile userProfile;
        public string identifier;
        public string unlockableRewardIdentifier;
        public bool granted;

        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        /// <summary>Grants the achievement if its condition holds.</summary>
        public virtual void Check() { }
        public void Grant()
        {
            if (granted) return;
            granted = true;
            userProfile?.AddAchievement(identifier, false);
            UnlockableDef reward = UnlockableCatalog.GetUnlockableDef(unlockableRewardIdentifier);
            if (reward != null) userProfile?.GrantUnlockable(reward);
        }
    }
}

namespace RoR2.Achievements.Artifacts
{
    /// <summary>Granted when the profile earns the artifact's unlockable.</summary>
    public abstract class BaseObtainArtifactAchievement : BaseAchievement
    {
        public abstract ArtifactDef artifactDef { get; }
        public override void Check()
        {
            ArtifactDef def = artifactDef;
            if (def != null && def.unlockableDef != null && userProfile != null && userProfile.HasUnlockable(def.unlockableDef)) Grant();
        }
    }
}

namespace RoR2.Stats
{
    public enum StatRecordType { Sum, Max, Newest }
    public enum StatDataType { ULong, Double }

    public class StatDef
    {
        public delegate string DisplayValueFormatterDelegate(ref StatField statField);
        static readonly List<StatDef> all = new List<StatDef>();

        public readonly string name;
        public readonly StatRecordType recordType;
        public readonly StatDataType dataType;
        public readonly double pointValue;
        public readonly DisplayValueFormatterDelegate displayValueFormatter;
        public int index;

        StatDef(string name, StatRecordType recordType, StatDataType dataType, double pointValue, DisplayValueFormatterDelegate formatter)
        {
            this.name = name; this.recordType = recordType; this.dataType = dataType; this.pointValue = pointValue; displayValueFormatter = formatter;
        }

        public static StatDef Register(string name, StatRecordType recordType, StatDataType dataType, double pointValue, DisplayValueFormatterDelegate displayValueFormatter = null)
        {
            StatDef existing = all.FirstOrDefault(d => d.name == name);
            if (existing != null) return existing;
            var def = new StatDef(name, recordType, dataType, pointValue, displayValueFormatter) { index = all.Count };
            all.Add(def);
            return def;
        }
        public static StatDef Find(string name) => all.FirstOrDefault(d => d.name == name);
    }

    public struct StatField
    {
        public StatDef statDef;
        public ulong ulongValue;
        public double doubleValue;
    }

    /// <summary>A profile's stat values, combined by each stat's record type.</summary>
    public class StatSheet
    {
        readonly Dictionary<StatDef, StatField> fields = new Dictionary<StatDef, StatField>();

        public void PushStatValue(StatDef statDef, ulong statValue)
        {
            StatField f = Field(statDef);
            f.ulongValue = statDef.recordType == StatRecordType.Sum ? f.ulongValue + statValue
                         : statDef.recordType == StatRecordType.Max ? Math.Max(f.ulongValue, statValue) : statValue;
            fields[statDef] = f;
        }
        public void PushStatValue(StatDef statDef, double statValue)
        {
            StatField f = Field(statDef);
            f.doubleValue = statDef.recordType == StatRecordType.Sum ? f.doubleValue + statValue
                          : statDef.recordType == StatRecordType.Max ? Math.Max(f.doubleValue, statValue) : statValue;
            fields[statDef] = f;
        }
        public void SetStatValueFromString(StatDef statDef, string value)
        {
            StatField f = Field(statDef);
            if (statDef.dataType == StatDataType.ULong) ulong.TryParse(value, out f.ulongValue); else double.TryParse(value, out f.doubleValue);
            fields[statDef] = f;
        }
        public ulong GetStatValueULong(StatDef statDef) => statDef != null && fields.TryGetValue(statDef, out StatField f) ? f.ulongValue : 0UL;
        public double GetStatValueDouble(StatDef statDef) => statDef != null && fields.TryGetValue(statDef, out StatField f) ? f.doubleValue : 0.0;
        StatField Field(StatDef statDef) => fields.TryGetValue(statDef, out StatField f) ? f : new StatField { statDef = statDef };
    }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        public static readonly List<HUD> readOnlyInstanceList = new List<HUD>();
        public GameObject targetBodyObject;
    }
}

namespace RoR2.UI.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        public static event Action OnMainMenuInitialised;
        /// <summary>What the game does once its main menu is up.</summary>
        public static void RaiseMainMenuInitialised() => OnMainMenuInitialised?.Invoke();
        void Start() => RaiseMainMenuInitialised();
    }
}

namespace RoR2.HudOverlay
{
    public static class HudOverlayManager
    {
        public static readonly List<GameObject> overlays = new List<GameObject>();
    }
}

namespace RoR2.SurvivorMannequins
{
    public class SurvivorMannequinSlotController : MonoBehaviour
    {
        public GameObject mannequinInstance;
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem : MonoBehaviour
    {
        public static NetworkManagerSystem singleton;
    }
}

namespace RoR2.Items
{
    /// <summary>An item's behaviour on a body.</summary>
    public class BaseItemBodyBehavior : MonoBehaviour
    {
        public CharacterBody body;
        public int stack;
    }
}

namespace IL.RoR2.Items
{
    public static class BaseItemBodyBehavior { }
}
