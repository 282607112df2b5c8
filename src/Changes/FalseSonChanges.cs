/*
 * Reworks the boss fight by hooking the boss's entity states and a few game components. Initialize
 * loads extra particle prefabs, prepares warningPrefab for networking and subscribes handlers
 * chosen by config flags; each handler then either wraps or wholly replaces the state logic it
 * hooks. Most attacks spawn lightning strikes from the shared LunarGazeExitLeap lightning prefab
 * at points taken from fixed offset tables, node-graph queries or rings, rotated about the arena
 * center or the boss's aim, with delays scaled from strikeSpeed. The spawn-state hooks write
 * currentPhase and call FalseSonSpawnSetup, and many other hooks branch on that phase and on
 * hardMode. Two small MonoBehaviours keep per-body state between ticks: one spaces dash trail
 * strikes and counts a dash cooldown, the other fires timed lightning lines and the shockwave
 * slams that the devastator hook queues. Several hooks write static tuning fields of game states
 * and shared prefabs, so those values persist for every later use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using R2API;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using Path = System.IO.Path;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using System.IO;
using RoR2.UI;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using RoR2.Orbs;
using RoR2.Navigation;
using EntityStates;
using EntityStates.FalseSonBoss;
using EntityStates.Destructible;
using static StormboundFalseSon.Changes.Main;
using static StormboundFalseSon.Modules.Assets;
using StormboundFalseSon.Modules;
using RoR2.Projectile;
using RoR2.SurvivorMannequins;
using UnityEngine.AddressableAssets;
using RoR2.HudOverlay;

namespace StormboundFalseSon.Changes
{
    /// <summary>
    /// The hook handlers are instance methods, so Initialize must be called on an instance before
    /// any of them is subscribed; the pattern lists and _blastInfo belong to the instance while the
    /// prefab references are static and shared.
    /// </summary>
    public class FalseSonChanges
    {
        /// <summary>
        /// WaitForCompletion blocks until the addressable asset has loaded, so these static
        /// references are filled in when the class's static fields first initialize, before any
        /// hook can read them.
        /// </summary>
        private static GameObject stakePrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSon.LunarStake_prefab).WaitForCompletion();
        private static GameObject shardPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.LunarSpikeBoss_prefab).WaitForCompletion();
        private static GameObject eyeGlowPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_VFX.LightningFlash_prefab).WaitForCompletion();
        /// <summary>
        /// Assigned outside this class; Initialize adds a NetworkIdentity to it and registers it,
        /// so it must be set before Initialize runs. SlamEffect sends it as an effect and
        /// FireFissureColumn network-spawns instances of it.
        /// </summary>
        public static GameObject warningPrefab;
        public static GameObject devastatorProjectile = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.PrimeDevastatorProjectile_prefab).WaitForCompletion();
        /// <summary>
        /// Assigned outside this class; FireFissureColumn rewrites every DestroyOnTimer inside it
        /// to the column's delay and then spawns it twice as an outer and an inner warning ring.
        /// </summary>
        public static GameObject fissureCirclePrefab;
        public static GameObject meridianTeleportOutEffect = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossLightningNovaSpawn_prefab).WaitForCompletion();
        public static GameObject meridianTeleportInEffect = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSon.MeridiansWillSecondaryLightningImpact_prefab).WaitForCompletion();
        public static GameObject impactPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeImpactEffect_prefab).WaitForCompletion();
        public static GameObject falseSonImpactPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.FalseSonLightningStrikeImpactEffect_prefab).WaitForCompletion();
        public static GameObject wavePrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Brother.BrotherSunderWave__Energized_prefab).WaitForCompletion();
        public static GameObject lunarRainPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.LunarRain_prefab).WaitForCompletion();
        public static GameObject lunarSpikeExplosion;
        /// <summary>
        /// Loaded from the asset bundle in Initialize and spawned at the arena center by
        /// OnDevastatorEnter when hard-mode shockwaves are on.
        /// </summary>
        public static GameObject shockwaveWarningParticles;
        /// <summary>
        /// Loaded from the asset bundle in Initialize and spawned at the arena center by each
        /// FireShockwave call.
        /// </summary>
        public static GameObject shockwaveSlamParticles;
        /// <summary>
        /// Assigned outside this class; OnLunarRainEnter sets its DestroyOnTimer to crystalTimer
        /// and OnLunarSpikeEnter spawns it locally for each crystal that starts to explode.
        /// </summary>
        public static GameObject rainWarningPrefab;
        /// <summary>
        /// Assigned outside this class; its timer is matched to crystalTimer like the warning
        /// prefab, and it is spawned only for overcharged crystals.
        /// </summary>
        public static GameObject rainOverchargePrefab;

        /// <summary>
        /// Stays null and is the blast argument for each strike this class spawns, so each strike
        /// builds its blast through SetupDefaultBlastInfo.
        /// </summary>
        private BlastAttack _blastInfo = null;

        /// <summary>
        /// Fixed world positions appended to the ground-node candidates in
        /// OnLunarRainGeneratePositions. They all share a height of 145.23, just below the 146 cut
        /// applied to graph nodes, and pass through the same 15-unit spacing check as the nodes.
        /// </summary>
        public static List<Vector3> extraCrystalNodes = new List<Vector3>()
        {
            new Vector3(65.8f, 145.23f, -101.41f),
            new Vector3(57.76f, 145.23f, -116.68f),
            new Vector3(65.35f, 145.23f, -153.25f),
            new Vector3(115.87f, 145.23f, -182.73f),
            new Vector3(125.13f, 145.23f, -68.99f),
            new Vector3(120.19f, 145.23f, -143.77f),
            new Vector3(65.84f, 145.23f, -146.93f),
            new Vector3(53.15f, 145.23f, -103.73f),
            new Vector3(68.68f, 145.23f, -96.25f),
            new Vector3(58f, 145.23f, -115.17f),
            new Vector3(120.55f, 145.23f, -81.71f),
            new Vector3(147.71f, 145.23f, -113.5f),
            new Vector3(92.29f, 145.23f, -157.84f),
            new Vector3(94.04f, 145.23f, -155.73f),
        };

        /// <summary>
        /// Offset sets for the first strike wave of OnFissureSlamDetonate, one picked at random per
        /// slam. Each array holds exactly twelve points, matching the loop there that reads indices
        /// 0 to 11. The arrays are static and shuffled in place, so their order changes from cast
        /// to cast.
        /// </summary>
        public List<Vector3[]> patternList1 = new List<Vector3[]>()
        {
            pattern1a,
            pattern1b,
            pattern1e
        };

        /// <summary>
        /// Offset sets for the second strike wave, used from phase 2 on or when hard-mode slam
        /// patterns are on; like the first list, each array holds exactly the twelve points the
        /// loop reads.
        /// </summary>
        public List<Vector3[]> patternList2 = new List<Vector3[]>()
        {
            pattern2a,
            pattern2b,
            pattern2c,
            pattern2d
        };

        private Vector3[] testPattern = new Vector3[]
        {
            //Center
            new Vector3(0, 0, 0),
            //ring near
            new Vector3(30, 0, -30),
            new Vector3(30, 0, 0),
            new Vector3(30, 0, 30),
            new Vector3(0, 0, 30),
            new Vector3(-30, 0, 30),
            new Vector3(-30, 0, 0),
            new Vector3(-30, 0, -30),
            new Vector3(0, 0, -30),
        };

        //ring 1
        private static Vector3[] leapPattern40 = new Vector3[]
        {
            new Vector3(0, 0, 40),
            new Vector3(10, 0, 30),
            new Vector3(20, 0, 20),
            new Vector3(30, 0, 10),
            new Vector3(40, 0, 0),
            new Vector3(0, 0, -40),
            new Vector3(10, 0, -30),
            new Vector3(20, 0, -20),
            new Vector3(30, 0, -10),
            new Vector3(-40, 0, 0),
            new Vector3(-10, 0, 30),
            new Vector3(-20, 0, 20),
            new Vector3(-30, 0, 10),
            new Vector3(-10, 0, -30),
            new Vector3(-20, 0, -20),
            new Vector3(-30, 0, -10),

        };
        //ring 2
        private static Vector3[] leapPattern50 = new Vector3[]
        {
            new Vector3(0, 0, 50),
            new Vector3(10, 0, 40),
            new Vector3(20, 0, 30),
            new Vector3(30, 0, 20),
            new Vector3(40, 0, 10),
            new Vector3(50, 0, 0),
            new Vector3(10, 0, -40),
            new Vector3(20, 0, -30),
            new Vector3(30, 0, -20),
            new Vector3(40, 0, -10),
            new Vector3(0, 0, -50),
            new Vector3(-10, 0, -40),
            new Vector3(-20, 0, -30),
            new Vector3(-30, 0, -20),
            new Vector3(-40, 0, -10),
            new Vector3(-50, 0, 0),
            new Vector3(-10, 0, 40),
            new Vector3(-20, 0, 30),
            new Vector3(-30, 0, 20),
            new Vector3(-40, 0, 10),

        };
        //ring 3
        private static Vector3[] leapPattern60 = new Vector3[]
        {
            new Vector3(0, 0, 60),
            new Vector3(10, 0, 50),
            new Vector3(20, 0, 40),
            new Vector3(30, 0, 30),
            new Vector3(40, 0, 20),
            new Vector3(50, 0, 10),
            new Vector3(60, 0, 0),
            new Vector3(10, 0, -50),
            new Vector3(20, 0, -40),
            new Vector3(30, 0, -30),
            new Vector3(40, 0, -20),
            new Vector3(50, 0, -10),
            new Vector3(0, 0, -60),
            new Vector3(-10, 0, -50),
            new Vector3(-20, 0, -40),
            new Vector3(-30, 0, -30),
            new Vector3(-40, 0, -20),
            new Vector3(-50, 0, -10),
            new Vector3(-60, 0, 0),
            new Vector3(-10, 0, 50),
            new Vector3(-20, 0, 40),
            new Vector3(-30, 0, 30),
            new Vector3(-40, 0, 20),
            new Vector3(-50, 0, 10),

        };
        //ring 4
        private static Vector3[] leapPattern70 = new Vector3[]
        {
            new Vector3(0, 0, 70),
            new Vector3(10, 0, 60),
            new Vector3(20, 0, 50),
            new Vector3(30, 0, 40),
            new Vector3(40, 0, 30),
            new Vector3(50, 0, 20),
            new Vector3(60, 0, 10),
            new Vector3(70, 0, 0),
            new Vector3(10, 0, -60),
            new Vector3(20, 0, -50),
            new Vector3(30, 0, -40),
            new Vector3(40, 0, -30),
            new Vector3(50, 0, -20),
            new Vector3(60, 0, -10),
            new Vector3(0, 0, -70),
            new Vector3(-10, 0, -60),
            new Vector3(-20, 0, -50),
            new Vector3(-30, 0, -40),
            new Vector3(-40, 0, -30),
            new Vector3(-50, 0, -20),
            new Vector3(-60, 0, -10),
            new Vector3(-70, 0, 0),
            new Vector3(-10, 0, 60),
            new Vector3(-20, 0, 50),
            new Vector3(-30, 0, 40),
            new Vector3(-40, 0, 30),
            new Vector3(-50, 0, 20),
            new Vector3(-60, 0, 10),

        };
        //ring 5
        private static Vector3[] leapPattern90 = new Vector3[]
        {
            new Vector3(0, 0, 90),
            new Vector3(10, 0, 80),
            new Vector3(20, 0, 70),
            new Vector3(30, 0, 60),
            new Vector3(40, 0, 50),
            new Vector3(50, 0, 40),
            new Vector3(60, 0, 30),
            new Vector3(70, 0, 20),
            new Vector3(80, 0, 10),
            new Vector3(90, 0, 0),
            new Vector3(10, 0, -80),
            new Vector3(20, 0, -70),
            new Vector3(30, 0, -60),
            new Vector3(40, 0, -50),
            new Vector3(50, 0, -40),
            new Vector3(60, 0, -30),
            new Vector3(70, 0, -20),
            new Vector3(80, 0, -10),
            new Vector3(0, 0, -90),
            new Vector3(-10, 0, -80),
            new Vector3(-20, 0, -70),
            new Vector3(-30, 0, -60),
            new Vector3(-40, 0, -50),
            new Vector3(-50, 0, -40),
            new Vector3(-60, 0, -30),
            new Vector3(-70, 0, -20),
            new Vector3(-80, 0, -10),
            new Vector3(-90, 0, 0),
            new Vector3(-10, 0, 80),
            new Vector3(-20, 0, 70),
            new Vector3(-30, 0, 60),
            new Vector3(-40, 0, 50),
            new Vector3(-50, 0, 40),
            new Vector3(-60, 0, 30),
            new Vector3(-70, 0, 20),
            new Vector3(-80, 0, 10),

        };
        //ring 6
        private static Vector3[] leapPattern100 = new Vector3[]
        {
            new Vector3(0, 0, 100),
            new Vector3(10, 0, 90),
            new Vector3(20, 0, 80),
            new Vector3(30, 0, 70),
            new Vector3(40, 0, 60),
            new Vector3(50, 0, 50),
            new Vector3(60, 0, 40),
            new Vector3(70, 0, 30),
            new Vector3(80, 0, 20),
            new Vector3(90, 0, 10),
            new Vector3(100, 0, 0),
            new Vector3(10, 0, -90),
            new Vector3(20, 0, -80),
            new Vector3(30, 0, -70),
            new Vector3(40, 0, -60),
            new Vector3(50, 0, -50),
            new Vector3(60, 0, -40),
            new Vector3(70, 0, -30),
            new Vector3(80, 0, -20),
            new Vector3(90, 0, -10),
            new Vector3(0, 0, -100),
            new Vector3(-10, 0, -90),
            new Vector3(-20, 0, -80),
            new Vector3(-30, 0, -70),
            new Vector3(-40, 0, -60),
            new Vector3(-50, 0, -50),
            new Vector3(-60, 0, -40),
            new Vector3(-70, 0, -30),
            new Vector3(-80, 0, -20),
            new Vector3(-90, 0, -10),
            new Vector3(-100, 0, 0),
            new Vector3(-10, 0, 90),
            new Vector3(-20, 0, 80),
            new Vector3(-30, 0, 70),
            new Vector3(-40, 0, 60),
            new Vector3(-50, 0, 50),
            new Vector3(-60, 0, 40),
            new Vector3(-70, 0, 30),
            new Vector3(-80, 0, 20),
            new Vector3(-90, 0, 10),

        };
        //tornadic ocean quad pattern
        private static Vector3[] tornadoPattern = new Vector3[]
        {
            new Vector3(28, 0, -28),
            new Vector3(40, 0, 0),
            new Vector3(28, 0, 28),
            new Vector3(0, 0, 40),
            new Vector3(-28, 0, 28),
            new Vector3(-40, 0, 0),
            new Vector3(-28, 0, -28),
            new Vector3(0, 0, -40),
        };
        //Pattern1a - offset 1 ring for the stuff in the middle
        private static Vector3[] pattern1a = new Vector3[]
        {
            new Vector3(8.5f, 0, 29.5f),    //1
            new Vector3(21, 0, 21),         //2
            new Vector3(29.5f, 0, 8.5f),    //3
            new Vector3(-8.5f, 0, 29.5f),   //4
            new Vector3(-21, 0, 21),        //5
            new Vector3(-29.5f, 0, 8.5f),   //6
            new Vector3(8.5f, 0, -29.5f),   //7
            new Vector3(21, 0, -21),        //8
            new Vector3(29.5f, 0, -8.5f),   //9
            new Vector3(-8.5f, 0, -29.5f),  //10
            new Vector3(-21, 0, -21),       //11
            new Vector3(-29.5f, 0, -8.5f),  //12
        };
        //Pattern1b - 8 angle lines
        private static Vector3[] pattern1b = new Vector3[]
        {
            new Vector3(12.5f, 0, 12.5f),    //1
            new Vector3(12.5f, 0, -12.5f),   //2
            new Vector3(-12.5f, 0, 12.5f),   //3
            new Vector3(-12.5f, 0, -12.5f),  //4
            new Vector3(25, 0, 25),          //5
            new Vector3(25, 0, -25),         //6
            new Vector3(-25, 0, 25),         //7
            new Vector3(-25, 0, -25),        //8
            new Vector3(37.5f, 0, 37.5f),    //9
            new Vector3(37.5f, 0, -37.5f),   //10
            new Vector3(-37.5f, 0, 37.5f),   //11
            new Vector3(-37.5f, 0, -37.5f)   //12
        };
        //Pattern1c - 2 T's facing up to mess with them
        private static Vector3[] pattern1c = new Vector3[]
        {
            //T1
            new Vector3(10, 0, 10),
            new Vector3(10, 0, -10),
            new Vector3(-10, 0, 10),
            new Vector3(-10, 0, -10),
            new Vector3(20, 0, 20),
            new Vector3(20, 0, -20),
            new Vector3(-20, 0, 20),
            new Vector3(-20, 0, -20),
            new Vector3(20, 0, 0),
            new Vector3(20, 0, -0),
            new Vector3(-20, 0, 0),
            new Vector3(-20, 0, -0),
            new Vector3(30, 0, 30),
            new Vector3(30, 0, -30),
            new Vector3(-30, 0, 30),
            new Vector3(-30, 0, -30),
            new Vector3(30, 0, 10),
            new Vector3(30, 0, -10),
            new Vector3(-30, 0, 10),
            new Vector3(-30, 0, -10),
            //T2
            new Vector3(10, 0, 30),
            new Vector3(10, 0, -30),
            new Vector3(-10, 0, 30),
            new Vector3(-10, 0, -30),
            new Vector3(40, 0, 20),
            new Vector3(40, 0, -20),
            new Vector3(40, 0, 0),
            new Vector3(-40, 0, 20),
            new Vector3(-40, 0, -20),
            new Vector3(-40, 0, 0),
            new Vector3(20, 0, 40),
            new Vector3(-20, 0, 40),
            new Vector3(0, 0, 40),
            new Vector3(20, 0, -40),
            new Vector3(-20, 0, -40),
            new Vector3(0, 0, -40)
        };
        //Pattern1d - 5x small cross
        private static Vector3[] pattern1d = new Vector3[]
        {
            //Top
            new Vector3(0, 0, 15),
            new Vector3(10, 0, 5),
            new Vector3(-10, 0, 5),
            new Vector3(0, 0, 45),
            new Vector3(10, 0, 35),
            new Vector3(-10, 0, 35),

            //Sides
            new Vector3(30, 0, 15),
            new Vector3(40, 0, 5),
            new Vector3(30, 0, -5),
            new Vector3(-30, 0, 15),
            new Vector3(-40, 0, 5),
            new Vector3(-30, 0, -5),
        };

        //Pattern1e - 5 x small cross but bigger
        private static Vector3[] pattern1e = new Vector3[]
        {
            //Top
            new Vector3(0, 0, 35),
            new Vector3(10, 0, 25),
            new Vector3(-10, 0, 25),
            new Vector3(0, 0, -35),
            new Vector3(10, 0, -25),
            new Vector3(-10, 0, -25),

            //Sides
            new Vector3(25, 0, 10),
            new Vector3(35, 0, 0),
            new Vector3(25, 0, -10),
            new Vector3(-25, 0, 10),
            new Vector3(-35, 0, 0),
            new Vector3(-25, 0, -10),
        };

        //Pattern2a - Worm thing flower bloomer
        private static Vector3[] pattern2a = new Vector3[]
        {
            //Line1
            new Vector3(-15, 0, -12.5f),
            new Vector3(0, 0, -12.5f),
            new Vector3(15, 0, -12.5f),
            //Line2
            new Vector3(-17.5f, 0, -25f),
            new Vector3(0, 0, -25),
            new Vector3(17.5f, 0, -25f),
            //Line3
            new Vector3(-20, 0, -37.5f),
            new Vector3(0, 0, -37.5f),
            new Vector3(20, 0, -37.5f),
            //Line4
            new Vector3(-22.5f, 0, -50),
            new Vector3(0, 0, -50),
            new Vector3(22.5f, 0, -50)
        };
        //Pattern2b - hexagon flowers
        private static Vector3[] pattern2b = new Vector3[]
        {
            new Vector3(0, 0,45),
            new Vector3(22.5f, 0,40.5f),
            new Vector3(40.5f, 0, 22.5f),
            new Vector3(45, 0, 0),
            new Vector3(40.5f, 0, -22.5f),
            new Vector3(22.5f, 0, -40.5f),
            new Vector3(0, 0,-45),
            new Vector3(-22.5f, 0,-40.5f),
            new Vector3(-40.5f, 0, -22.5f),
            new Vector3(-45, 0, 0),
            new Vector3(-40.5f, 0, 22.5f),
            new Vector3(-22.5f, 0, 40.5f)
        };
        //Pattern2c - straight lines
        private static Vector3[] pattern2c = new Vector3[]
        {
            //Line one R/L
            new Vector3(10, 0, 0),
            new Vector3(10, 0, -10),
            new Vector3(10, 0, -20),
            new Vector3(10, 0, -30),
            new Vector3(10, 0, -40),
            new Vector3(10, 0, -50),
            new Vector3(-10, 0, -0),
            new Vector3(-10, 0, -10),
            new Vector3(-10, 0, -20),
            new Vector3(-10, 0, -30),
            new Vector3(-10, 0, -40),
            new Vector3(-10, 0, -50),
        };
        //Pattern2d - wacky circle
        private static Vector3[] pattern2d = new Vector3[]
        {
            new Vector3(45, 0, 20),
            new Vector3(32.5f, 0, 32.5f),
            new Vector3(20, 0, 45),

            new Vector3(-45, 0, 20),
            new Vector3(-32.5f, 0, 32.5f),
            new Vector3(-20, 0, 45),

            new Vector3(45, 0, -20),
            new Vector3(32.5f, 0, -32.5f),
            new Vector3(20, 0, -45),

            new Vector3(-45, 0, -20),
            new Vector3(-32.5f, 0, -32.5f),
            new Vector3(-20, 0, -45)
        };

        /// <summary>
        /// Per-body dash state, added on demand by the swat, dash and leap hooks. lastPos spaces
        /// the lightning trail left by a dash, and hardModeCooldown gates the hard-mode dash that
        /// OnSwatState can return in place of a slam wind-up.
        /// </summary>
        public class StormboundDashController : MonoBehaviour
        {
            /// <summary>
            /// Starts at the world origin and is kept between dashes, so the first trail strike of
            /// a later dash only appears once the body is more than 3.5 units from where the
            /// previous trail strike landed.
            /// </summary>
            public Vector3 lastPos;
            /// <summary>
            /// Seconds left before OnSwatState may return a dash again; OnSwatState and OnLeapEnter
            /// set it and FixedUpdate counts it down.
            /// </summary>
            public float hardModeCooldown;

            /// <summary>
            /// Returns true and records the point only once the body has moved more than 3.5 units
            /// from the last recorded point, so trail strikes land about 3.5 units apart. Moving
            /// 0.4 units per physics tick, it passes on every ninth tick, at 3.6 units. Callers
            /// pass points at arena height, so the distance is in effect horizontal.
            /// </summary>
            public bool CheckDistance(Vector3 currentPos)
            {
                if ((currentPos - lastPos).magnitude > 3.5f)
                {
                    lastPos = currentPos;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Counts down only while positive; the value can end slightly below zero, which the
            /// &lt;= 0 check in OnSwatState accepts.
            /// </summary>
            public void FixedUpdate()
            {
                if (hardModeCooldown > 0)
                {
                    hardModeCooldown -= Time.fixedDeltaTime;
                }
            }
        }

        /// <summary>
        /// Added to the boss body in hard mode by FalseSonSpawnSetup. Each physics tick it either
        /// drains lineBlock or fires lightning lines through the arena center on a timer, and
        /// separately works through the shockwave count OnDevastatorUpdate sets, one slam per
        /// interval. arena and lineBlock are static, so every instance shares them.
        /// </summary>
        public class StormboundHardModeController : MonoBehaviour
        {
            /// <summary>
            /// Written by Start from the Meridian event's arena center; both the lightning lines
            /// and the shockwave slams are centered on it.
            /// </summary>
            public static Vector3 arena;
            /// <summary>
            /// Seconds during which no lines fire; OnLeapEnter sets it to 8 and FixedUpdate counts
            /// it down, and the line stopwatch does not advance while it is positive.
            /// </summary>
            public static float lineBlock;
            /// <summary>
            /// Mirrored pairs along the local x axis at 7.5-unit steps: entries 2k and 2k+1 sit at
            /// +7.5(k+1) and -7.5(k+1), reaching ±112.5 over thirty entries. Because each pair is
            /// adjacent, any even-length prefix of the array is still a line symmetric about the
            /// center, which the shortened phase-3 count relies on.
            /// </summary>
            public static Vector3[] lightningLine = new Vector3[] { new Vector3(7.5f, 0f, 0), new Vector3(-7.5f, 0, 0), //1
            new Vector3(15f, 0, 0), new Vector3(-15f, 0f, 0), //2
            new Vector3(22.5f, 0, 0), new Vector3(-22.5f, 0f, 0), //3
            new Vector3(30f, 0, 0), new Vector3(-30f, 0f, 0), //4
            new Vector3(37.5f, 0, 0), new Vector3(-37.5f, 0f, 0), //5
            new Vector3(45f, 0, 0), new Vector3(-45f, 0f, 0), //6
            new Vector3(52.5f, 0, 0), new Vector3(-52.5f, 0f, 0), //7
            new Vector3(60f, 0, 0), new Vector3(-60f, 0f, 0), //8
            new Vector3(67.5f, 0, 0), new Vector3(-67.5f, 0f, 0), //9
            new Vector3(75f, 0, 0), new Vector3(-75f, 0f, 0), //10
            new Vector3(82.5f, 0, 0), new Vector3(-82.5f, 0f, 0), //11
            new Vector3(90f, 0, 0), new Vector3(-90f, 0f, 0), //12
            new Vector3(97.5f, 0, 0), new Vector3(-97.5f, 0f, 0), //13
            new Vector3(105f, 0, 0), new Vector3(-105f, 0f, 0), //14
            new Vector3(112.5f, 0, 0), new Vector3(-112.5f, 0f, 0), //15
            };

            public static GameObject shockwaveSlamPrefab;
            /// <summary>
            /// Assigned outside this class; OnDevastatorEnter spawns it at the arena center and
            /// attaches a ShockwaveWarningController to make it grow.
            /// </summary>
            public static GameObject shockwaveWarningPrefab;
            /// <summary>
            /// Seconds since the last line attempt; reset to 0 each time the interval is reached,
            /// whether or not a line was enabled.
            /// </summary>
            public float lineStopwatch;
            private BlastAttack _blastInfo = null;
            /// <summary>
            /// Slams still queued; OnDevastatorUpdate sets it to thunderShockwaveCount and each
            /// slam fired consumes one.
            /// </summary>
            public int shockwaves;
            /// <summary>
            /// Counts down to the next slam and is held at 0 while nothing is queued, so the first
            /// slam of a new batch fires on the next tick.
            /// </summary>
            public float shockwaveStopwatch;

            /// <summary>
            /// Reads the arena center once; MeridianEventTriggerInteraction.instance must exist
            /// when this component starts, and each controller writes the same static value.
            /// </summary>
            public void Start()
            {
                arena = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position;
            }

            public void FixedUpdate()
            {
                // Lines only run once lineBlock has drained; the else branch below does the
                // draining.
                if (lineBlock <= 0)
                {
                    lineStopwatch += Time.fixedDeltaTime;
                    float interval = Configs.thunderLightningLineInterval;
                    if (Configs.lightningDelayScaling)
                    {
                        // With delay scaling on, the interval shrinks as scalingLevel rises. An
                        // interval of 4 with scalingLevel 2 and scalingMult 1.5 becomes 4 / (1 + 2
                        // × 0.5) = 2 seconds.
                        interval /= 1 + scalingLevel * (Configs.scalingMult - 1);
                    }
                    if (lineStopwatch >= interval)
                    {
                        lineStopwatch = 0;
                        int length = StormboundHardModeController.lightningLine.Length;
                        if (currentPhase == 3)
                        {
                            // Phase 3 drops the last twelve entries, six pairs, so each line
                            // reaches ±67.5 units instead of ±112.5; both lines of that phase use
                            // the shortened length.
                            length -= 12;
                        }
                        // Each line is symmetric, so its angle only matters modulo 180; placing
                        // the second 30 to 150 degrees past the first keeps the two lines at least
                        // 30 degrees apart where they cross at the center.
                        float angle1 = UnityEngine.Random.Range(0f, 180f);
                        float angle2 = angle1 + UnityEngine.Random.Range(30f, 150f);
                        bool success = false;
                        // Phase 1 fires nothing here; phase 2 fires one line when its flag is on,
                        // and phase 3 one or two depending on the two flags.
                        if (Configs.thunderLightningLine2 && currentPhase >= 2)
                        {
                            success = true;
                            FireLightningLine(length, angle1);
                        }
                        if (Configs.thunderLightningLine3 && currentPhase == 3)
                        {
                            success = true;
                            FireLightningLine(length, angle2);
                        }

                        // The line offsets start at 7.5 units, so the center itself gets its own
                        // strike whenever at least one line fired; it uses the first line's
                        // rotation and the bare base delay.
                        if (success)
                        {
                            UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, arena, Quaternion.AngleAxis(angle1, Vector3.up)).GetComponent<LightningStrikeInstance>().Initialize(arena, _blastInfo, strikeSpeed * Configs.thunderLightningDelayMult, true);
                        }
                    }
                }
                else
                {
                    lineBlock -= Time.fixedDeltaTime;
                }

                //Shockwave shenanigans
                if (shockwaves > 0)
                {
                    // Because the stopwatch rests at 0, the first queued slam fires on the next
                    // tick and each later one thunderShockwaveInterval seconds after the previous.
                    // Three queued slams with an interval of 2 land at about 0, 2 and 4 seconds.
                    shockwaveStopwatch -= Time.fixedDeltaTime;
                    if (shockwaveStopwatch <= 0)
                    {
                        shockwaveStopwatch = Configs.thunderShockwaveInterval;
                        shockwaves--;
                        FireShockwave();
                    }
                }
                else
                {
                    shockwaveStopwatch = 0;
                }
            }

            /// <summary>
            /// Spawns count strikes along lightningLine, rotated by angle about the vertical axis
            /// and offset from the arena center, and does nothing off the server. Delays grow by
            /// 0.04 seconds per mirrored pair, so the line fills outward: with a base of 1.0 the
            /// ±7.5 pair strikes after 1.04 seconds, the ±15 pair after 1.08, the ±22.5 pair after
            /// 1.12.
            /// </summary>
            public void FireLightningLine(int count, float angle)
            {
                if (NetworkServer.active)
                {
                    int group = 0;
                    // The extra 0.04 puts the innermost pair one step after the center strike,
                    // which uses the base delay alone.
                    float delay = strikeSpeed * Configs.thunderLightningDelayMult + 0.04f;
                    for (int i = 0; i < count; i++)
                    {
                        // group counts the strikes of the current pair; after every second strike
                        // the delay steps up and group starts again.
                        group++;
                        Vector3 currentPos = lightningLine[i];
                        Vector3 rotatedDir = Quaternion.AngleAxis(angle, Vector3.up) * currentPos;
                        Vector3 position = StormboundHardModeController.arena + rotatedDir;
                        UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, position, Quaternion.AngleAxis(angle, Vector3.up)).GetComponent<LightningStrikeInstance>().Initialize(position, _blastInfo, delay, true);
                        if (group >= 2)
                        {
                            group = 0;
                            delay += 0.04f;
                        }
                    }
                }
            }

            /// <summary>
            /// Spawns the slam particles and an expanding ring at the arena center, then damages
            /// every Player-team body that is grounded on this tick, so a body in the air at that
            /// moment takes nothing. Damage is thunderShockwaveDamage times this body's damage stat
            /// and bypasses armor; if this object has no CharacterBody, no damage is dealt.
            /// </summary>
            public void FireShockwave()
            {
                GameObject particles = UnityEngine.Object.Instantiate(FalseSonChanges.shockwaveSlamParticles, StormboundHardModeController.arena, Quaternion.identity);
                GameObject explosionEffect = UnityEngine.Object.Instantiate(StormboundKnockbackManager.chargePrefab, StormboundHardModeController.arena, Quaternion.identity);
                // The controller grows the ring and destroys it once it is large enough, so no
                // separate cleanup is needed here.
                explosionEffect.AddComponent<ShockwaveVFXController>();
                foreach (CharacterBody body in CharacterBody.instancesList)
                {
                    if (body.teamComponent && body.teamComponent.teamIndex == TeamIndex.Player)
                    {
                        if (body.characterMotor && body.characterMotor.isGrounded)
                        {
                            CharacterBody attacker = this.gameObject.GetComponent<CharacterBody>();
                            if (attacker != null)
                            {
                                DamageInfo info = new DamageInfo();
                                info.attacker = this.gameObject;
                                info.crit = false;
                                info.damageType = new DamageTypeCombo(DamageType.BypassArmor, DamageTypeExtended.Generic, DamageSource.Special);
                                info.damage = Configs.thunderShockwaveDamage * attacker.damage;
                                info.procCoefficient = 1f;
                                body.healthComponent.TakeDamage(info);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows its object uniformly and destroys it once the scale passes 75. Scale is (75 /
        /// explosionRadius) × 5 × elapsed seconds, so the object lasts explosionRadius / 5 seconds;
        /// with an explosionRadius of 10, scale reaches 75 after two seconds.
        /// </summary>
        public class ShockwaveVFXController : MonoBehaviour
        {
            public float stopwatch;

            public void FixedUpdate()
            {
                stopwatch += Time.fixedDeltaTime;
                float scale = (75 / EntityStates.Destructible.LunarRainDeathState.explosionRadius) * (stopwatch * 5f);
                gameObject.transform.localScale = new Vector3(scale, scale, scale);

                if (scale > 75)
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Grows like the slam ring but paced by thunderShockwaveDelay: scale is (75 /
        /// explosionRadius) × elapsed / delay, reaching 75 / explosionRadius when elapsed time
        /// equals the delay, the moment OnDevastatorUpdate fires the slam. It is destroyed only
        /// when scale passes 75, after explosionRadius × thunderShockwaveDelay seconds.
        /// </summary>
        public class ShockwaveWarningController : MonoBehaviour
        {
            public float stopwatch;

            public void FixedUpdate()
            {
                stopwatch += Time.fixedDeltaTime;
                float scale = (75 / EntityStates.Destructible.LunarRainDeathState.explosionRadius) * (stopwatch / Configs.thunderShockwaveDelay);
                gameObject.transform.localScale = new Vector3(scale, scale, scale);

                if (scale > 75)
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Loads the two particle prefabs, prepares warningPrefab for networking and subscribes the
        /// handlers. Config flags are read only here, so changing them later neither adds nor
        /// removes handlers, and each call subscribes every handler once more.
        /// </summary>
        public void Initialize()
        {
            //Loading additional assets
            shockwaveWarningParticles = Modules.Assets.mainBundle.LoadAsset<GameObject>("Assets/StormboundParticleLight.prefab");
            shockwaveSlamParticles = Modules.Assets.mainBundle.LoadAsset<GameObject>("Assets/StormboundParticleSlam.prefab");


            // The NetworkIdentity and prefab registration are what let FireFissureColumn
            // NetworkServer.Spawn warning instances so clients see them.
            warningPrefab.AddComponent<NetworkIdentity>();
            PrefabAPI.RegisterNetworkPrefab(warningPrefab);
            VFXAttributes attributes = warningPrefab.GetComponent<VFXAttributes>();
            if (attributes != null)
            {
                attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            }

            //Hook2Stuff
            On.EntityStates.FalseSonBoss.HeartSpawnState.OnEnter += OnSpawn1Enter;
            // The three spawn handlers and the lightning blast handler are subscribed regardless
            // of config, so phase tracking and the strike changes in OnSetupLightning apply in
            // every setup.
            On.EntityStates.FalseSonBoss.Lightning1SpawnState.OnEnter += OnSpawn2Enter;
            On.EntityStates.FalseSonBoss.Lightning2SpawnState.OnEnter += OnSpawn3Enter;
            On.RoR2.LightningStrikeInstance.SetupDefaultBlastInfo += OnSetupLightning;

            //Debuff changes
            RecalculateStatsAPI.GetStatCoefficients += OnRecalcFSStats;

            //Fissure Slam
            if (Configs.slamEnable)
            {
                // Line of sight, detonation, timing and animation handlers make up the slam
                // rework; the swat handlers redirect swats from phase 2 on into the slam or the
                // dash.
                On.EntityStates.FalseSonBoss.FissureSlam.HasLoSToPlayer += OnFissureSlamLoS;
                On.EntityStates.FalseSonBoss.FissureSlam.DetonateAuthority += OnFissureSlamDetonate;
                On.EntityStates.FalseSonBoss.FissureSlam.OnEnter += OnFissureSlamEnter;
                On.EntityStates.FalseSonBoss.FissureSlam.TriggerAnimationEvent += OnFissureSlamTriggerAnimation;
                On.EntityStates.FalseSonBoss.FissureSlam.OnExit += OnFissureSlamExit;
                On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.OnEnter += OnSwatEnter;
                On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.GetNextStateAuthority += OnSwatState;
                On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.OnEnter += OnSwatSlamEnter;
                On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.OnExit += OnSwatSlamExit;
            }

            //Dash T1+
            if (Configs.dashEnable)
            {
                // The parry handler rides on the dash setting because the SureProc buff it grants
                // is consumed and cleared inside OnDashUpdate.
                On.EntityStates.FalseSonBoss.CorruptedPathsDash.OnEnter += OnDashEnter;
                On.EntityStates.FalseSonBoss.CorruptedPathsDash.FixedUpdate += OnDashUpdate;
                On.RoR2.HealthComponent.ProcParry += OnProcParry;
            }

            //Offering
            if (Configs.offeringEnable)
            {
                On.EntityStates.FalseSonBoss.TaintedOffering.FixedUpdate += OnTaintedOfferingUpdate;
                On.EntityStates.FalseSonBoss.TaintedOffering.OnEnter += OnTaintedOfferingEnter;
            }

            //Lunar Rain
            if (Configs.rainEnable)
            {
                On.EntityStates.FalseSonBoss.LunarRain.OnEnter += OnLunarRainEnter;
                On.EntityStates.FalseSonBoss.LunarRain.TryGeneratePositionsFromStage += OnLunarRainGeneratePositions;
                // The timer lives on the shared crystal prefab, so crystalDuration applies to
                // every crystal spawned after this.
                KillOnTimer lunarRainTimer = lunarRainPrefab.GetComponent<KillOnTimer>();
                lunarRainTimer.duration = Configs.crystalDuration;
                On.EntityStates.FalseSonBoss.LunarRain.DetonateAuthority += OnLunarRainDetonate;
                On.EntityStates.Destructible.LunarRainDeathState.OnEnter += OnLunarSpikeEnter;
                On.EntityStates.Destructible.LunarRainDeathState.Explode += OnLunarSpikeExplode;
            }

            //Leap
            if (Configs.leapEnable)
            {
                On.EntityStates.FalseSonBoss.LunarGazeLeap.OnEnter += OnLeapEnter;
                On.EntityStates.FalseSonBoss.LunarGazeExitLeap.OnEnter += OnLeapExit;
            }

            //DevastatorOrb
            if (Configs.devastatorOrbEnable)
            {
                On.EntityStates.FalseSonBoss.PrimeDevastator.OnEnter += OnDevastatorEnter;
                On.EntityStates.FalseSonBoss.PrimeDevastator.FixedUpdate += OnDevastatorUpdate;
                On.EntityStates.FalseSonBoss.PrimeDevastator.FireDevastator += OnDevastatorFire;
                On.PrimeDevastatorProjectileController.Start += OnDevastatorProjectileStart;
                On.PrimeDevastatorProjectileController.Update += OnDevastatorProjectileUpdate;
                On.RoR2.Projectile.ProjectileOwnerOrbiter.AcquireOwner += OnAcquireOwner;
            }
            if (Configs.devastatorDebuffEnable)
            {
                On.EntityStates.FalseSonBoss.PrimeDevastator.CreateOrbChain += OnDevastatorOrb;
            }

            //Other
            if (Configs.lightningShakeDisable)
            {
                // The ShakeEmitters sit on shared impact prefabs, so disabling them removes camera
                // shake from every strike that uses those prefabs, not only the strikes spawned in
                // this class.
                ShakeEmitter shake = impactPrefab.GetComponent<ShakeEmitter>();
                if (shake != null)
                {
                    shake.enabled = false;
                }
                ShakeEmitter falseSonShake = falseSonImpactPrefab.GetComponent<ShakeEmitter>();
                if (falseSonShake != null)
                {
                    falseSonShake.enabled = false;
                }
            }
        }

        /// <summary>
        /// Only a body carrying both the boss buff and EnergizedCore is slowed, to 30% movement
        /// speed; the factor multiplies into whatever other handlers put in moveSpeedTotalMult.
        /// </summary>
        private void OnRecalcFSStats(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (sender != null)
            {
                if (sender.HasBuff(Main.FalseSonBossBuff))
                {
                    if (sender.HasBuff(DLC2Content.Buffs.EnergizedCore))
                    {
                        args.moveSpeedTotalMult *= 0.3f;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each spawn state's OnEnter. It registers skills with the master's skill
        /// manager, adds the hard-mode controller once per body, and on the server grants adaptive
        /// armor, the boss buff and hard-mode bonus health. Armor is topped up by one whenever the
        /// body holds at most one, so 0 becomes 1 and 1 becomes 2, while 2 or more is left alone.
        /// </summary>
        public static void FalseSonSpawnSetup(CharacterBody body)
        {
            Main.StormboundSkillManager manager = body.masterObject.GetComponent<Main.StormboundSkillManager>();
            if (manager != null)
            {
                manager.RegisterSkills(body.skillLocator, 4);
            }
            StormboundHardModeController controller = body.gameObject.GetComponent<FalseSonChanges.StormboundHardModeController>();
            if (controller == null && hardMode)
            {
                // Added only in hard mode and only when absent, so a body never carries two
                // controllers firing lines and shockwaves.
                body.gameObject.AddComponent<FalseSonChanges.StormboundHardModeController>();
            }

            if (NetworkServer.active)
            {
                int armourCount = body.inventory.GetItemCountEffective(RoR2Content.Items.AdaptiveArmor);
                if (armourCount <= 1 && Configs.adaptiveArmorEnable)
                {
                    body.inventory.GiveItemPermanent(RoR2Content.Items.AdaptiveArmor, 1);
                }
                // OnRecalcFSStats and OnProcParry use this buff to single out the boss.
                body.AddBuff(FalseSonBossBuff);
                if (Main.hardMode && Configs.thunderHPBoost > 0)
                {
                    // Each call adds thunderHPBoost more BoostHp stacks to this inventory.
                    body.inventory.GiveItemPermanent(RoR2.RoR2Content.Items.BoostHp, Configs.thunderHPBoost);
                }
            }
        }

        /// <summary>
        /// currentPhase is left untouched here, so it keeps whatever value it already holds when
        /// the heart spawn begins.
        /// </summary>
        public void OnSpawn1Enter(On.EntityStates.FalseSonBoss.HeartSpawnState.orig_OnEnter orig, EntityStates.FalseSonBoss.HeartSpawnState self)
        {
            orig(self);
            FalseSonSpawnSetup(self.characterBody);
        }

        /// <summary>
        /// currentPhase is written before orig, so orig and the setup both see phase 2, and every
        /// handler that branches on phase &gt; 1 switches behavior from this spawn on.
        /// </summary>
        public void OnSpawn2Enter(On.EntityStates.FalseSonBoss.Lightning1SpawnState.orig_OnEnter orig, EntityStates.FalseSonBoss.Lightning1SpawnState self)
        {
            Main.currentPhase = 2;
            orig(self);
            FalseSonSpawnSetup(self.characterBody);
        }

        /// <summary>
        /// Phase 3 also shortens the lightning lines and allows the second line in
        /// StormboundHardModeController.
        /// </summary>
        public void OnSpawn3Enter(On.EntityStates.FalseSonBoss.Lightning2SpawnState.orig_OnEnter orig, EntityStates.FalseSonBoss.Lightning2SpawnState self)
        {
            Main.currentPhase = 3;
            orig(self);
            FalseSonSpawnSetup(self.characterBody);
        }

        #region Hook Events
        /// <summary>
        /// From phase 2 on the swat wind-up never plays: the state is marked aborted and the
        /// machine goes straight to GetNextStateAuthority, which OnSwatState turns into a dash or a
        /// slam wind-up. In phase 1 orig runs as usual.
        /// </summary>
        public void OnSwatEnter(On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.orig_OnEnter orig, EntityStates.FalseSonBoss.SwatAwayPlayersWindup self)
        {

            if (Main.currentPhase > 1)
            {
                self.stateAborted = true;
                self.outer.SetNextState(self.GetNextStateAuthority());
                return;
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// From phase 2 on: in hard mode with the dash enabled and its cooldown spent, returns a
        /// dash and restarts the cooldown; otherwise blocks skill index 0 for 1.5 × slamCooldown
        /// and returns a slam wind-up, so a slamCooldown of 6 blocks it for 9 seconds. Phase 1
        /// keeps orig's choice.
        /// </summary>
        private EntityState OnSwatState(On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.orig_GetNextStateAuthority orig, SwatAwayPlayersWindup self)
        {
            if (Main.currentPhase > 1)
            {
                // Created here if absent so the cooldown read below always has a component to
                // read.
                FalseSonChanges.StormboundDashController controller = self.gameObject.GetComponent<FalseSonChanges.StormboundDashController>();
                if (controller == null)
                {
                    controller = self.gameObject.AddComponent<FalseSonChanges.StormboundDashController>();
                }
                if (Main.hardMode && Configs.thunderDashEnable && controller.hardModeCooldown <= 0)
                {
                    controller.hardModeCooldown = Configs.thunderDashCooldown;
                    var target = self.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>().currentEnemy;
                    return new CorruptedPathsDash();
                }
                Main.StormboundSkillManager skillManager = self.characterBody.masterObject.GetComponent<Main.StormboundSkillManager>();
                if (skillManager != null)
                {
                    skillManager.BlockSkill(0, Configs.slamCooldown * 1.5f, self.skillLocator);
                }
                return new EntityStates.FalseSonBoss.FissureSlamWindup();
            }
            else
            {
                return orig(self);
            }
        }

        public void OnSwatSlamEnter(On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.orig_OnEnter orig, EntityStates.FalseSonBoss.SwatAwayPlayersSlam self)
        {
            orig(self);
            // Runs after orig, so only the stored baseDuration is scaled, to 80% of its value.
            self.baseDuration *= 0.8f;
        }

        /// <summary>
        /// After a phase-1 swat, queues the next attack: a dash when the AI's current target is
        /// more than 50 units away, otherwise a slam wind-up. With no target, or a target without a
        /// body, the slam wind-up is chosen.
        /// </summary>
        public void OnSwatSlamExit(On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.orig_OnExit orig, EntityStates.FalseSonBoss.SwatAwayPlayersSlam self)
        {
            orig(self);
            var target = self.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>().currentEnemy;
            if (target != null && target.characterBody != null && Vector3.Magnitude(self.characterBody.transform.position - target.characterBody.transform.position) > 50)
            {
                self.outer.SetNextState(new CorruptedPathsDash());
            }
            else
            {
                self.outer.SetNextState(new EntityStates.FalseSonBoss.FissureSlamWindup());
            }
        }

        /// <summary>
        /// Reports line of sight whatever the geometry, so every check FissureSlam makes on it
        /// passes.
        /// </summary>
        public bool OnFissureSlamLoS(On.EntityStates.FalseSonBoss.FissureSlam.orig_HasLoSToPlayer orig, EntityStates.FalseSonBoss.FissureSlam self)
        {
            return true;
        }

        /// <summary>
        /// Scales the wind-up before orig reads baseDuration: phase 2 on, or hard-mode patterns,
        /// use slamWindup2 and schedule the warning effect, otherwise slamWindup1, and hard mode
        /// multiplies by thunderSlamWindupMult on top. A base of 2 with slamWindup2 at 0.75 and a
        /// hard multiplier of 0.8 gives 1.2 seconds. After orig it slows the AI's aim and, in hard
        /// mode from phase 2, scatters strikes around the boss.
        /// </summary>
        public void OnFissureSlamEnter(On.EntityStates.FalseSonBoss.FissureSlam.orig_OnEnter orig, EntityStates.FalseSonBoss.FissureSlam self)
        {

            if (Main.currentPhase > 1 || (Main.hardMode && Configs.thunderSlamPatterns))
            {
                self.baseDuration *= Configs.slamWindup2;
                // The warning effect fires at 80% of the scaled base duration, which is 1 / 1.25,
                // with the hard-mode multiplier below counted in.
                self.characterBody.StartCoroutine(SlamEffect(self.characterBody, self.baseDuration * (Main.hardMode ? Configs.thunderSlamWindupMult : 1f) / 1.25f));
            }
            else
            {
                self.baseDuration *= Configs.slamWindup1;
            }
            if (Main.hardMode)
            {
                self.baseDuration *= Configs.thunderSlamWindupMult;
            }



            // Zeroed before orig, so whatever orig does with totalFissures starts from zero; the
            // slam's fissure pillars come from OnFissureSlamDetonate.
            self.totalFissures = 0;
            orig(self);

            if (self.characterBody.master != null)
            {
                // The coroutine runs on the master; the aim speed changes 0.2 seconds into the
                // slam and is restored self.duration seconds after that.
                self.characterBody.master.StartCoroutine(ChangeAimSpeed(self.characterBody.master, Configs.slamAimSpeed, self.duration, 0.2f));
            }

            if (Main.hardMode && Main.currentPhase > 1)
            {
                if (Configs.thunderSlamScatters > 0)
                {
                    for (int i = 0; i < Configs.thunderSlamScatters; i++)
                    {
                        // Each scatter strike lands 0.05 × strikeSpeed seconds after the one
                        // before. With strikeSpeed 1 and a scatter delay of 1.2 the delays run
                        // 1.2, 1.25, 1.3 and on.
                        float delay = Main.strikeSpeed * (Configs.thunderSlamScatterDelay + i * 0.05f);
                        // Points are uniform within 40 units of the boss horizontally; the ray
                        // starts 12 units above the boss's height and reaches 15 down, so it finds
                        // ground from 12 above to 3 below the boss and can also stop on a
                        // character body.
                        Vector2 offset = UnityEngine.Random.insideUnitCircle * 40;
                        Vector3 spawnPos = new Vector3(self.transform.position.x + offset.x, self.transform.position.y + 10, self.transform.position.z + offset.y);
                        if (Physics.Raycast(new Ray(spawnPos + Vector3.up * 2.0f, Vector3.down), out var raycastHit, 15, LayerIndex.world.mask | LayerIndex.CommonMasks.characterBodiesOrDefault, QueryTriggerInteraction.Ignore))
                        {
                            UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, raycastHit.point, Quaternion.identity).GetComponent<LightningStrikeInstance>().Initialize(raycastHit.point, _blastInfo, delay, true);
                        }
                        else
                        {
                            // A miss repeats the same index with a fresh random point, so every
                            // strike that is spawned sits on a point where the ray hit.
                            i--;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Waits delay seconds and then, if the body still exists, spawns the networked warning
        /// effect 11 units above it facing straight up.
        /// </summary>
        public IEnumerator SlamEffect(CharacterBody body, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (body != null)
            {
                Vector3 pos = body.gameObject.transform.position;
                pos.y += 11f;
                EffectData data = new EffectData
                {
                    origin = pos,
                    rotation = Util.QuaternionSafeLookRotation(Vector3.up),
                    scale = 1f,
                    forceUnpooled = true,
                };

                EffectManager.SpawnEffect(warningPrefab, data, true);
            }
        }

        /// <summary>
        /// Reads the AI's aimVectorMaxSpeed, waits delay, sets speed, waits duration and then
        /// writes back the value read at the start. With no BaseAI on the master nothing happens.
        /// </summary>
        public IEnumerator ChangeAimSpeed(CharacterMaster master, float speed, float duration, float delay)
        {
            var ai = master.GetComponent<RoR2.CharacterAI.BaseAI>();
            if (ai != null)
            {
                var currentSpeed = ai.aimVectorMaxSpeed;
                yield return new WaitForSeconds(delay);
                ai.aimVectorMaxSpeed = speed;
                yield return new WaitForSeconds(duration);
                ai.aimVectorMaxSpeed = currentSpeed;
            }
        }
        /// <summary>
        /// When the slam event arrives, the animator speed is multiplied by the same factors
        /// OnFissureSlamEnter applied to baseDuration, under the same phase and hard-mode
        /// conditions. OnFissureSlamExit sets the speed back to 1 so the change does not carry into
        /// the next state.
        /// </summary>
        public void OnFissureSlamTriggerAnimation(On.EntityStates.FalseSonBoss.FissureSlam.orig_TriggerAnimationEvent orig, EntityStates.FalseSonBoss.FissureSlam self, string eventName)
        {
            orig(self, eventName);
            if (eventName == "DoSlamAttack")
            {
                Animator animator = self.GetModelAnimator();
                if (animator != null)
                {
                    if (Main.currentPhase > 1 || (Main.hardMode && Configs.thunderSlamPatterns))
                    {
                        animator.speed *= Configs.slamWindup2;
                    }
                    else
                    {
                        animator.speed *= Configs.slamWindup1;
                    }
                    if (Main.hardMode)
                    {
                        animator.speed *= Configs.thunderSlamWindupMult;
                    }
                }
            }
        }

        public void OnFissureSlamExit(On.EntityStates.FalseSonBoss.FissureSlam.orig_OnExit orig, EntityStates.FalseSonBoss.FissureSlam self)
        {
            Animator animator = self.GetModelAnimator();
            if (animator != null)
            {
                animator.speed = 1f;
            }
            orig(self);
        }
        /// <summary>
        /// On the authority, fires one or two waves of twelve strikes from the pattern lists around
        /// the club's impact point and, when fissures are configured, a fissure column under the
        /// AI's target. Every caller then blocks skills and runs orig with a blast radius of 1.5.
        /// </summary>
        public BlastAttack.Result OnFissureSlamDetonate(On.EntityStates.FalseSonBoss.FissureSlam.orig_DetonateAuthority orig, EntityStates.FalseSonBoss.FissureSlam self)
        {
            if (self.isAuthority)
            {
                // The strike center takes x and z from the club tip but y from the arena center,
                // so patterns sit at arena floor height whatever the club's height.
                Vector3 slamPos = self.FindModelChild("ClubExplosionPoint").transform.position;
                float arenaX = slamPos.x;
                float arenaY = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.position.y;
                float arenaZ = slamPos.z;
                Vector3 slamCenter = new Vector3(arenaX, arenaY, arenaZ);
                // The boss's position flattened to arena height; FireFissureColumn turns its
                // spokes to point away from this point.
                Vector3 centerDirection = new Vector3(self.transform.position.x, arenaY, self.transform.position.z);

                Quaternion rotation = Util.QuaternionSafeLookRotation(self.modelLocator.modelTransform.forward);
                // Yaw of the direction from the impact point back to the boss. Rotating by it
                // makes each pattern's local +z point toward the boss, so negative-z offsets, such
                // as pattern2c's two lines, run away from him beyond the impact.
                Quaternion aimTargetAngle = Quaternion.LookRotation(self.transform.position - slamPos);
                float aimTargetY = aimTargetAngle.eulerAngles.y;

                int patternIndex1 = UnityEngine.Random.Range(0, patternList1.Count);
                Vector3[] pattern = patternList1[patternIndex1];
                float delayDelta = strikeSpeed;
                // ShuffleArray reorders the shared static array in place. Only the order changes,
                // and since the delay grows 0.01 seconds per index, the shuffle randomizes the
                // sequence in which the twelve points strike over 0.11 seconds.
                Util.ShuffleArray<Vector3>(pattern);
                for (int i = 0; i < 12; i++)
                {
                    Vector3 pos = pattern[i];
                    Vector3 rotatedPos = Quaternion.AngleAxis(aimTargetY, Vector3.up) * pos;
                    Vector3 finalPos = rotatedPos + slamCenter;
                    // The ray starts 5 units above and reaches 12 down, so a point with no world
                    // geometry between 5 above and 7 below is skipped; the strike is placed at the
                    // computed point, not the hit point. A skipped point still advances the delay.
                    if (Physics.Raycast(new Ray(finalPos + Vector3.up * 5.0f, Vector3.down), out var raycastHit, 12f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                    {
                        UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, finalPos, rotation).GetComponent<LightningStrikeInstance>().Initialize(finalPos, _blastInfo, delayDelta, true);
                    }
                    delayDelta += 0.01f;
                }

                //Pattern2 is always used in phase 2+
                if (Main.currentPhase > 1 || (Main.hardMode && Configs.thunderSlamPatterns))
                {
                    int patternIndex2 = UnityEngine.Random.Range(0, patternList2.Count);
                    Vector3[] pattern2 = patternList2[patternIndex2];
                    // The second wave's timing is separate from the first: it starts at
                    // strikeSpeed × slamDelayMult and steps 0.01 seconds per index the same way.
                    float delayDelta2 = strikeSpeed * Configs.slamDelayMult;
                    Util.ShuffleArray<Vector3>(pattern2);
                    for (int i = 0; i < 12; i++)
                    {
                        Vector3 pos = pattern2[i];
                        Vector3 rotatedPos = Quaternion.AngleAxis(aimTargetY, Vector3.up) * pos;
                        Vector3 finalPos = slamCenter + rotatedPos;
                        if (Physics.Raycast(new Ray(finalPos + Vector3.up * 5.0f, Vector3.down), out var raycastHit, 12f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                        {
                            UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, finalPos, rotation).GetComponent<LightningStrikeInstance>().Initialize(finalPos, _blastInfo, delayDelta2, true);
                        }
                        delayDelta2 += 0.01f;
                    }
                }

                //Sword Impact
                if (self.characterBody.master.TryGetComponent<RoR2.CharacterAI.BaseAI>(out var ai))
                {
                    var target = ai.currentEnemy;
                    if (target != null && ai.currentEnemy.gameObject && self.isAuthority)
                    {
                        arenaX = target.gameObject.transform.position.x;
                        arenaZ = target.gameObject.transform.position.z;
                        Vector3 targetPos = new Vector3(arenaX, arenaY, arenaZ);

                        // Hard mode takes its own count; a count of 0 or less fires no column at
                        // all.
                        int fissures = Main.hardMode ? Configs.thunderSlamFissures : Configs.slamFissures;
                        if (fissures > 0)
                        {
                            // The column sits at the target's x and z at arena height and fires
                            // after strikeSpeed seconds, the same base delay as the first wave.
                            self.characterBody.StartCoroutine(FireFissureColumn(targetPos, centerDirection, self.characterBody, strikeSpeed, fissures, true));
                        }
                    }
                }
            }
            // These blocks apply on every peer that runs this method, not only the authority;
            // index 0 stays blocked 0.2 seconds longer than indices 2 and 3.
            StormboundSkillManager stormboundSkillManager = self.characterBody.masterObject.GetComponent<StormboundSkillManager>();
            if (stormboundSkillManager != null)
            {
                stormboundSkillManager.BlockSkill(0, Configs.slamAbilityDelay + 0.2f, self.skillLocator);
                stormboundSkillManager.BlockSkill(2, Configs.slamAbilityDelay, self.skillLocator);
                stormboundSkillManager.BlockSkill(3, Configs.slamAbilityDelay, self.skillLocator);
            }
            // Written to the static field before orig, so orig's blast and every later slam read
            // 1.5.
            EntityStates.FalseSonBoss.FissureSlam.blastRadius = 1.5f;
            return orig(self);
        }

        /// <summary>
        /// Optionally shows warnings at position for delay seconds, then fires amount pillar
        /// projectiles from it in evenly spaced horizontal directions, the first pointing straight
        /// away from origin. With amount 4 the spokes are at 0, 90, 180 and 270 degrees from that
        /// direction; bonusRotation turns them all, so the dash's two spokes offset by 90 run
        /// perpendicular to the dash. Each pillar carries the stormboundLunarRuin damage type.
        /// </summary>
        public static IEnumerator FireFissureColumn(Vector3 position, Vector3 origin, CharacterBody body, float delay, int amount, bool warningCircle, bool useOriginEuler = false, float bonusRotation = 0)
        {
            if (warningCircle)
            {
                Vector3 warningPos = position;
                warningPos.y += 0.2f;
                GameObject warningInstance = UnityEngine.Object.Instantiate(warningPrefab, warningPos, Util.QuaternionSafeLookRotation(Vector3.up));
                // Network-spawned so clients see the warning, and destroyed at the moment the
                // pillars fire.
                NetworkServer.Spawn(warningInstance);
                UnityEngine.Object.Destroy(warningInstance, delay);

                // Rewrites the timers on the shared prefab, so both rings spawned below last
                // exactly delay seconds; each later call sets them again before its own spawns.
                DestroyOnTimer[] timers = fissureCirclePrefab.GetComponentsInChildren<DestroyOnTimer>();
                foreach (DestroyOnTimer timer in timers)
                {
                    timer.duration = delay;
                }

                // The outer and inner rings differ only in scale, in a 5 to 3.5 ratio, and both
                // are divided by explosionRadius.
                EffectData outerCircleData = new EffectData
                {
                    scale = 5f / EntityStates.Destructible.LunarRainDeathState.explosionRadius,
                    networkSoundEventIndex = 0,
                    origin = warningPos,
                };
                EffectManager.SpawnEffect(fissureCirclePrefab, outerCircleData, true);

                EffectData innerCircleData = new EffectData
                {
                    scale = 3.5f / EntityStates.Destructible.LunarRainDeathState.explosionRadius,
                    networkSoundEventIndex = 0,
                    origin = warningPos,
                };
                EffectManager.SpawnEffect(fissureCirclePrefab, innerCircleData, true);

            }

            yield return new WaitForSeconds(delay);

            DamageTypeCombo overrideDamageType = new DamageTypeCombo(DamageType.AOE, (DamageTypeExtended)8192, DamageSource.Equipment);
            DamageAPI.AddModdedDamageType(ref overrideDamageType, Modules.DamageTypes.stormboundLunarRuin);
            // LookRotation faces from position toward origin; the extra 180-degree turn flips it,
            // so the first spoke points away from the boss or the arena center.
            Quaternion angle = Quaternion.LookRotation(origin - position);
            angle *= Quaternion.Euler(Vector3.up * 180);
            float delta = 360f / amount;

            if (useOriginEuler)
            {
                // With useOriginEuler set, origin is read as a set of Euler angles instead of a
                // point.
                angle = Quaternion.Euler(origin);
            }
            // Zeroing the x and z components removes pitch and roll, leaving only the turn about
            // the vertical axis that the loop below adds to.
            angle.Set(0, angle.y, 0, angle.w);

            for (int i = 0; i < amount; i++)
            {
                Quaternion rotation = Quaternion.AngleAxis(delta * i + bonusRotation, Vector3.up) * angle;
                // Damage is 0.2 × FissureSlam.blastDamageCoefficient × the caller's damage stat,
                // and crit is rolled separately for each pillar.
                ProjectileManager.instance.FireProjectile(EntityStates.FalseSonBoss.FissureSlam.pillarProjectilePrefab, position, rotation, body.gameObject, body.damage * (EntityStates.FalseSonBoss.FissureSlam.blastDamageCoefficient * 0.2f), 0f, Util.CheckRoll(body.crit, body.master), DamageColorIndex.Default, null, -1f, overrideDamageType);
            }
        }

        /// <summary>
        /// Replaces OnEnter entirely, since orig is never called. It sets the state's static timing
        /// fields, copies the body's stats, sizes the dash from the target's distance on the
        /// server, starts the prep animation and builds an overlap attack whose damage OnDashUpdate
        /// keeps at zero. On the server it also grants a brief armor buff.
        /// </summary>
        public void OnDashEnter(On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_OnEnter orig, EntityStates.FalseSonBoss.CorruptedPathsDash self)
        {
            // dashPrepDuration is static, so this wind-up is read by OnDashUpdate and by every
            // dash until the next OnEnter writes it again; hard mode adds thunderDashWindup to
            // dashWindup.
            EntityStates.FalseSonBoss.CorruptedPathsDash.dashPrepDuration = Main.hardMode ? Configs.dashWindup + Configs.thunderDashWindup : Configs.dashWindup;
            float dashPrepTime = EntityStates.FalseSonBoss.CorruptedPathsDash.dashPrepDuration;

            // Also static, so every dash from here on has no hop.
            EntityStates.FalseSonBoss.CorruptedPathsDash.smallHopVelocity = 0f;

            if (self.characterBody)
            {
                // orig is never called, so the stat fields the state's attacks read are filled
                // here.
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;
            }
            StormboundDashController controller = self.gameObject.GetComponent<StormboundDashController>();
            if (controller == null)
            {
                // Ensures the trail spacing in OnDashUpdate has a component to read.
                controller = self.gameObject.AddComponent<StormboundDashController>();
            }
            if (NetworkServer.active)
            {
                var target = self.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>().currentEnemy;
                // With no target the dash is skipped: the next state is queued and the rest of this
                // method does not run, so no overlap attack is made.
                if (target == null || target.characterBody == null)
                {
                    self.outer.SetNextState(self.GetNextStateAuthority());
                    return;
                }
                // Dash length in seconds is distance × 0.1 / speedCoefficient + 0.04, at least
                // 0.1. The dash moves 10 × speedCoefficient units per second, so a target 60 units
                // away with speedCoefficient 2 gives 3.04 seconds and about 60.8 units of travel.
                // Only the server computes it; other peers keep the static's previous value.
                EntityStates.FalseSonBoss.CorruptedPathsDash.dashDuration = Mathf.Max(Vector3.Distance(target.characterBody.transform.position, self.transform.position) * 0.1f / EntityStates.FalseSonBoss.CorruptedPathsDash.speedCoefficient + 0.04f, 0.1f);
            }

            Util.PlaySound(EntityStates.FalseSonBoss.CorruptedPathsDash.beginSoundString, self.gameObject);

            // Caches the model parts the state needs later, since orig is never called: the
            // animator drives the prep speed and the overlap attack reads the model transform.
            self.modelTransform = self.GetModelTransform();
            self.survivorBody = self.gameObject.GetComponent<CharacterBody>();
            if (self.cameraTargetParams)
            {
                self.aimRequest = self.cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }

            if (self.modelTransform)
            {
                self.animator = self.modelTransform.GetComponent<Animator>();
                self.characterModel = self.modelTransform.GetComponent<CharacterModel>();
                self.childLocator = self.modelTransform.GetComponent<ChildLocator>();
                self.hurtboxGroup = self.modelTransform.GetComponent<HurtBoxGroup>();
            }

            self.PlayAnimation("FullBody, Override", "StepBrothersPrep", "StepBrothersPrep.playbackRate", dashPrepTime);
            if (self.animator != null)
            {
                // Speed 0.8 / wind-up time stretches the prep clip; a 1.6-second wind-up runs the
                // animator at 0.5, and OnDashUpdate sets it back to 1 when the dash begins.
                self.animator.speed = (1f / (dashPrepTime / 0.8f));
            }


            // The direction is the current aim with its vertical part removed; OnDashUpdate reads
            // the aim again when the dash starts, so turning during the wind-up changes where the
            // dash goes.
            self.dashVector = self.inputBank.aimDirection;
            self.dashVector.y = 0;

            // OnDashUpdate forces this attack's damage to 0 each tick, so its hits only trigger
            // the zero-damage blast and the hit pause.
            self.overlapAttack = self.InitMeleeOverlap(0, EntityStates.FalseSonBoss.CorruptedPathsDash.hitEffectPrefab, self.modelTransform, "StepBrothers");

            if (NetworkServer.active)
            {
                if (Configs.dashArmor)
                {
                    // One second of ArmorBoost on the server, covering the start of the wind-up.
                    self.characterBody.AddTimedBuff(RoR2Content.Buffs.ArmorBoost, 1);
                }
            }
        }
        /// <summary>
        /// Replaces FixedUpdate entirely. stopwatch drives three steps: the wind-up until
        /// dashPrepDuration, the dash until that plus dashDuration, and a slam pose for
        /// dashSlamDelay seconds, after which the authority moves to the next state. In hard mode
        /// the end of the wind-up opens a parry window, and a SureProc gained from a parry adds
        /// fissure pillars beside the trail.
        /// </summary>
        public void OnDashUpdate(On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_FixedUpdate orig, EntityStates.FalseSonBoss.CorruptedPathsDash self)
        {

            // A dash skipped for want of a target has no overlap attack; it only waits for its next state.
            if (self.overlapAttack == null) return;
            var controller = self.gameObject.GetComponent<StormboundDashController>();
            // Advanced here because orig, which would advance it, is never called.
            self.fixedAge += self.GetDeltaTime();

            self.overlapAttack.damage = 0;
            self.characterDirection.moveVector = self.dashVector;
            float prepTime = EntityStates.FalseSonBoss.CorruptedPathsDash.dashPrepDuration;
            // Entered on the first tick past the wind-up; isDashing stops it from repeating, and
            // the upper bound stops a late tick from starting a dash whose time is already over.
            if (self.stopwatch > prepTime && !self.isDashing && self.stopwatch < EntityStates.FalseSonBoss.CorruptedPathsDash.dashDuration + prepTime)
            {

                if (self.animator != null)
                {
                    self.animator.speed = 1f;
                }

                self.isDashing = true;
                self.dashVector = self.inputBank.aimDirection;
                self.dashVector.y = 0;
                var target = self.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>().currentEnemy;
                if (target != null && target.characterBody != null)
                {
                    // Recomputed from the fresh distance at the moment of launch, by the same
                    // formula as OnDashEnter.
                    EntityStates.FalseSonBoss.CorruptedPathsDash.dashDuration = Mathf.Max(Vector3.Distance(self.characterBody.master.GetComponent<RoR2.CharacterAI.BaseAI>().currentEnemy.characterBody.transform.position, self.transform.position) * 0.1f / EntityStates.FalseSonBoss.CorruptedPathsDash.speedCoefficient + 0.04f, 0.1f);
                }
                self.CreateDashEffect();
                self.PlayCrossfade("FullBody, Override", "StepBrothersLoop", 0.1f);
                self.originalLayer = self.gameObject.layer;
                // Moves the body to its team's fake layer and rebuilds the motor's collision
                // layers, so the dash passes through whatever that layer ignores; originalLayer
                // keeps the layer to return to.
                self.gameObject.layer = LayerIndex.GetAppropriateFakeLayerForTeam(self.teamComponent.teamIndex).intVal;
                self.characterMotor.Motor.RebuildCollidableLayers();
                // The parry window closes as the dash begins.
                self.characterBody.RemoveBuff(DLC3Content.Buffs.Parrying);
                if (self.characterBody.HasBuff(DLC3Content.Buffs.SureProc))
                {
                    // A SureProc gained during the wind-up is shown with its effect at launch; the
                    // buff itself stays until the state ends.
                    EffectData sureProcData = new EffectData
                    {
                        origin = self.characterBody.corePosition,
                        start = self.characterBody.corePosition,
                        rotation = self.characterBody.coreTransform.rotation
                    };
                    EffectManager.SpawnEffect(GlobalEventManager.CommonAssets.sureProcPrefab, sureProcData, transmit: true);
                }
            }
            else if (Main.hardMode && Configs.thunderDashParry && self.stopwatch < prepTime && self.stopwatch > prepTime - Configs.thunderDashParryDuration && !self.characterBody.HasBuff(DLC3Content.Buffs.Parrying) && !self.characterBody.HasBuff(DLC3Content.Buffs.SureProc))
            {
                // Parry window: in hard mode, during the last thunderDashParryDuration seconds of
                // the wind-up and only while neither Parrying nor SureProc is present, the server
                // grants Parrying for that long. A 1.5-second wind-up with a 0.5-second window
                // opens it between 1.0 and 1.5 seconds.
                if (NetworkServer.active)
                {
                    self.characterBody.AddTimedBuff(DLC3Content.Buffs.Parrying, Configs.thunderDashParryDuration);
                    if (self.characterBody.modelLocator)
                    {
                        ChildLocator childLocator = self.characterBody.modelLocator.modelTransform.GetComponent<ChildLocator>();
                        if (childLocator)
                        {
                            Vector3 effectPosition = self.characterBody.corePosition;
                            // The effect anchors to the first of these children the model has; if
                            // none exists no effect is spawned, but the buff has still been given.
                            int childIndex = -1;
                            string[] childNames = new string[4]
                            {
                                "Head",
                                "HeadCenter",
                                "Base",
                                "Root"
                            };
                            for (int i = 0; i < childNames.Length; i++)
                            {
                                childIndex = childLocator.FindChildIndex(childNames[i]);
                                if (childIndex >= 0)
                                {
                                    break;
                                }
                            }
                            if (childIndex > -1)
                            {
                                effectPosition = childLocator.FindChild(childIndex).position;
                                EffectData effectData = new EffectData
                                {
                                    origin = effectPosition,
                                    start = effectPosition,
                                    rotation = Quaternion.identity,
                                    scale = self.characterBody.radius
                                };
                                effectData.SetChildLocatorTransformReference(self.characterBody.gameObject, childIndex);
                                EffectManager.SpawnEffect(CharacterBody.CommonAssets.parryActivateEffect, effectData, transmit: true);
                            }
                        }
                    }
                }
            }

            // During the wind-up and the slam pose the stopwatch advances here; during the dash
            // only the branches below advance it, so ticks spent in hit pause do not count toward
            // the dash.
            if (!self.isDashing)
            {
                self.stopwatch += self.GetDeltaTime();
            }
            else if (self.isAuthority)
            {
                // Velocity is cleared each tick so movement comes only from the root motion added
                // below.
                self.characterMotor.velocity = Vector3.zero;
                // Trail strikes fire after strikeSpeed × dashLightningDelay seconds.
                float fissureDelay = strikeSpeed * Configs.dashLightningDelay;

                var arenaX = self.characterBody.corePosition.x;
                var arenaY = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.position.y;
                var arenaZ = self.characterBody.corePosition.z;
                // The trail point uses the body's x and z at arena height, so strikes land on the
                // arena floor, about 3.5 units apart through CheckDistance.
                Vector3 pos = new Vector3(arenaX, arenaY, arenaZ);
                if (controller.CheckDistance(pos))
                {
                    UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, pos, self.gameObject.transform.rotation).GetComponent<LightningStrikeInstance>().Initialize(pos, _blastInfo, fissureDelay, true);
                    if (Main.hardMode && self.characterBody.HasBuff(DLC3Content.Buffs.SureProc))
                    {
                        // After a parry, each trail strike in hard mode also gets two pillars
                        // perpendicular to the dash on both sides, with the same delay and no
                        // warning rings.
                        self.characterBody.StartCoroutine(FireFissureColumn(pos, pos + self.dashVector, self.characterBody, fissureDelay, 2, false, false, 90));
                        EffectData sureProcData = new EffectData
                        {
                            origin = self.characterBody.corePosition,
                            start = self.characterBody.corePosition,
                            rotation = self.characterBody.coreTransform.rotation
                        };
                        EffectManager.SpawnEffect(GlobalEventManager.CommonAssets.sureProcPrefab, sureProcData, transmit: true);
                    }

                }
                // Dash time is used up: stop dashing and play the slam clip over dashSlamDelay
                // seconds. The launch branch's upper time bound keeps it from restarting, and the
                // stopwatch then advances in the not-dashing branch.
                if (self.stopwatch > EntityStates.FalseSonBoss.CorruptedPathsDash.dashDuration + prepTime)
                {
                    self.stopwatch += self.GetDeltaTime();
                    self.isDashing = false;
                    self.PlayAnimation("FullBody, Override", "FireLunarSpike", "LunarSpike.playbackRate", Configs.dashSlamDelay);
                }
                else if (!self.inHitPause)
                {
                    // Fire reports whether this tick hit anything; the overlap attack deals no
                    // damage because its damage is held at 0.
                    bool hasHit = self.overlapAttack.Fire();
                    self.stopwatch += self.GetDeltaTime();

                    if (hasHit)
                    {
                        Vector3 dashPosition = self.gameObject.transform.position;
                        EffectManager.SpawnEffect(EntityStates.FalseSonBoss.CorruptedPathsDash.explosionEffect, new EffectData
                        {
                            origin = dashPosition,
                            scale = 1f
                        }, true);
                        self.explosionAttack = new BlastAttack();
                        self.explosionAttack.attacker = self.gameObject;
                        self.explosionAttack.inflictor = self.gameObject;
                        self.explosionAttack.teamIndex = TeamComponent.GetObjectTeam(self.gameObject);
                        // Zero base damage, so this 15-unit blast around the hit point does not
                        // hurt anything it reaches.
                        self.explosionAttack.baseDamage = 0;
                        self.explosionAttack.position = dashPosition;
                        self.explosionAttack.radius = 15;
                        self.explosionAttack.Fire();

                        if (!self.hasHit)
                        {
                            self.hasHit = true;
                        }
                        // hitPauseTimer starts at 0, so the next tick takes it below zero and the
                        // pause lasts a single tick; the body does not move on the hit tick or
                        // during the pause.
                        self.inHitPause = true;
                        self.hitPauseTimer = 0f;
                    }
                    else
                    {
                        // Moves dashVector × 10 × speedCoefficient units per second, the speed the
                        // dashDuration formula assumes.
                        self.characterMotor.rootMotion += self.dashVector * 10 * EntityStates.FalseSonBoss.CorruptedPathsDash.speedCoefficient * self.GetDeltaTime();
                    }
                }
                else
                {
                    self.hitPauseTimer -= self.GetDeltaTime();
                    if (self.hitPauseTimer < 0f)
                    {
                        self.inHitPause = false;
                    }
                }
            }
            // Leaves after the slam pose; SureProc is removed here, so a parry only empowers the
            // dash in which it happened.
            if (self.stopwatch >= EntityStates.FalseSonBoss.CorruptedPathsDash.dashDuration + prepTime + Configs.dashSlamDelay && self.isAuthority)
            {
                self.characterBody.RemoveBuff(DLC3Content.Buffs.SureProc);
                self.outer.SetNextState(self.GetNextStateAuthority());
            }
        }

        /// <summary>
        /// For bodies with the boss buff orig never runs and every parried hit is marked rejected.
        /// When ParryCheck accepts the hit and SureProc is not yet present, the parry effect plays
        /// and one SureProc stack is added, which OnDashUpdate turns into extra pillars and clears
        /// at the dash's end. Bodies without the buff get orig.
        /// </summary>
        public void OnProcParry(On.RoR2.HealthComponent.orig_ProcParry orig, HealthComponent self, DamageInfo damageInfo)
        {
            if (self.body && self.body.HasBuff(Main.FalseSonBossBuff))
            {
                damageInfo.rejected = true;
                if (ParryCheck(damageInfo))
                {
                    if (!self.body.HasBuff(RoR2.DLC3Content.Buffs.SureProc))
                    {
                        EffectData effectData = new EffectData
                        {
                            origin = self.body.corePosition,
                            start = self.body.corePosition,
                            scale = self.body.radius
                        };
                        EffectManager.SpawnEffect(CharacterBody.CommonAssets.parryEffect, effectData, transmit: true);

                        self.body.AddBuff(RoR2.DLC3Content.Buffs.SureProc);
                    }
                }
                return;
            }
            orig(self, damageInfo);
        }

        /// <summary>
        /// Decides whether a parried hit grants SureProc. With thunderDashParryAll every hit does.
        /// Otherwise the attacker must be a player-controlled body and the source neither Equipment
        /// nor Item; skill-sourced hits pass at once, and other hits pass unless their damage color
        /// or damage type matches one of the listed values.
        /// </summary>
        public bool ParryCheck(DamageInfo damageInfo)
        {
            if (!Configs.thunderDashParryAll)
            {
                CharacterBody component = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
                if (!(component != null && component.isPlayerControlled && damageInfo.damageType.damageSource != DamageSource.Equipment) || damageInfo.damageType.damageSource == DamageSource.Item)
                {
                    return false;
                }

                if (damageInfo.damageType.IsDamageSourceSkillBased)
                {
                    return true;
                }

                if (damageInfo.damageColorIndex == DamageColorIndex.Bleed || damageInfo.damageColorIndex == (DamageColorIndex)13 || damageInfo.damageColorIndex == DamageColorIndex.Void)
                {
                    return false;
                }

                if (damageInfo.damageType.damageType == (DamageType)67108864 || damageInfo.damageType.damageType == (DamageType)2048)
                {
                    return false;
                }
            }
            return true;
        }

        public void OnDashExit(On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_OnExit orig, EntityStates.FalseSonBoss.CorruptedPathsDash self)
        {
            orig(self);
        }



        /// <summary>
        /// Slows the AI's aim to offeringAimSpeed from 0.2 seconds into the state for
        /// delayBeforeFiringProjectile seconds, then restores it.
        /// </summary>
        public void OnTaintedOfferingEnter(On.EntityStates.FalseSonBoss.TaintedOffering.orig_OnEnter orig, EntityStates.FalseSonBoss.TaintedOffering self)
        {
            orig(self);
            if (self.characterBody.master != null)
            {
                self.characterBody.master.StartCoroutine(ChangeAimSpeed(self.characterBody.master, Configs.offeringAimSpeed, self.delayBeforeFiringProjectile, 0.2f));
            }
        }

        /// <summary>
        /// Replaces FixedUpdate entirely: the boss keeps facing its aim, fires a single volley once
        /// the stopwatch reaches delayBeforeFiringProjectile, and on the authority returns to the
        /// main state after baseDuration. The volley is a center shot plus a ring whose shape
        /// depends on ringPos.
        /// </summary>
        public void OnTaintedOfferingUpdate(On.EntityStates.FalseSonBoss.TaintedOffering.orig_FixedUpdate orig, EntityStates.FalseSonBoss.TaintedOffering self)
        {
            self.stopwatch += self.GetDeltaTime();
            self.characterDirection.moveVector = self.inputBank.aimDirection;
            if (self.stopwatch >= self.delayBeforeFiringProjectile && !self.firedProjectile)
            {
                // RandomRangeInt excludes its maximum, so ringPos is 0 or 1.
                int ringPos = UnityEngine.Random.RandomRangeInt(0, 2);
                float speedMult = 1f;
                if (self.characterBody.master.TryGetComponent<RoR2.CharacterAI.BaseAI>(out var ai))
                {
                    var target = ai.currentEnemy;
                    if (target != null && ai.currentEnemy.gameObject)
                    {
                        Vector3 targetPosition = target.gameObject.transform.position;
                        // Targets beyond 50 units speed the volley by 1% per unit, capped at
                        // double: at 120 units the bonus is 0.7 and speedMult is 1.7; at 200 units
                        // it is capped at 2.
                        float distanceBonus = Mathf.Max((targetPosition - self.transform.position).magnitude - 50f, 0f) / 100f;
                        distanceBonus = Mathf.Min(distanceBonus, 1f);
                        speedMult += distanceBonus;
                    }
                }
                self.firedProjectile = true;
                // Nine shots when the projectile option is off or hard mode forces the full
                // volley, otherwise five. The loop counts down from 9, so five shots use cases 9
                // to 5 and nine use 9 to 1.
                int projectileCount = !Configs.offeringProjectiles || (Main.hardMode && Configs.thunderOfferingProjectiles) ? 9 : 5;

                for (int i = 9; i > 9 - projectileCount; i--)
                {
                    bool chargedStake = false;
                    // Case 9 is the center and may be a charged stake. With ringPos 0, cases 1 to
                    // 4 form a plus at 10 degrees and 5 to 8 diagonals at 6; ringPos 1 swaps the
                    // two groups. A five-shot volley is therefore the center plus diagonals for
                    // ringPos 0 or the center plus a plus shape for ringPos 1, while nine shots
                    // give both shapes either way.
                    switch (i)
                    {
                        case 1:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = -10;
                                    self.projectilePitchBonus = 0;
                                    break;
                                default:
                                    self.projectileYawBonus = -6;
                                    self.projectilePitchBonus = 6;
                                    break;
                            }
                            break;
                        case 2:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = 10;
                                    self.projectilePitchBonus = 0;
                                    break;
                                default:
                                    self.projectileYawBonus = 6;
                                    self.projectilePitchBonus = -6;
                                    break;
                            }
                            break;
                        case 3:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = 0;
                                    self.projectilePitchBonus = -10;
                                    break;
                                default:
                                    self.projectileYawBonus = 6;
                                    self.projectilePitchBonus = 6;
                                    break;
                            }
                            break;
                        case 4:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = 0;
                                    self.projectilePitchBonus = 10;
                                    break;
                                default:
                                    self.projectileYawBonus = -6;
                                    self.projectilePitchBonus = -6;
                                    break;
                            }
                            break;
                        case 5:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = -6;
                                    self.projectilePitchBonus = 6;
                                    break;
                                default:
                                    self.projectileYawBonus = -10;
                                    self.projectilePitchBonus = 0;
                                    break;
                            }
                            break;
                        case 6:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = 6;
                                    self.projectilePitchBonus = -6;
                                    break;
                                default:
                                    self.projectileYawBonus = 10;
                                    self.projectilePitchBonus = 0;
                                    break;
                            }
                            break;
                        case 7:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = 6;
                                    self.projectilePitchBonus = 6;
                                    break;
                                default:
                                    self.projectileYawBonus = 0;
                                    self.projectilePitchBonus = -10;
                                    break;
                            }
                            break;
                        case 8:
                            switch (ringPos)
                            {
                                case 0:
                                    self.projectileYawBonus = -6;
                                    self.projectilePitchBonus = -6;
                                    break;
                                default:
                                    self.projectileYawBonus = 0;
                                    self.projectilePitchBonus = 10;
                                    break;
                            }
                            break;
                        case 9:
                            self.projectileYawBonus = 0;
                            self.projectilePitchBonus = 0;
                            chargedStake = Configs.offeringStakeEnable;
                            break;
                    }
                    // The bonuses are written to the state before each call because
                    // FireTaintedOffering reads them from there.
                    FireTaintedOffering(self, chargedStake, speedMult);
                }
                // Fire effects play once per volley, after every shot.
                self.DoFireEffects();
            }
            if (self.stopwatch >= self.baseDuration && self.isAuthority)
            {
                self.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// On the authority, fires one projectile from MuzzleRight, spread from the aim by the
        /// state's yaw bonus and its pitch bonus lowered by 1.5. A charged stake flies at
        /// offeringStakeSpeed and other shots at offeringSpikeSpeed, both scaled by
        /// thunderOfferingSpeedMult in hard mode and by speedMult. Stakes deal half the state's
        /// damage, and in hard mode with thunderOfferingStakes every shot is a stake.
        /// </summary>
        public void FireTaintedOffering(EntityStates.FalseSonBoss.TaintedOffering self, bool chargedStake, float speedMult)
        {
            if (self.isAuthority)
            {
                Ray aimRay = self.GetAimRay();
                aimRay.origin = self.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("MuzzleRight").position;
                Vector3 forward = Util.ApplySpread(aimRay.direction, self.minSpread, self.maxSpread, 1f, 1f, self.projectileYawBonus, self.projectilePitchBonus - 1.5f);

                float speed = 0;
                if (chargedStake)
                {
                    speed = Main.hardMode ? Configs.offeringStakeSpeed * Configs.thunderOfferingSpeedMult : Configs.offeringStakeSpeed;
                    speed *= speedMult;
                    ProjectileManager.instance.FireProjectileWithoutDamageType(stakePrefab, aimRay.origin, Util.QuaternionSafeLookRotation(forward), self.gameObject, self.damageStat * self.damageCoefficient * 0.5f, self.force, Util.CheckRoll(self.critStat, self.characterBody.master), DamageColorIndex.Default, null, speed);
                }
                else
                {
                    speed = Main.hardMode ? Configs.offeringSpikeSpeed * Configs.thunderOfferingSpeedMult : Configs.offeringSpikeSpeed;
                    speed *= speedMult;
                    if (Main.hardMode && Configs.thunderOfferingStakes)
                    {
                        ProjectileManager.instance.FireProjectileWithoutDamageType(stakePrefab, aimRay.origin, Util.QuaternionSafeLookRotation(forward), self.gameObject, self.damageStat * self.damageCoefficient * 0.5f, self.force, Util.CheckRoll(self.critStat, self.characterBody.master), DamageColorIndex.Default, null, speed);
                    }
                    else
                    {
                        ProjectileManager.instance.FireProjectileWithoutDamageType(self.projectilePrefab, aimRay.origin, Util.QuaternionSafeLookRotation(forward), self.gameObject, self.damageStat * self.damageCoefficient, self.force, Util.CheckRoll(self.critStat, self.characterBody.master), DamageColorIndex.Default, null, speed);
                    }
                }
            }
        }
        #region Lunar Rain
        /// <summary>
        /// Replaces OnEnter entirely. It applies config timings and counts, can detonate crystals
        /// still standing, picks positions through the hooked TryGeneratePositionsFromStage, and on
        /// the authority schedules a fissure column at each position. With rainWindup 2 the warning
        /// runs 1.4 seconds, and the column at shuffled position k fires 1.4 + 0.1k seconds after
        /// entry.
        /// </summary>
        public void OnLunarRainEnter(On.EntityStates.FalseSonBoss.LunarRain.orig_OnEnter orig, EntityStates.FalseSonBoss.LunarRain self)
        {
            self.duration = Configs.rainWindup;
            self.warningDuration = Configs.rainWindup * 0.7f;
            self.delayBetweenDrops = 0.1f;
            self.totalLunarDrops = Main.hardMode ? Configs.thunderCrystalCount : Configs.crystalCount;

            // chargeDuration is static, so every crystal death state from now on uses
            // crystalTimer; the warning and overcharge prefab timers are set to match.
            EntityStates.Destructible.LunarRainDeathState.chargeDuration = Configs.crystalTimer;
            DestroyOnTimer crystalWarning = rainWarningPrefab.GetComponent<DestroyOnTimer>();
            if (crystalWarning != null)
            {
                crystalWarning.duration = Configs.crystalTimer;
            }
            DestroyOnTimer overchargeDuration = rainOverchargePrefab.GetComponent<DestroyOnTimer>();
            if (overchargeDuration != null)
            {
                overchargeDuration.duration = Configs.crystalTimer;
            }

            if (Configs.crystalAutoDetonate)
            {
                // Within 500 units, every living body whose name token contains LUNARRAINSHARD is
                // forced into its death state, so crystals still standing explode as the new rain
                // begins.
                SphereSearch search = new SphereSearch();
                search.mask = LayerIndex.entityPrecise.mask;
                search.origin = self.characterBody.transform.position;
                search.radius = 500;
                    
                var hurtboxes = search.RefreshCandidates().GetHurtBoxes();
                foreach (var currentBox in hurtboxes)
                {
                    if (currentBox.healthComponent && currentBox.healthComponent.body && currentBox.healthComponent.body.baseNameToken.Contains("LUNARRAINSHARD") && currentBox.healthComponent.health > 0)
                    {
                        EntityStateMachine machine = currentBox.healthComponent.body.gameObject.GetComponent<EntityStateMachine>();
                        if (machine != null)
                        {
                            machine.SetNextState(new LunarRainDeathState());
                        }
                    }
                }
            }

            // Resets the Weapon machine to its main state so anything running on it stops before
            // the rain.
            EntityStateMachine automaticWeaponMachine = EntityStateMachine.FindByCustomName(self.characterBody.gameObject, "Weapon");
            if (automaticWeaponMachine != null)
            {
                automaticWeaponMachine.SetNextStateToMain();
            }

            if (self.characterBody)
            {
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;
            }

            self.nodeGraph = SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground);
            self.fissureLocs = new List<Vector3>();
            // Falls back to 7 drops when the configured count is zero or below.
            self.totalLunarDrops = self.totalLunarDrops > 0 ? self.totalLunarDrops : 7;
            // The position handler returns true in every case, so the spawn-point fallback does
            // not run while it is subscribed.
            if (!self.TryGeneratePositionsFromStage())
            {
                self.GeneratePositionsFromCharacterSpawnPoint();
            }
            Util.ShuffleList<Vector3>(self.fissureLocs);
            self.totalFired = 0;
            self.totalWarned = 0;
            self.warningTimer = 0.0f;
            self.firingTimer = self.warningDuration;
            self.lunarFireNearbyBlast = self.duration * 0.7f;
            // Overwrites the count the position handler raised, capping drops at the number of
            // positions found.
            self.totalLunarDropsToFire = Mathf.Min(self.totalLunarDrops, self.fissureLocs.Count);
            self.PlayAnimation("FullBody, Override", "LunarRain", "LunarRain.playbackRate", self.duration);

            float delay = self.warningDuration;
            foreach (var currentPos in self.fissureLocs)
            {
                if (self.isAuthority)
                {
                    int count = Main.hardMode ? Configs.thunderCrystalFissures : Configs.crystalFissures;
                    // Spokes point away from the arena center; start times step by
                    // delayBetweenDrops, 0.1 seconds, through the shuffled positions.
                    self.characterBody.StartCoroutine(FireFissureColumn(currentPos, RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.position, self.characterBody, delay, count, false));
                    delay += self.delayBetweenDrops;
                }
            }
        }

        /// <summary>
        /// Replaces the position generator. Candidates are ground nodes 7.5 to 70 units from the
        /// arena center lying below height 146, plus the fixed extraCrystalNodes. For each crystal
        /// the candidates are reshuffled and the first one at least 15 units from every chosen
        /// position is taken; when none qualifies that crystal is dropped, so fewer positions than
        /// crystalCount can come back.
        /// </summary>
        public bool OnLunarRainGeneratePositions(On.EntityStates.FalseSonBoss.LunarRain.orig_TryGeneratePositionsFromStage orig, EntityStates.FalseSonBoss.LunarRain self)
        {
            // The hard mode count is used here as in OnEnter's totalLunarDrops, so every position
            // found gets a crystal.
            int crystalCount = Main.hardMode ? Configs.thunderCrystalCount : Configs.crystalCount;
            List<Vector3> availableNodes = new List<Vector3>();
            // Without a ground graph it reports success with no positions, so OnLunarRainEnter
            // spawns no columns and skips the fallback.
            if (!SceneInfo.instance || !SceneInfo.instance.groundNodes)
            {
                UnityEngine.Debug.LogWarning("No ground nodes available");
                return true;
            }
            NodeGraph groundNodes = SceneInfo.instance.groundNodes;

            float distanceAwayFromArena = 70;
            Vector3 arenaPos = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.position;
            List<NodeGraph.NodeIndex> nodes = groundNodes.FindNodesInRange(arenaPos, 7.5f, distanceAwayFromArena, HullMask.Human);
            foreach (var nodeIndex in nodes)
            {
                if (groundNodes.GetNodePosition(nodeIndex, out var position))
                {
                    // Nodes at height 146 or above are left out; the fixed extra points sit just
                    // below this cut.
                    if (position.y < 146)
                    {
                        availableNodes.Add(position);
                    }
                }
            }

            foreach (var pos in extraCrystalNodes)
            {
                availableNodes.Add(pos);
            }

            for (int i = 0; i < crystalCount; i++)
            {
                Util.ShuffleList<Vector3>(availableNodes);
                for (int j = 0; j < availableNodes.Count; j++)
                {
                    if (availableNodes.Count > j)
                    {
                        bool available = true;
                        foreach (var chosenPos in self.fissureLocs)
                        {
                            // A chosen position is 0 units from itself, so this check also keeps a
                            // candidate from being picked twice.
                            if ((chosenPos - availableNodes[j]).magnitude < 15)
                            {
                                available = false;
                            }
                        }
                        if (available)
                        {
                            self.fissureLocs.Add(availableNodes[j]);
                            self.totalLunarDropsToFire++;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            Util.ShuffleList<Vector3>(self.fissureLocs);
            return true;
        }

        /// <summary>
        /// Replaces the detonation with a blast of zero radius, damage, force and proc, so the rain
        /// state's own detonation hurts nothing; the returned result comes from that empty blast.
        /// </summary>
        public BlastAttack.Result OnLunarRainDetonate(On.EntityStates.FalseSonBoss.LunarRain.orig_DetonateAuthority orig, EntityStates.FalseSonBoss.LunarRain self)
        {
            BlastAttack info = new BlastAttack();
            info.attacker = self.gameObject;
            info.baseDamage = 0f;
            info.baseForce = 0f;
            info.crit = false;
            info.damageType.damageTypeExtended = (DamageTypeExtended)8192;
            info.falloffModel = BlastAttack.FalloffModel.None;
            info.procCoefficient = 0f;
            info.radius = 0;
            info.position = self.gameObject.transform.position;
            info.attackerFiltering = AttackerFiltering.NeverHitSelf;
            info.teamIndex = self.teamComponent.teamIndex;
            return info.Fire();
        }

        /// <summary>
        /// Replaces the crystal death state's OnEnter. A crystal whose health is below zero on
        /// entry is overcharged: it gets a red point light and five LaserCrystalDebuff stacks,
        /// which OnLunarSpikeExplode reads to enlarge the blast. Every crystal then joins the
        /// Monster team, shows its warning effects and plays the indicator sound.
        /// </summary>
        public void OnLunarSpikeEnter(On.EntityStates.Destructible.LunarRainDeathState.orig_OnEnter orig, LunarRainDeathState self)
        {
            float radius = 1f;
            if (self.characterBody)
            {
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;

                if (self.characterBody.healthComponent && self.characterBody.healthComponent.health < 0)
                {
                    radius = Configs.crystalOverchargeRadius;
                    Light light = self.gameObject.AddComponent<Light>();
                    light.enabled = Configs.crystalOverchargeLight;
                    light.intensity = 20;
                    // The light's reach scales with the overcharge radius, 32 ×
                    // crystalOverchargeRadius.
                    light.range = 32 * radius;
                    light.color = Color.red;
                    light.bounceIntensity = 1;
                    light.type = LightType.Point;

                    // Five stacks are what OnLunarSpikeExplode checks for with >= 5.
                    self.characterBody.SetBuffCount(LaserCrystalDebuff.buffIndex, 5);
                }
            }

            if (self.teamComponent != null)
            {
                self.teamComponent.teamIndex = TeamIndex.Monster;
            }

            if (rainWarningPrefab != null)
            {

                // radius only exceeds 1 for an overcharged crystal whose crystalOverchargeRadius
                // is above 1; the overcharge effect is sent from the server at that scale.
                if (radius > 1 && rainOverchargePrefab != null && NetworkServer.active)
                {
                    EffectData overcharge = new EffectData
                    {
                        scale = radius,
                        origin = self.transform.position,
                    };
                    EffectManager.SpawnEffect(rainOverchargePrefab, overcharge, true);
                }

                EffectData effectData = new EffectData
                {
                    origin = self.transform.position
                };
                // Spawned without transmitting, so each peer running this shows its own warning.
                EffectManager.SpawnEffect(rainWarningPrefab, effectData, false);
            }

            FlashEmission flashEmission = self.modelLocator.modelTransform.GetComponent<FlashEmission>();
            if (flashEmission)
            {
                flashEmission.StartFlash();
            }
            Util.PlaySound(LunarRainDeathState.explosiveIndicatorSoundString, self.gameObject);
        }

        /// <summary>
        /// Replaces the explosion: it removes the model, spawns the explosion effect, fires a
        /// Monster-team blast with the stormboundLunarRuin type and destroys the crystal. A crystal
        /// with five or more debuff stacks multiplies radius by crystalOverchargeRadius and damage
        /// by crystalOverchargeDamage, and in hard mode also fires a ring of shards.
        /// </summary>
        public void OnLunarSpikeExplode(On.EntityStates.Destructible.LunarRainDeathState.orig_Explode orig, LunarRainDeathState self)
        {
            float radius = 1f;
            float damage = 1f;
            if (self.characterBody)
            {
                if (self.characterBody.GetBuffCount(LaserCrystalDebuff) >= 5)
                {
                    radius = Configs.crystalOverchargeRadius;
                    damage = Configs.crystalOverchargeDamage;
                }
            }

            if (self.modelLocator)
            {
                if (self.modelLocator.modelBaseTransform)
                {
                    EntityState.Destroy(self.modelLocator.modelBaseTransform.gameObject);
                }
                if (self.modelLocator.modelTransform)
                {
                    EntityState.Destroy(self.modelLocator.modelTransform.gameObject);
                }
            }
            if (LunarRainDeathState.explosionEffectPrefab)
            {
                // Effect scale is vfxScale × (radius + 0.2), so a normal crystal shows 1.2 ×
                // vfxScale.
                EffectManager.SpawnEffect(LunarRainDeathState.explosionEffectPrefab, new EffectData
                {
                    origin = self.transform.position,
                    scale = LunarRainDeathState.vfxScale * (radius + 0.2f),
                    rotation = self.transform.rotation
                }, transmit: true);
            }
            BlastAttack blastAttack = new BlastAttack();
            blastAttack.attacker = self.gameObject;
            blastAttack.damageColorIndex = DamageColorIndex.Bleed;
            // Damage is the state's base damage × crystalDamage × the run's teamless coefficient ×
            // the overcharge factor, which is 1 for a normal crystal.
            blastAttack.baseDamage = LunarRainDeathState.baseDamage * Configs.crystalDamage * Run.instance.teamlessDamageCoefficient * damage;
            blastAttack.radius = LunarRainDeathState.explosionRadius * radius;
            blastAttack.falloffModel = Configs.crystalFalloff ? (BlastAttack.FalloffModel)3 : BlastAttack.FalloffModel.None;
            blastAttack.procCoefficient = LunarRainDeathState.explosionProcCoefficient;
            blastAttack.teamIndex = TeamIndex.Monster;
            blastAttack.damageType = DamageType.AOE;
            blastAttack.damageType.damageTypeExtended = (DamageTypeExtended)8192;
            blastAttack.position = self.transform.position;
            blastAttack.baseForce = LunarRainDeathState.explosionForce;
            blastAttack.canRejectForce = LunarRainDeathState.canRejectForce;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            DamageAPI.AddModdedDamageType(blastAttack, Modules.DamageTypes.stormboundLunarRuin);
            blastAttack.Fire();

            if (Main.hardMode && self.characterBody)
            {
                if (self.characterBody.GetBuffCount(LaserCrystalDebuff) >= 5)
                {
                    // Shards spread evenly in the horizontal plane from world +z, 2 units above
                    // the crystal, at speed 30 and twice the base damage × teamless coefficient; 8
                    // shards leave every 45 degrees.
                    float delta = 360f / Configs.thunderCrystalShards;
                    Vector3 pos = self.transform.position;
                    pos.y += 2;
                    Vector3 forwardDir = Vector3.ProjectOnPlane(Vector3.forward, Vector3.up);
                    for (int i = 0; i < Configs.thunderCrystalShards; i++)
                    {
                        Vector3 rotatedDir = (Quaternion.AngleAxis((delta * i), Vector3.up) * forwardDir);
                        ProjectileManager.instance.FireProjectileWithoutDamageType(shardPrefab, pos, Util.QuaternionSafeLookRotation(rotatedDir), self.gameObject, LunarRainDeathState.baseDamage * Run.instance.teamlessDamageCoefficient * 2, 0f, Util.CheckRoll(self.characterBody.crit, self.characterBody.master), DamageColorIndex.Default, null, 30f);
                    }
                }
            }
            EntityState.Destroy(self.gameObject);
        }
        #endregion
        #region Leap
        /// <summary>
        /// Replaces OnEnter entirely. It blocks the other skills until the colossus laser ends,
        /// holds back the hard-mode dash, pauses the lightning lines for 8 seconds, tells the
        /// colossus head to begin its laser charge, and on the authority starts the leap lightning
        /// cascade.
        /// </summary>
        public void OnLeapEnter(On.EntityStates.FalseSonBoss.LunarGazeLeap.orig_OnEnter orig, EntityStates.FalseSonBoss.LunarGazeLeap self)
        {
            float delay = Main.hardMode ? Configs.thunderLaserDuration : Configs.laserDuration;
            Main.StormboundSkillManager manager = self.characterBody.masterObject.GetComponent<Main.StormboundSkillManager>();
            if (manager != null)
            {
                // Blocks run from now: index 3 until the laser and its charge are done, index 1
                // half a second longer and index 2 two and a half seconds longer. A 4-second laser
                // with a 3-second charge gives 7, 7.5 and 9.5 seconds.
                manager.BlockSkill(3, delay + EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration, self.skillLocator);
                manager.BlockSkill(2, delay + EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration + 2.5f, self.skillLocator);
                manager.BlockSkill(1, delay + EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration + 0.5f, self.skillLocator);
            }
            if (Main.hardMode && Configs.thunderDashEnable)
            {
                var controller = self.gameObject.GetComponent<FalseSonChanges.StormboundDashController>();
                if (controller == null)
                {
                    controller = self.gameObject.AddComponent<FalseSonChanges.StormboundDashController>();
                }
                // Restarts the hard-mode dash cooldown at the charge time plus 6 seconds, so
                // OnSwatState cannot choose a dash before then.
                controller.hardModeCooldown = EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration + 6f;
            }
            // Static, so the pause holds for every hard-mode controller's lines.
            StormboundHardModeController.lineBlock = 8;
            StormboundFalseSon.Changes.Main.StormboundKnockbackManager knockBackManager = self.characterBody.GetComponent<StormboundFalseSon.Changes.Main.StormboundKnockbackManager>();
            if (knockBackManager != null)
            {
                knockBackManager.blockCharge = EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration;
            }
            if (self.characterBody)
            {
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;
            }
            if (self.isAuthority)
            {
                GameObject colossusHead = RoR2.MeridianEventTriggerInteraction.instance.colossusHead;
                EntityState entityState;
                if (!self.isPlus)
                {
                    entityState = new EntityStates.PrimeMeridian.LunarGazeLaserCharge();
                }
                else
                {
                    entityState = new EntityStates.PrimeMeridian.LunarGazeLaserChargePlus();
                }
                // Interrupt priority Any lets the head switch to the laser charge whatever state
                // it is in.
                colossusHead.GetComponent<EntityStateMachine>().SetInterruptState(entityState, InterruptPriority.Any);
                if (NetworkServer.active)
                {
                    // ArmorBoost lasts the leap's duration and is granted on the server only.
                    self.characterBody.AddTimedBuff(RoR2Content.Buffs.ArmorBoost, LunarGazeLeap.duration);
                }
            }
            self.PlayAnimation("FullBody, Override", "LunarGazeJumpOut", "StepBrothersPrep.playbackRate", LunarGazeLeap.jumpOutAnimDuration);
            self.characterMotor.walkSpeedPenaltyCoefficient = 1f;
            if (self.isAuthority)
            {
                self.characterBody.StartCoroutine(FireLeapLightning(self.isPlus));
            }
        }

        /// <summary>
        /// Strikes random ground nodes 15 to 100 units from the arena center, 75 for the plus
        /// version, in waves of leapMin to leapMax strikes. Wave spacing is strikeSpeed × leapDelay
        /// / 25 divided by the frequency settings, and the number of waves is leapDuration over
        /// that spacing: strikeSpeed 1, leapDelay 2.5 and frequency 1 give 0.1 seconds, so a
        /// leapDuration of 5 yields 50 waves. Every strike waits strikeSpeed × leapDelay.
        /// </summary>
        private IEnumerator FireLeapLightning(bool isPlus)
        {
            Transform arenaCenter = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter;
            List<RoR2.Navigation.NodeGraph.NodeIndex> possibleLightningNodes = new List<RoR2.Navigation.NodeGraph.NodeIndex>();
            List<Vector3> possibleLightningPositions = new List<Vector3>();
            if (!RoR2.SceneInfo.instance || !RoR2.SceneInfo.instance.groundNodes)
            {
                UnityEngine.Debug.LogWarning("No ground nodes available");
                yield break;
            }

            float maxRange = isPlus ? 75 : 100;
            int min = Configs.leapMin;
            // The extra 1 makes leapMax reachable, since RandomRangeInt excludes its upper bound.
            int max = Configs.leapMax + 1;
            RoR2.Navigation.NodeGraph nodeGraph = RoR2.SceneInfo.instance.groundNodes;
            possibleLightningNodes = nodeGraph.FindNodesInRange(arenaCenter.position, 15, maxRange, RoR2.HullMask.Human);
            foreach (RoR2.Navigation.NodeGraph.NodeIndex index in possibleLightningNodes)
            {
                if (nodeGraph.GetNodePosition(index, out Vector3 pos))
                {
                    possibleLightningPositions.Add(pos);
                }
            }
            float delay = strikeSpeed * Configs.leapDelay;
            float timeBetweenLightning = delay / 25;
            // Hard mode multiplies the frequency by thunderLeapLightningMult and the plus version
            // divides the spacing again by leapPlusMult, both making waves come faster and the
            // cascade contain more of them.
            timeBetweenLightning /= Main.hardMode ? Configs.leapFrequency * Configs.thunderLeapLightningMult : Configs.leapFrequency;
            if (isPlus)
            {
                timeBetweenLightning /= Configs.leapPlusMult;
            }
            int count = (int)Math.Floor(Configs.leapDuration / timeBetweenLightning);
            for (int i = 0; i < count; i++)
            {
                int strikeCount = UnityEngine.Random.RandomRangeInt(min, max);
                for (int j = 0; j < strikeCount; j++)
                {
                    // Each position is removed once used, so no point is struck twice. Once the
                    // nodes run out, the cascade ends.
                    if (possibleLightningPositions.Count == 0) { yield break; }
                    int randIndex = UnityEngine.Random.RandomRangeInt(0, possibleLightningPositions.Count);
                    Vector3 pos = possibleLightningPositions[randIndex];
                    possibleLightningPositions.RemoveAt(randIndex);
                    UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, pos, arenaCenter.rotation).GetComponent<LightningStrikeInstance>().Initialize(pos, _blastInfo, delay, true);
                }

                yield return new WaitForSeconds(timeBetweenLightning);
            }
        }

        /// <summary>
        /// In hard mode with leap patterns on, the authority adds one of two fixed patterns around
        /// the arena center before orig runs: three rings or eight spiral arms, chosen with equal
        /// chance.
        /// </summary>
        public void OnLeapExit(On.EntityStates.FalseSonBoss.LunarGazeExitLeap.orig_OnEnter orig, EntityStates.FalseSonBoss.LunarGazeExitLeap self)
        {
            Transform arenaCenter = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter;
            if (Main.hardMode && Configs.thunderLeapLightningPatterns && self.isAuthority)
            {
                //Patterns without lines
                int randPattern = UnityEngine.Random.RandomRangeInt(0, 2);
                if (randPattern == 0)
                {
                    // Rings at 25, 45 and 65 units carry 16, 27 and 38 strikes, about 9.8, 10.5
                    // and 10.7 units apart along each ring, and land at 1.5, 2 and 2.5 seconds so
                    // the pattern spreads outward.
                    for (int i = 0; i < 16; i++)
                    {
                        float angle = 22.5f * i;
                        Vector3 currentPos = new Vector3(25, 0, 0);
                        Vector3 rotatedDir = Quaternion.AngleAxis(angle, Vector3.up) * currentPos;
                        Vector3 position = arenaCenter.position + rotatedDir;
                        UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, position, arenaCenter.rotation).GetComponent<LightningStrikeInstance>().Initialize(position, _blastInfo, 1.5f, true);
                    }
                    for (int i = 0; i < 27; i++)
                    {
                        float angle = 360/27f * i;
                        Vector3 currentPos = new Vector3(45, 0, 0);
                        Vector3 rotatedDir = Quaternion.AngleAxis(angle, Vector3.up) * currentPos;
                        Vector3 position = arenaCenter.position + rotatedDir;
                        UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, position, arenaCenter.rotation).GetComponent<LightningStrikeInstance>().Initialize(position, _blastInfo, 2f, true);
                    }
                    for (int i = 0; i < 38; i++)
                    {
                        float angle = 360/38f * i;
                        Vector3 currentPos = new Vector3(65, 0, 0);
                        Vector3 rotatedDir = Quaternion.AngleAxis(angle, Vector3.up) * currentPos;
                        Vector3 position = arenaCenter.position + rotatedDir;
                        UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, position, arenaCenter.rotation).GetComponent<LightningStrikeInstance>().Initialize(position, _blastInfo, 2.5f, true);
                    }
                }
                //Lines
                if (randPattern == 1)
                {
                    // Eight arms 45 degrees apart from a random start. After the k-th strike the
                    // distance grows by 7 / (1 + 0.08k) and the angle by 3.5 × (1 + 0.08k), with
                    // delay 1.75 + 0.05k: the first three land at 8, 15 and about 21.5 units, at
                    // 0, 3.5 and about 7.3 degrees, after 1.75, 1.8 and 1.85 seconds. Strikes
                    // crowd closer and the arm curls harder until distance reaches 70.
                    float randRotation = UnityEngine.Random.Range(0, 45f);
                    for (int i = 0; i < 8; i++)
                    {
                        float currentStep = 0f;
                        float currentDistance = 8f;
                        int delayScaling = 0;
                        while (currentDistance < 70)
                        {
                            float angle = randRotation + currentStep;
                            Vector3 currentPos = new Vector3(currentDistance, 0, 0);
                            Vector3 rotatedDir = Quaternion.AngleAxis(angle, Vector3.up) * currentPos;
                            Vector3 position = arenaCenter.position + rotatedDir;
                            UnityEngine.Object.Instantiate(EntityStates.FalseSonBoss.LunarGazeExitLeap.lightningPrefab, position, arenaCenter.rotation).GetComponent<LightningStrikeInstance>().Initialize(position, _blastInfo, 1.75f + (delayScaling * 0.05f), true);
                            currentDistance += 7 / (1 + delayScaling * 0.08f);
                            currentStep += 3.5f * (1 + delayScaling * 0.08f);
                            delayScaling++;
                        }
                        randRotation += 45;
                    }

                }
            }
            orig(self);
        }
        /// <summary>
        /// Waits delay seconds and sets the animator speed; when duration is positive it waits that
        /// long more and sets the speed back to 1.
        /// </summary>
        private IEnumerator AdjustAnimationSpeed(Animator animator, float multiplier, float delay, float duration = 0)
        {
            yield return new WaitForSeconds(delay);
            if (animator != null)
            {
                animator.speed = multiplier;
            }
            if (duration > 0)
            {
                yield return new WaitForSeconds(duration);
                animator.speed = 1f;
            }
        }
        #endregion
        #region Orb
        /// <summary>
        /// Replaces OnEnter entirely. The boss is teleported to the first ground node within 3
        /// units of a point 1 below the arena center, the Weapon machine is reset and the cast's
        /// duration comes from config. There is an even chance to reverse every orb prefab's orbit,
        /// and in hard mode with shockwaves the animation is slowed and the growing warning ring
        /// appears.
        /// </summary>
        public void OnDevastatorEnter(On.EntityStates.FalseSonBoss.PrimeDevastator.orig_OnEnter orig, EntityStates.FalseSonBoss.PrimeDevastator self)
        {
            Vector3 newPos = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position;
            newPos.y += -1;
            RoR2.Navigation.NodeGraph groundNodes = RoR2.SceneInfo.instance.GetNodeGraph(RoR2.Navigation.MapNodeGroup.GraphType.Ground);
            List<RoR2.Navigation.NodeGraph.NodeIndex> centerNodes = groundNodes.FindNodesInRange(newPos, 0, 3, RoR2.HullMask.Human);
            // The node search must find at least one node; First() throws on an empty list.
            groundNodes.GetNodePosition(centerNodes.First(), out Vector3 teleportPos);

            EffectManager.SpawnEffect(meridianTeleportOutEffect, new EffectData { origin = self.transform.position }, true);
            TeleportHelper.TeleportBody(self.characterBody, teleportPos, false);
            EffectManager.SpawnEffect(meridianTeleportInEffect, new EffectData { origin = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position }, true);

            EntityStateMachine automaticWeaponMachine = EntityStateMachine.FindByCustomName(self.characterBody.gameObject, "Weapon");
            if (automaticWeaponMachine != null)
            {
                automaticWeaponMachine.SetNextStateToMain();
            }

            if (self.characterBody)
            {
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;
            }

            self.PlayAnimation("FullBody, Override", "PrimeDevastator", "PrimeDevastator.playbackRate", self.duration);
            Util.PlaySound(EntityStates.FalseSonBoss.PrimeDevastator.chargeSoundString, self.gameObject);

            self.modelTransform = self.GetModelTransform();
            ChildLocator childLocator = self.modelTransform.GetComponent<ChildLocator>();
            if (childLocator)
            {
                self.clubSlamMuzzleTransform = childLocator.FindChild("WeaponTipMuzzle");
            }

            self.originalLayer = self.gameObject.layer;

            // duration is devastatorOrbSpeed plus the slam delay, thunderShockwaveDelay in hard
            // mode with shockwaves and slamEffectDelay otherwise.
            self.duration = Configs.devastatorOrbSpeed + (Main.hardMode && Configs.thunderShockwaveEnable ? Configs.thunderShockwaveDelay : EntityStates.FalseSonBoss.PrimeDevastator.slamEffectDelay);
            float rand = UnityEngine.Random.Range(0f, 100f);
            if (rand >= 50f)
            {
                // The sign flip is written to the shared prefabs, so the direction persists into
                // later casts until flipped again; both lists must hold at least
                // devastatorOrbCount entries.
                for (int i = 0; i < Configs.devastatorOrbCount; i++)
                {
                    ProjectileOwnerOrbiter orbit = StormboundFalseSon.Modules.Projectiles.fsOrbList[i].GetComponent<ProjectileOwnerOrbiter>();
                    orbit.degreesPerSecond *= -1;

                    ProjectileOwnerOrbiter orbit2 = StormboundFalseSon.Modules.Projectiles.fsOrbList2[i].GetComponent<ProjectileOwnerOrbiter>();
                    orbit2.degreesPerSecond *= -1;
                }
            }

            if (Main.hardMode && Configs.thunderShockwaveEnable)
            {
                Animator animator = self.GetModelAnimator();
                if (animator != null)
                {
                    // The animation runs at normal speed for the first half of slamEffectDelay,
                    // then at slamEffectDelay / thunderShockwaveDelay × 0.5 until
                    // thunderShockwaveDelay, then at 1. With slamEffectDelay 2 and a shockwave
                    // delay of 4, that is normal for 1 second and 0.25 for the next 3.
                    float speedMultiplier = EntityStates.FalseSonBoss.PrimeDevastator.slamEffectDelay / Configs.thunderShockwaveDelay * 0.5f;
                    float slowDelay = EntityStates.FalseSonBoss.PrimeDevastator.slamEffectDelay * 0.5f;
                    self.characterBody.StartCoroutine(AdjustAnimationSpeed(animator, speedMultiplier, slowDelay, Configs.thunderShockwaveDelay - slowDelay));
                }

                GameObject warningParticles = UnityEngine.Object.Instantiate(shockwaveWarningParticles, RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position, Quaternion.identity);

                GameObject shockwave = UnityEngine.Object.Instantiate(StormboundHardModeController.shockwaveWarningPrefab, RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position, Quaternion.identity);
                shockwave.AddComponent<ShockwaveWarningController>();
            }

        }

        /// <summary>
        /// Replaces FixedUpdate entirely with three timed steps: the slam once the configured delay
        /// passes, then on the authority one orb every devastatorOrbSpeed / devastatorOrbCount
        /// seconds, and the exit at duration + 1 seconds. With an orb speed of 3 and 6 orbs, one
        /// orb fires every 0.5 seconds after the slam.
        /// </summary>
        public void OnDevastatorUpdate(On.EntityStates.FalseSonBoss.PrimeDevastator.orig_FixedUpdate orig, EntityStates.FalseSonBoss.PrimeDevastator self)
        {

            self.fixedAge += self.GetDeltaTime();
            // Only the flag is set here; no charge effect is spawned.
            if (!self.chargeEffectSpawned && self.fixedAge > self.duration + 1.2f)
            {
                self.chargeEffectSpawned = true;
            }
            if (!self.slamEffectSpawned && self.fixedAge > (Main.hardMode && Configs.thunderShockwaveEnable ? Configs.thunderShockwaveDelay : EntityStates.FalseSonBoss.PrimeDevastator.slamEffectDelay))
            {
                // slamEffectSpawned makes the detonation and chain happen once per cast and also
                // gates the orb spawning below.
                self.slamEffectSpawned = true;
                self.DetonateAuthority();
                self.ChainEffectToPlayers();
                if (Main.hardMode && Configs.thunderShockwaveEnable)
                {
                    StormboundHardModeController controller = self.characterBody.gameObject.GetComponent<StormboundHardModeController>();
                    if (controller != null)
                    {
                        // Queues the hard-mode controller's shockwaves, which its FixedUpdate
                        // fires one interval apart; a body without the controller gets none.
                        controller.shockwaves = Configs.thunderShockwaveCount;
                    }
                }
            }
            if (!self.orbsSpawned && self.isAuthority && self.slamEffectSpawned)
            {
                // Inside FixedUpdate Unity's Time.deltaTime returns the fixed step, so this timer
                // counts physics time.
                self.orbSpawnTimer += Time.deltaTime;
                if (self.orbSpawnTimer > Configs.devastatorOrbSpeed / Configs.devastatorOrbCount)
                {
                    self.FireDevastator("MuzzleOrb1");
                    self.orbNumber++;
                    self.orbSpawnTimer = 0f;
                }
                // orbNumber also picks the orb prefab and its offset in OnDevastatorFire, so it
                // must stay below the length of both orb lists.
                if (self.orbNumber >= Configs.devastatorOrbCount)
                {
                    self.orbsSpawned = true;
                }
            }
            if (self.fixedAge >= self.duration + 1f && self.isAuthority)
            {
                Main.StormboundSkillManager manager = self.characterBody.masterObject.GetComponent<Main.StormboundSkillManager>();
                if (manager != null)
                {
                    // On leaving, index 2 is blocked for devastatorOrbDuration and index 1 for 6
                    // seconds.
                    manager.BlockSkill(2, Configs.devastatorOrbDuration, self.skillLocator);
                    manager.BlockSkill(1, 6, self.skillLocator);
                }
                self.outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Replaces FireDevastator. On the authority it fires the orb prefab at index orbNumber,
        /// plus one from the second list in hard mode when thunderDevastatorOrbs is on, placed 9 ×
        /// (orbNumber + 1) units along world x from the boss: orbs 0, 1 and 2 start 9, 18 and 27
        /// units out. Every caller adds spread bloom.
        /// </summary>
        public void OnDevastatorFire(On.EntityStates.FalseSonBoss.PrimeDevastator.orig_FireDevastator orig, EntityStates.FalseSonBoss.PrimeDevastator self, string targetMuzzle)
        {
            self.projectileRay = self.GetAimRay();
            if (self.modelTransform)
            {
                ChildLocator childLocator = self.modelTransform.GetComponent<ChildLocator>();
                if (childLocator)
                {
                    Transform muzzleTransform = childLocator.FindChild(targetMuzzle);
                    Vector3 position = muzzleTransform.position;
                    if (muzzleTransform)
                    {
                        self.projectileRay.origin = position;
                    }
                }
            }
            float offsetValue = 9f + (self.orbNumber * 9f);
            if (self.isAuthority)
            {
                FireProjectileInfo orbInfo = default(FireProjectileInfo);
                orbInfo.projectilePrefab = StormboundFalseSon.Modules.Projectiles.fsOrbList[self.orbNumber];
                orbInfo.position = self.gameObject.transform.position + new Vector3(offsetValue, 0, 0);
                orbInfo.rotation = Quaternion.identity;
                orbInfo.owner = self.gameObject;
                orbInfo.damage = self.damageStat * Configs.devastatorOrbDamage;
                orbInfo.force = 0f;
                orbInfo.crit = Util.CheckRoll(self.critStat, self.characterBody.master);
                ProjectileManager.instance.FireProjectile(orbInfo);

                if (Main.hardMode && Configs.thunderDevastatorOrbs)
                {
                    FireProjectileInfo thunderOrbInfo = default(FireProjectileInfo);
                    thunderOrbInfo.projectilePrefab = StormboundFalseSon.Modules.Projectiles.fsOrbList2[self.orbNumber];
                    thunderOrbInfo.position = self.gameObject.transform.position + new Vector3(offsetValue, 0, 0);
                    thunderOrbInfo.rotation = Quaternion.identity;
                    thunderOrbInfo.owner = self.gameObject;
                    thunderOrbInfo.damage = self.damageStat * Configs.devastatorOrbDamage;
                    thunderOrbInfo.force = 0f;
                    thunderOrbInfo.crit = Util.CheckRoll(self.critStat, self.characterBody.master);
                    ProjectileManager.instance.FireProjectile(thunderOrbInfo);
                }
            }
            self.characterBody.AddSpreadBloom(EntityStates.FalseSonBoss.PrimeDevastator.spreadBloomValue);
        }

        /// <summary>
        /// Replaces the chain orb with a StormboundPrimeDevastatorOrb that carries the state's
        /// lightning effect and blast radius, from sourceOrigin to the target hurtbox.
        /// </summary>
        public void OnDevastatorOrb(On.EntityStates.FalseSonBoss.PrimeDevastator.orig_CreateOrbChain orig, EntityStates.FalseSonBoss.PrimeDevastator self, Vector3 sourceOrigin, HurtBox targetHurtbox)
        {
            StormboundPrimeDevastatorOrb primeDevastatorOrb = new StormboundPrimeDevastatorOrb();
            primeDevastatorOrb.origin = sourceOrigin;
            primeDevastatorOrb.target = targetHurtbox;
            primeDevastatorOrb.lightningEffectPrefab = EntityStates.FalseSonBoss.PrimeDevastator.lightningEffectPrefab;
            primeDevastatorOrb.blastRadius = EntityStates.FalseSonBoss.PrimeDevastator.blastRadius;
            primeDevastatorOrb.attacker = self.gameObject;
            OrbManager.instance.AddOrb(primeDevastatorOrb);
        }

        /// <summary>
        /// Replaces Start: a single death effect at scale 8 plays at the projectile's position, and
        /// orig Start does not run.
        /// </summary>
        public void OnDevastatorProjectileStart(On.PrimeDevastatorProjectileController.orig_Start orig, PrimeDevastatorProjectileController self)
        {
            EffectManager.SpawnEffect(EntityStates.FalseSonBoss.BrokenCrystalDeathState.deathEffectPrefab, new EffectData
            {
                origin = self.transform.position,
                scale = 8
            }, true);
        }
        /// <summary>
        /// orig is never called, so the controller's own per-frame Update does not run for any
        /// devastator projectile.
        /// </summary>
        public void OnDevastatorProjectileUpdate(On.PrimeDevastatorProjectileController.orig_Update orig, PrimeDevastatorProjectileController self)
        {

        }

        /// <summary>
        /// For devastator projectiles the orbit owner becomes the arena center instead of the
        /// firing body, and the handler unsubscribes itself from onInitialized; resetOnAcquireOwner
        /// is cleared before ResetState so the reset happens once. Other projectiles get orig.
        /// </summary>
        public void OnAcquireOwner(On.RoR2.Projectile.ProjectileOwnerOrbiter.orig_AcquireOwner orig, ProjectileOwnerOrbiter self, ProjectileController controller)
        {
            if (self.gameObject.TryGetComponent<PrimeDevastatorProjectileController>(out _))
            {
                self.ownerTransform = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter;
                controller.onInitialized -= self.AcquireOwner;
                if (self.resetOnAcquireOwner)
                {
                    self.resetOnAcquireOwner = false;
                    self.ResetState();
                }
            }
            else
            {
                orig(self, controller);
            }
        }

        /// <summary>
        /// IL edit: the first 0.5f constant in the method becomes 0.35f, then the next integer
        /// constant 4 after it becomes 6. If either match fails, an error naming the method and the
        /// failed step is logged and the rest of the method is left as it was.
        /// </summary>
        public void IL_DevastatorUpdate(ILContext il)
        {
            ILCursor cursor = new ILCursor(il);
            if (cursor.TryGotoNext(MoveType.Before, new Func<Instruction, bool>[]{ x => x.MatchLdcR4(0.5f) }))
            {
                cursor.Next.Operand = 0.35f;
                if (cursor.TryGotoNext(MoveType.Before, new Func<Instruction, bool>[] { x => x.MatchLdcI4(4)}))
                {
                    cursor.Next.Operand = 6;
                }
                else
                {
                    Log.Error(il.Method.Name + " Hook 2 failed!");
                }
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }
        #endregion

        private void OnSetupLightning(On.RoR2.LightningStrikeInstance.orig_SetupDefaultBlastInfo orig, LightningStrikeInstance self, ref BlastAttack info)
        {
            // Only strikes without an attacker, which covers every strike spawned in this file
            // with its null blast info, get their radius scaled by the lightning radius
            // multiplier, shock damage and the mod's lightning damage type. Every strike loses
            // falloff.
            if (info.attacker == null)
            {
                orig(self, ref info);

                if (info.radius > 0)
                {
                    info.radius *= Configs.lightningRadiusMult;
                }

                // The damage type is replaced outright, so nothing orig set on it survives for
                // these strikes.
                info.damageType = new DamageTypeCombo(DamageType.Shock5s, DamageTypeExtended.Generic, DamageSource.Utility);
                info.falloffModel = BlastAttack.FalloffModel.None;
                DamageAPI.AddModdedDamageType(info, Modules.DamageTypes.stormboundLightning);
            }
            else
            {
                orig(self, ref info);
                info.falloffModel = BlastAttack.FalloffModel.None;
            }
        }
        #endregion
    }
}
