using R2API;
using RoR2;
using UnityEngine;

namespace StormboundFalseSon.Changes
{
    public partial class EyeOfTheStorm
    {
        /// <summary>
        /// Creates the item under the name the sharing check matches, with the tokens CreateLang
        /// registers, and hands it to the game so it gets an item index and a pickup.
        /// </summary>
        public static void CreateItem()
        {
            eyetemDef = ScriptableObject.CreateInstance<ItemDef>();
            eyetemDef.name = "EyeOfTheStorm_Stormbound";
            eyetemDef.nameToken = "STORMBOUND_ITEM_EYEOFTHESTORM_NAME";
            eyetemDef.pickupToken = "STORMBOUND_ITEM_EYEOFTHESTORM_PICKUP";
            eyetemDef.descriptionToken = "STORMBOUND_ITEM_EYEOFTHESTORM_DESC";
            eyetemDef.tier = ItemTier.Boss;
            ContentAddition.AddItemDef(eyetemDef);
        }
    }
}
