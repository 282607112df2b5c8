// Stand-in for RoR2BepInExPack's GameAssetPathsBetter: the game's Addressables keys as constants, one static
// class per folder (folders joined by '_'), one member per file (the file name with '.' as '_'). Only the keys
// that src/ uses; each is a key of StandIn.Catalogue.
namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_Base_ArtifactCompounds
    {
        public const string ArtifactCompoundCircleDisplay_prefab = "RoR2/Base/ArtifactCompounds/ArtifactCompoundCircleDisplay.prefab";
        public const string ArtifactCompoundDiamondDisplay_prefab = "RoR2/Base/ArtifactCompounds/ArtifactCompoundDiamondDisplay.prefab";
        public const string ArtifactCompoundSquareDisplay_prefab = "RoR2/Base/ArtifactCompounds/ArtifactCompoundSquareDisplay.prefab";
        public const string ArtifactCompoundTriangleDisplay_prefab = "RoR2/Base/ArtifactCompounds/ArtifactCompoundTriangleDisplay.prefab";
    }

    public static class RoR2_Base_Brother
    {
        public const string BrotherSunderWave__Energized_prefab = "RoR2/Base/Brother/BrotherSunderWave__Energized.prefab";
    }

    public static class RoR2_Base_Chest2
    {
        public const string Chest2_prefab = "RoR2/Base/Chest2/Chest2.prefab";
    }

    public static class RoR2_Base_Common
    {
        public const string texMovespeedBuffIcon_tif = "RoR2/Base/Common/texMovespeedBuffIcon.tif";
    }

    public static class RoR2_Base_Common_MiscIcons
    {
        public const string texShrineIconOutlined_png = "RoR2/Base/Common/MiscIcons/texShrineIconOutlined.png";
    }

    public static class RoR2_Base_Common_VFX
    {
        public const string LightningFlash_prefab = "RoR2/Base/Common/VFX/LightningFlash.prefab";
        public const string matDistortion_mat = "RoR2/Base/Common/VFX/matDistortion.mat";
    }

    public static class RoR2_Base_Croco
    {
        public const string texBuffRegenBoostIcon_tif = "RoR2/Base/Croco/texBuffRegenBoostIcon.tif";
    }

    public static class RoR2_Base_Golem
    {
        public const string cscGolem_asset = "RoR2/Base/Golem/cscGolem.asset";
    }

    public static class RoR2_Base_Titan
    {
        public const string ExplosionGolemClap_prefab = "RoR2/Base/Titan/ExplosionGolemClap.prefab";
        public const string LaserTitanGold_prefab = "RoR2/Base/Titan/LaserTitanGold.prefab";
        public const string TitanGoldMaster_prefab = "RoR2/Base/Titan/TitanGoldMaster.prefab";
        public const string TitanRockProjectile_prefab = "RoR2/Base/Titan/TitanRockProjectile.prefab";
    }

    public static class RoR2_Base_limbo
    {
        public const string matLimboTotem_mat = "RoR2/Base/limbo/matLimboTotem.mat";
    }

    public static class RoR2_Base_moon2
    {
        public const string matMoonbatteryGlassOverlay_mat = "RoR2/Base/moon2/matMoonbatteryGlassOverlay.mat";
    }

    public static class RoR2_DLC1_PortalVoid
    {
        public const string iscVoidPortal_asset = "RoR2/DLC1/PortalVoid/iscVoidPortal.asset";
    }

    public static class RoR2_DLC2
    {
        public const string Geode_prefab = "RoR2/DLC2/Geode.prefab";
        public const string GoldSiphonTetherVFX_prefab = "RoR2/DLC2/GoldSiphonTetherVFX.prefab";
        public const string MiniGeodeBody_prefab = "RoR2/DLC2/MiniGeodeBody.prefab";
        public const string iscColossusPortal_asset = "RoR2/DLC2/iscColossusPortal.asset";
    }

    public static class RoR2_DLC2_Elites_EliteAurelionite
    {
        public const string texBuffAurelioniteBlessingIcon_png = "RoR2/DLC2/Elites/EliteAurelionite/texBuffAurelioniteBlessingIcon.png";
    }

    public static class RoR2_DLC2_Elites_EliteBead
    {
        public const string EliteBeadCrystalExplosionVFX_prefab = "RoR2/DLC2/Elites/EliteBead/EliteBeadCrystalExplosionVFX.prefab";
    }

    public static class RoR2_DLC2_FalseSon
    {
        public const string FalseSonChargedLaser_prefab = "RoR2/DLC2/FalseSon/FalseSonChargedLaser.prefab";
        public const string LunarStake_prefab = "RoR2/DLC2/FalseSon/LunarStake.prefab";
        public const string MeridiansWillSecondaryLightningImpact_prefab = "RoR2/DLC2/FalseSon/MeridiansWillSecondaryLightningImpact.prefab";
        public const string OmniImpactVFXLunarStakeTerrain_prefab = "RoR2/DLC2/FalseSon/OmniImpactVFXLunarStakeTerrain.prefab";
        public const string texEnergizedCoreBuffIcon_png = "RoR2/DLC2/FalseSon/texEnergizedCoreBuffIcon.png";
    }

    public static class RoR2_DLC2_FalseSonBoss
    {
        public const string FalseSonBossBodyBrokenLunarShard_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossBodyBrokenLunarShard.prefab";
        public const string FalseSonBossBodyLunarShard_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossBodyLunarShard.prefab";
        public const string FalseSonBossBody_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossBody.prefab";
        public const string FalseSonBossLightningNovaSpawn_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossLightningNovaSpawn.prefab";
        public const string FalseSonBossLunarShardBrokenMaster_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossLunarShardBrokenMaster.prefab";
        public const string FalseSonBossLunarShardMaster_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossLunarShardMaster.prefab";
        public const string FalseSonBossMaster_prefab = "RoR2/DLC2/FalseSonBoss/FalseSonBossMaster.prefab";
        public const string LunarRain_prefab = "RoR2/DLC2/FalseSonBoss/LunarRain.prefab";
        public const string LunarSpikeBoss_prefab = "RoR2/DLC2/FalseSonBoss/LunarSpikeBoss.prefab";
        public const string PrimeDevastatorProjectile_prefab = "RoR2/DLC2/FalseSonBoss/PrimeDevastatorProjectile.prefab";
    }

    public static class RoR2_DLC2_Halcyonite
    {
        public const string cscHalcyonite_asset = "RoR2/DLC2/Halcyonite/cscHalcyonite.asset";
    }

    public static class RoR2_DLC2_meridian
    {
        public const string meridian_asset = "RoR2/DLC2/meridian/meridian.asset";
    }

    public static class RoR2_DLC2_meridian_Assets
    {
        public const string matPMGold_opt_mat = "RoR2/DLC2/meridian/Assets/matPMGold_opt.mat";
    }

    public static class RoR2_DLC2_meridian_DisableSkillsLightning
    {
        public const string FalseSonLightningStrikeImpactEffect_prefab = "RoR2/DLC2/meridian/DisableSkillsLightning/FalseSonLightningStrikeImpactEffect.prefab";
        public const string LightningStrikeImpactEffect_prefab = "RoR2/DLC2/meridian/DisableSkillsLightning/LightningStrikeImpactEffect.prefab";
        public const string LightningStrikeInstance_prefab = "RoR2/DLC2/meridian/DisableSkillsLightning/LightningStrikeInstance.prefab";
        public const string LightningStrikePredictionEffect_prefab = "RoR2/DLC2/meridian/DisableSkillsLightning/LightningStrikePredictionEffect.prefab";
        public const string matLightningPrediction1_mat = "RoR2/DLC2/meridian/DisableSkillsLightning/matLightningPrediction1.mat";
        public const string matLightningPrediction2_mat = "RoR2/DLC2/meridian/DisableSkillsLightning/matLightningPrediction2.mat";
    }
}
