// Stand-in for the game's buff, item, equipment and elite definitions, their catalogs (which give indices
// when content is registered), Inventory, and the static content lists RoR2Content, DLC1Content, DLC2Content,
// DLC3Content (public static fields holding real defs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public enum BuffIndex { None = -1 }
    public enum ItemIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum EliteIndex { None = -1 }
    public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss, NoTier, VoidTier1, VoidTier2, VoidTier3, VoidBoss }
    public enum ItemTag { Any, Damage, Healing, Utility, WorldUnique, AIBlacklist, BrotherBlacklist, CannotCopy, CannotSteal }

    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
        public bool isCooldown;
        public bool isHidden;
        public bool ignoreGrowthNectar;
        public EliteDef eliteDef;
        public Sprite iconSprite;

        public static BuffDef Make(string name, bool canStack = false, bool isDebuff = false)
        {
            BuffDef def = CreateInstance<BuffDef>();
            def.name = name;
            def.canStack = canStack;
            def.isDebuff = isDebuff;
            return def;
        }
    }

    public static class BuffCatalog
    {
        static BuffDef[] buffDefs = Array.Empty<BuffDef>();
        public static int buffCount => buffDefs.Length;
        public static BuffDef[] allBuffDefs => buffDefs;

        /// <summary>Indexes the game's own buffs and then the given ones (in order; each def once), setting buffIndex.</summary>
        public static void SetBuffDefs(BuffDef[] newBuffDefs)
        {
            foreach (BuffDef old in buffDefs) old.buffIndex = BuffIndex.None;
            buffDefs = GameContent.Buffs().Concat(newBuffDefs ?? Array.Empty<BuffDef>()).Where(d => d != null).Distinct().ToArray();
            for (int i = 0; i < buffDefs.Length; i++) buffDefs[i].buffIndex = (BuffIndex)i;
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex) => (int)buffIndex >= 0 && (int)buffIndex < buffDefs.Length ? buffDefs[(int)buffIndex] : null;
        public static BuffIndex FindBuffIndex(string buffName) => buffDefs.FirstOrDefault(d => d.name == buffName)?.buffIndex ?? BuffIndex.None;
    }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier = ItemTier.NoTier;
        public ItemTag[] tags = Array.Empty<ItemTag>();
        public string nameToken = "";
        public string pickupToken = "";
        public string descriptionToken = "";
        public string loreToken = "";
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public bool canRemove = true;
        public bool hidden;

        public static ItemDef Make(string name, ItemTier tier = ItemTier.NoTier)
        {
            ItemDef def = CreateInstance<ItemDef>();
            def.name = name;
            def.tier = tier;
            return def;
        }

        /// <summary>Gives the picked-up item to the one who picked it up.</summary>
        public static void AttemptGrant(ref PickupDef.GrantContext context) => StandIn.Hooks.Chain<On.RoR2.ItemDef.orig_AttemptGrant>()(ref context);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void orig_AttemptGrant(ref PickupDef.GrantContext context)
        {
            PickupDef pickupDef = PickupCatalog.GetPickupDef(context.controller.pickup.pickupIndex);
            ItemDef itemDef = pickupDef != null ? ItemCatalog.GetItemDef(pickupDef.itemIndex) : null;
            Inventory inventory = context.body ? context.body.inventory : null;
            if (itemDef != null && inventory) inventory.GiveItemPermanent(itemDef, 1);
        }
    }

    public static class ItemCatalog
    {
        static ItemDef[] itemDefs = Array.Empty<ItemDef>();
        public static int itemCount => itemDefs.Length;
        public static ItemDef[] allItemDefs => itemDefs;

        /// <summary>Indexes the game's own items and then the given ones (in order; each def once), setting itemIndex.</summary>
        public static void SetItemDefs(ItemDef[] newItemDefs)
        {
            foreach (ItemDef old in itemDefs) old.itemIndex = ItemIndex.None;
            itemDefs = GameContent.Items().Concat(newItemDefs ?? Array.Empty<ItemDef>()).Where(d => d != null).Distinct().ToArray();
            for (int i = 0; i < itemDefs.Length; i++) itemDefs[i].itemIndex = (ItemIndex)i;
        }

        public static ItemDef GetItemDef(ItemIndex itemIndex) => (int)itemIndex >= 0 && (int)itemIndex < itemDefs.Length ? itemDefs[(int)itemIndex] : null;
        public static ItemIndex FindItemIndex(string itemName) => itemDefs.FirstOrDefault(d => d.name == itemName)?.itemIndex ?? ItemIndex.None;
    }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public BuffDef passiveBuffDef;
        public float cooldown;

        public static EquipmentDef Make(string name, BuffDef passiveBuffDef = null)
        {
            EquipmentDef def = CreateInstance<EquipmentDef>();
            def.name = name;
            def.passiveBuffDef = passiveBuffDef;
            return def;
        }
    }

    public static class EquipmentCatalog
    {
        static EquipmentDef[] equipmentDefs = Array.Empty<EquipmentDef>();
        public static int equipmentCount => equipmentDefs.Length;

        /// <summary>Indexes the game's own equipment and then the given ones, setting equipmentIndex.</summary>
        public static void SetEquipmentDefs(EquipmentDef[] newEquipmentDefs)
        {
            foreach (EquipmentDef old in equipmentDefs) old.equipmentIndex = EquipmentIndex.None;
            equipmentDefs = GameContent.Equipment().Concat(newEquipmentDefs ?? Array.Empty<EquipmentDef>()).Where(d => d != null).Distinct().ToArray();
            for (int i = 0; i < equipmentDefs.Length; i++) equipmentDefs[i].equipmentIndex = (EquipmentIndex)i;
        }

        public static EquipmentDef GetEquipmentDef(EquipmentIndex equipmentIndex) => (int)equipmentIndex >= 0 && (int)equipmentIndex < equipmentDefs.Length ? equipmentDefs[(int)equipmentIndex] : null;
    }

    public class EliteDef : ScriptableObject
    {
        public EliteIndex eliteIndex = EliteIndex.None;
        public EquipmentDef eliteEquipmentDef;
        public string modifierToken = "";

        public static EliteDef Make(string name)
        {
            EliteDef def = CreateInstance<EliteDef>();
            def.name = name;
            BuffDef affix = BuffDef.Make("bdElite" + name);
            def.eliteEquipmentDef = EquipmentDef.Make("EliteAffix" + name, affix);
            affix.eliteDef = def;
            return def;
        }
    }

    /// <summary>Item stacks (permanent ones, plus temporary ones in GetItemCountEffective) and the equipment held.</summary>
    public class Inventory : MonoBehaviour
    {
        Dictionary<ItemDef, int> permanent = new Dictionary<ItemDef, int>();
        Dictionary<ItemDef, int> temporary = new Dictionary<ItemDef, int>();
        public EquipmentIndex currentEquipmentIndex = EquipmentIndex.None;
        public event Action onInventoryChanged;

        void Awake()
        {
            permanent = new Dictionary<ItemDef, int>(permanent);
            temporary = new Dictionary<ItemDef, int>(temporary);
        }

        static ItemDef Def(ItemIndex itemIndex) => ItemCatalog.GetItemDef(itemIndex);

        public int GetItemCountPermanent(ItemDef itemDef) => itemDef != null && permanent.TryGetValue(itemDef, out int n) ? n : 0;
        public int GetItemCountPermanent(ItemIndex itemIndex) => GetItemCountPermanent(Def(itemIndex));
        public int GetItemCountTemp(ItemDef itemDef) => itemDef != null && temporary.TryGetValue(itemDef, out int n) ? n : 0;
        public int GetItemCountEffective(ItemDef itemDef) => GetItemCountPermanent(itemDef) + GetItemCountTemp(itemDef);
        public int GetItemCountEffective(ItemIndex itemIndex) => GetItemCountEffective(Def(itemIndex));

        public void GiveItemPermanent(ItemDef itemDef, int count = 1) => Change(permanent, itemDef, count);
        public void GiveItemPermanent(ItemIndex itemIndex, int count = 1) => GiveItemPermanent(Def(itemIndex), count);
        public void RemoveItemPermanent(ItemDef itemDef, int count = 1) => Change(permanent, itemDef, -count);
        public void RemoveItemPermanent(ItemIndex itemIndex, int count = 1) => RemoveItemPermanent(Def(itemIndex), count);
        public void GiveItemTemp(ItemDef itemDef, int count = 1) => Change(temporary, itemDef, count);
        public void RemoveItemTemp(ItemDef itemDef, int count = 1) => Change(temporary, itemDef, -count);

        public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex, bool isRemovingEquipment = false)
        {
            if (currentEquipmentIndex == newEquipmentIndex) return;
            currentEquipmentIndex = newEquipmentIndex;
            NotifyChanged();
        }

        /// <summary>
        /// Item counts change wherever this is called. The game's Inventory refuses item changes
        /// off the server and only logs a warning.
        /// </summary>
        void Change(Dictionary<ItemDef, int> counts, ItemDef itemDef, int delta)
        {
            if (itemDef == null || delta == 0) return;
            counts.TryGetValue(itemDef, out int n);
            n = Math.Max(0, n + delta);
            if (n == 0) counts.Remove(itemDef); else counts[itemDef] = n;
            NotifyChanged();
        }

        /// <summary>Raises onInventoryChanged and tells each live body that uses this inventory.</summary>
        void NotifyChanged()
        {
            onInventoryChanged?.Invoke();
            foreach (CharacterBody body in CharacterBody.instancesList.ToList())
                if (body && body.inventory == this)
                {
                    if (body.healthComponent) body.healthComponent.UpdateItemCounts();
                    body.OnInventoryChanged();
                }
        }
    }

    /// <summary>The game's own defs that src/ names, gathered for the catalogs.</summary>
    static class GameContent
    {
        public static IEnumerable<BuffDef> Buffs() => Fields<BuffDef>(typeof(RoR2Content.Buffs), typeof(DLC1Content.Buffs), typeof(DLC2Content.Buffs), typeof(DLC3Content.Buffs))
            .Concat(Fields<EliteDef>(typeof(RoR2Content.Elites), typeof(DLC2Content.Elites)).Select(e => e.eliteEquipmentDef.passiveBuffDef));
        public static IEnumerable<ItemDef> Items() => Fields<ItemDef>(typeof(RoR2Content.Items), typeof(DLC1Content.Items), typeof(DLC2Content.Items));
        public static IEnumerable<EquipmentDef> Equipment() => Fields<EliteDef>(typeof(RoR2Content.Elites), typeof(DLC2Content.Elites)).Select(e => e.eliteEquipmentDef);

        static IEnumerable<T> Fields<T>(params Type[] types)
            => types.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)).Where(f => f.FieldType == typeof(T)).Select(f => (T)f.GetValue(null));
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static BuffDef HiddenInvincibility = BuffDef.Make("HiddenInvincibility");
            public static BuffDef ArmorBoost = BuffDef.Make("ArmorBoost");
            public static BuffDef TeslaField = BuffDef.Make("TeslaField");
        }
        public static class Items
        {
            public static ItemDef AdaptiveArmor = ItemDef.Make("AdaptiveArmor");
            public static ItemDef BoostHp = ItemDef.Make("BoostHp");
            public static ItemDef BoostDamage = ItemDef.Make("BoostDamage");
            public static ItemDef TeleportWhenOob = ItemDef.Make("TeleportWhenOob");
            public static ItemDef UseAmbientLevel = ItemDef.Make("UseAmbientLevel");
        }
        public static class Elites
        {
            public static EliteDef Fire = EliteDef.Make("Fire");
            public static EliteDef Ice = EliteDef.Make("Ice");
            public static EliteDef Lightning = EliteDef.Make("Lightning");
        }
    }

    public static class DLC1Content
    {
        public static class Buffs { }
        public static class Items { }
    }

    public static class DLC2Content
    {
        public static class Buffs
        {
            public static BuffDef lunarruin = BuffDef.Make("bdLunarRuin", canStack: true, isDebuff: true);
            public static BuffDef EnergizedCore = BuffDef.Make("bdEnergizedCore");
            public static BuffDef DisableAllSkills = BuffDef.Make("bdDisableAllSkills", isDebuff: true);
        }
        public static class Items { }
        public static class Elites
        {
            public static EliteDef Aurelionite = EliteDef.Make("Aurelionite");
        }
    }

    public static class DLC3Content
    {
        public static class Buffs
        {
            public static BuffDef SureProc = BuffDef.Make("bdSureProc");
            public static BuffDef Parrying = BuffDef.Make("bdParrying");
            public static BuffDef ShockDamageEnergized = BuffDef.Make("bdShockDamageEnergized");
        }
    }
}

namespace On.RoR2
{
    public static class ItemDef
    {
        public delegate void orig_AttemptGrant(ref global::RoR2.PickupDef.GrantContext context);
        public delegate void hook_AttemptGrant(orig_AttemptGrant orig, ref global::RoR2.PickupDef.GrantContext context);
        public static event hook_AttemptGrant AttemptGrant { add => StandIn.Hooks.Add<orig_AttemptGrant>(value); remove => StandIn.Hooks.Remove<orig_AttemptGrant>(value); }
    }
}
