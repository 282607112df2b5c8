/*
 * Builds and runs a four-symbol code puzzle that, when solved on the Prime Meridian, sets
 * Main.hardMode and grants the thunder unlockable. Init registers the unlockable, builds networked
 * pedestal, receiver and symbol prefabs, then hooks stage start so the server places one pedestal
 * on each of four scenes, and on meridian the receiver as well. Each pedestal use cycles one slot
 * of the shared static codeInput array and sets ThunderReceiverController.updateCodes, which the
 * receiver polls to redraw its gold symbol stack. Using the receiver with all four slots filled
 * starts a timed readout that ends in ReadCode comparing codeInput with thunderCode. SpawnCodeHint
 * shows the expected code as gold symbols while hard mode is off, and plays a chat monologue once
 * it is on.
 */
using RoR2;
using RoR2.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using StormboundFalseSon.Modules;
using UnityEngine.Networking;
using EntityStates.FalseSonBoss;
using RoR2.ContentManagement;
using R2API;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Changes
{
    /// <summary>
    /// All puzzle state lives in static fields, so every pedestal, the receiver and the hint
    /// coroutine read the same prefabs, materials and code. Only Init and the creation methods are
    /// instance members. Calling Init a second time would add a second stage-start handler and a
    /// second copy of each component to the same prefab assets.
    /// </summary>
    public class HardModeUnlock
    {
        /// <summary>
        /// Loaded from the mod bundle and fitted with interaction components in
        /// CreatePedestalPrefab; it stays null until that runs, and OnStageStart instantiates it.
        /// </summary>
        public static GameObject pedestalPrefab;
        /// <summary>
        /// These initializers clone the game's artifact-compound display prefabs when the type is
        /// first initialized, before Init runs. The false argument leaves network registration to
        /// CreateCodePrefabs, which first adds a NetworkIdentity. This first set is turned to stone
        /// and shown on the pedestals, by value 1 square, 2 circle, 3 triangle, 4 diamond.
        /// </summary>
        public static GameObject squarePrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundSquareDisplay_prefab).WaitForCompletion(), "StormboundSquareCodePrefab", false);
        public static GameObject circlePrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundCircleDisplay_prefab).WaitForCompletion(), "StormboundCircleCodePrefab", false);
        public static GameObject trianglePrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundTriangleDisplay_prefab).WaitForCompletion(), "StormboundTriangleCodePrefab", false);
        public static GameObject diamondPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundDiamondDisplay_prefab).WaitForCompletion(), "StormboundDiamondCodePrefab", false);

        /// <summary>
        /// Second set, made gold and enlarged; the receiver stacks these to show the code as
        /// entered so far, and the hint coroutine uses them to display the expected code.
        /// </summary>
        public static GameObject squarePrefab2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundSquareDisplay_prefab).WaitForCompletion(), "StormboundSquareCodePrefab2", false);
        public static GameObject circlePrefab2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundCircleDisplay_prefab).WaitForCompletion(), "StormboundCircleCodePrefab2", false);
        public static GameObject trianglePrefab2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundTriangleDisplay_prefab).WaitForCompletion(), "StormboundTriangleCodePrefab2", false);
        public static GameObject diamondPrefab2 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundDiamondDisplay_prefab).WaitForCompletion(), "StormboundDiamondCodePrefab2", false);

        /// <summary>
        /// Third set, stone at receiver scale; the receiver's FixedUpdate swaps each gold symbol
        /// for its twin from this set as the entered code is read out.
        /// </summary>
        public static GameObject squarePrefab3 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundSquareDisplay_prefab).WaitForCompletion(), "StormboundSquareCodePrefab3", false);
        public static GameObject circlePrefab3 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundCircleDisplay_prefab).WaitForCompletion(), "StormboundCircleCodePrefab3", false);
        public static GameObject trianglePrefab3 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundTriangleDisplay_prefab).WaitForCompletion(), "StormboundTriangleCodePrefab3", false);
        public static GameObject diamondPrefab3 = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ArtifactCompounds.ArtifactCompoundDiamondDisplay_prefab).WaitForCompletion(), "StormboundDiamondCodePrefab3", false);

        /// <summary>
        /// Loaded synchronously when the type is initialized, so they already exist when the
        /// creation methods assign them to the prefabs.
        /// </summary>
        public static Material goldMaterial = Addressables.LoadAssetAsync<Material>(RoR2_DLC2_meridian_Assets.matPMGold_opt_mat).WaitForCompletion(); //Prime Meridian Gold Shiny
        public static Material stoneMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_limbo.matLimboTotem_mat).WaitForCompletion(); //Grey Stone
        public static Material glassMaterial = Addressables.LoadAssetAsync<Material>(RoR2_Base_moon2.matMoonbatteryGlassOverlay_mat).WaitForCompletion(); //Glass

        /// <summary>
        /// Bundle model turned into the meridian code receiver by CreateReceiverPrefab.
        /// </summary>
        public static GameObject receiverPrefab;
        /// <summary>
        /// Glass crystal that each pedestal places over its symbol spot, whether or not a symbol
        /// has been chosen yet.
        /// </summary>
        public static GameObject emptyCodePrefab;
        /// <summary>
        /// Entered code shared by every pedestal and the receiver. Index 0 to 3 follows the
        /// pedestal order lemuriantemple, habitat, goldshores, meridian; each value is 0 for an
        /// untouched slot or 1 to 4 for the chosen symbol. Because it is static, a choice made on
        /// an earlier stage is still present when the receiver is used on meridian.
        /// </summary>
        public static int[] codeInput = new int[4];
        /// <summary>
        /// Set by CreateUnlockable and granted by ReadCode when the entered code matches.
        /// </summary>
        public static UnlockableDef thunderUnlockDef;
        /// <summary>
        /// Order matters: the prefab builders assign materials and register network prefabs, and
        /// the stage hook is attached last, so OnStageStart only ever spawns prefabs that are fully
        /// built and registered.
        /// </summary>
        public void Init()
        {
            CreateUnlockable();
            CreatePedestalPrefab();
            CreateReceiverPrefab();
            CreateCodePrefabs();
            Stage.onStageStartGlobal += OnStageStart;
        }
        public void CreateUnlockable()
        {
            // Display strings for the achievement tied to thunderUnlockDef.
            LanguageAPI.Add("ACHIEVEMENT_BRALERIA_THUNDERARTIFACT_ACHIEVEMENT_NAME", "Trial of Thunder");
            LanguageAPI.Add("ACHIEVEMENT_BRALERIA_THUNDERARTIFACT_ACHIEVEMENT_DESCRIPTION", "Enter the ancient code on the Prime Meridian.");

            // The returned def is kept in thunderUnlockDef so ReadCode can grant it to every
            // participating player.
            thunderUnlockDef = Unlockables.CreateAndAddUnlockableDef("Artifacts.ArtifactOfThunder", "BRALERIA_THUNDERARTIFACT_ACHIEVEMENT",
                Assets.mainBundle.LoadAsset<Sprite>("Assets/texArtifactOfThunderEnabled.png"));
        }
        /// <summary>
        /// Turns the bundle model into a networked, interactable pedestal. Materials and components
        /// are added straight onto the loaded prefab asset, so every later instance inherits them.
        /// </summary>
        public void CreatePedestalPrefab()
        {
            LanguageAPI.Add("BRALERIA_THUNDERPEDESTAL_NAME", "Meridian Pedestal");
            LanguageAPI.Add("BRALERIA_THUNDERPEDESTAL_CONTEXT", "Activate Pedestal");
            LanguageAPI.Add("BRALERIA_THUNDERPEDESTAL_INSPECT", "One of 4 ancient pedestals, linked to some kind of pattern. Something might happen if they're alligned correctly.");

            pedestalPrefab = Assets.mainBundle.LoadAsset<GameObject>("Assets/mdlThunderPedestal.prefab");

            //Giving pillar proper texure
            MeshRenderer pillarMesh = pedestalPrefab.GetComponent<MeshRenderer>();
            if(pillarMesh != null) { pillarMesh.material = goldMaterial; }

            // Every component, the scale and the network registration sit inside this check. A
            // model without a child named Cylinder therefore keeps only its new pillar material
            // and is neither given a NetworkIdentity nor registered.
            Transform child = pedestalPrefab.transform.Find("Cylinder");
            if (child != null)
            {
                //Giving glowing cylinder proper texture
                MeshRenderer cylinderMesh = child.GetComponent<MeshRenderer>();
                if (cylinderMesh != null) { cylinderMesh.material = stoneMaterial; }

                //Net ID so we can sync clients on events
                pedestalPrefab.AddComponent<NetworkIdentity>();

                //Info on hovering over the object
                InspectDef info = ScriptableObject.CreateInstance<InspectDef>();
                // The same outlined shrine icon is used as the inspect visual here and as the ping
                // icon further down.
                info.Info = new InspectInfo
                {
                    DescriptionToken = "BRALERIA_THUNDERPEDESTAL_INSPECT",
                    TitleToken = "BRALERIA_THUNDERPEDESTAL_NAME",
                    Visual = Addressables.LoadAssetAsync<Sprite>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_MiscIcons.texShrineIconOutlined_png).WaitForCompletion()
                };
                // The provider shows this inspect info when the player looks at the pedestal.
                GenericInspectInfoProvider inspect = pedestalPrefab.AddComponent<GenericInspectInfoProvider>();
                inspect.InspectInfo = info;

                //Highlight when hovering over the object
                Highlight highlight = pedestalPrefab.AddComponent<Highlight>();
                // The outline is drawn on the Cylinder renderer, not on the gold pillar.
                highlight.pickupState = UniquePickup.none;
                highlight.targetRenderer = child.GetComponent<MeshRenderer>();
                highlight.strength = 1f;
                highlight.highlightColor = Highlight.HighlightColor.interactive;

                //Giving pedestal a locator for referencing
                EntityLocator locator = pedestalPrefab.AddComponent<EntityLocator>();
                // Points at the root itself, so lookups from the pedestal's colliders or model
                // resolve to the pedestal object.
                locator.entity = pedestalPrefab;

                //Model locator pointing at the pedestal itself
                ModelLocator model = pedestalPrefab.AddComponent<ModelLocator>();
                // The model is the root transform itself, and dontDetatchFromParent keeps it from
                // being split off into a separate object.
                model.modelTransform = pedestalPrefab.transform;
                model.modelBaseTransform = model.modelTransform;
                model.dontDetatchFromParent = true;

                //Purchase interaction so we get progress bar and a popup to let us know we can use it
                PurchaseInteraction purchase = pedestalPrefab.AddComponent<PurchaseInteraction>();
                // No cost type and zero cost make the interaction free, so onPurchase fires on
                // each completed use, and ThunderPedestalController listens to that event.
                purchase.costType = CostTypeIndex.None;
                purchase.cost = 0;
                purchase.setUnavailableOnTeleporterActivated = true;
                purchase.contextToken = "BRALERIA_THUNDERPEDESTAL_CONTEXT";
                purchase.displayNameToken = "BRALERIA_THUNDERPEDESTAL_NAME";
                InteractionProcFilter filter = pedestalPrefab.AddComponent<InteractionProcFilter>();
                // Cleared so that starting this interaction does not count as an interaction-begin
                // proc.
                filter.shouldAllowOnInteractionBeginProc = false;
                PingInfoProvider pingInfo = pedestalPrefab.AddComponent<PingInfoProvider>();
                pingInfo.pingIconOverride = Addressables.LoadAssetAsync<Sprite>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_MiscIcons.texShrineIconOutlined_png).WaitForCompletion();

                //Entity State Machine, to make custom entity states to determine activation and stuff
                pedestalPrefab.AddComponent<EntityStateMachine>();

                //Pedestal cannot be grabbed
                SpecialObjectAttributes special = pedestalPrefab.AddComponent<SpecialObjectAttributes>();
                special.grabbable = false;

                //Component to control pedestal state
                pedestalPrefab.AddComponent<ThunderPedestalController>();
                
                //Applying scaling
                pedestalPrefab.transform.localScale = new Vector3(0.75f, 1f, 0.75f);

                //Registering network ID
                PrefabAPI.RegisterNetworkPrefab(pedestalPrefab);
            }
        }

        /// <summary>
        /// Same construction as the pedestal, but applied without the child check, with
        /// ThunderReceiverController and HardModeUpdater added and a uniform 0.75 scale.
        /// </summary>
        public void CreateReceiverPrefab()
        {
            LanguageAPI.Add("BRALERIA_THUNDERRECEIVER_NAME", "Meridian Receiver");
            LanguageAPI.Add("BRALERIA_THUNDERRECEIVER_CONTEXT", "Input Code");
            LanguageAPI.Add("BRALERIA_THUNDERRECEIVER_INSPECT", "An ancient receiver on the Prime Meridian, created for an unknown purpose. Seems to be linked to 4 pedestals across the Path of the Colossus.");

            receiverPrefab = Assets.mainBundle.LoadAsset<GameObject>("Assets/mdlThunderReceiver.prefab");

            //Give Texture to Device
            MeshRenderer[] meshes = receiverPrefab.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                // Only renderers whose current material name contains that text become gold; every
                // other renderer becomes stone.
                if (mesh.material.name.Contains("EyeOfTheStormMat1"))
                {
                    mesh.material = goldMaterial;
                }
                else
                {
                    mesh.material = stoneMaterial;
                }
            }

            //Net ID so we can sync clients on events
            receiverPrefab.AddComponent<NetworkIdentity>();

            //Info on hovering over the object
            InspectDef info = ScriptableObject.CreateInstance<InspectDef>();
            info.Info = new InspectInfo
            {
                DescriptionToken = "BRALERIA_THUNDERRECEIVER_INSPECT",
                TitleToken = "BRALERIA_THUNDERRECEIVER_NAME",
                Visual = Addressables.LoadAssetAsync<Sprite>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_MiscIcons.texShrineIconOutlined_png).WaitForCompletion()
            };
            GenericInspectInfoProvider inspect = receiverPrefab.AddComponent<GenericInspectInfoProvider>();
            inspect.InspectInfo = info;

            //Highlight when hovering over the object
            Highlight highlight = receiverPrefab.AddComponent<Highlight>();
            highlight.pickupState = UniquePickup.none;
            // Targets a renderer on the root object, unlike the pedestal, which outlines its
            // Cylinder child.
            highlight.targetRenderer = receiverPrefab.GetComponent<MeshRenderer>();
            highlight.strength = 1f;
            highlight.highlightColor = Highlight.HighlightColor.interactive;

            //Giving receiver a locator for referencing
            EntityLocator locator = receiverPrefab.AddComponent<EntityLocator>();
            locator.entity = receiverPrefab;

            //Model locator pointing at the receiver itself
            ModelLocator model = receiverPrefab.AddComponent<ModelLocator>();
            model.modelTransform = receiverPrefab.transform;
            model.modelBaseTransform = model.modelTransform;
            model.dontDetatchFromParent = true;

            //Purchase interaction so we get progress bar and a popup to let us know we can use it
            PurchaseInteraction purchase = receiverPrefab.AddComponent<PurchaseInteraction>();
            purchase.costType = CostTypeIndex.None;
            purchase.cost = 0;
            purchase.setUnavailableOnTeleporterActivated = true;
            purchase.contextToken = "BRALERIA_THUNDERRECEIVER_CONTEXT";
            purchase.displayNameToken = "BRALERIA_THUNDERRECEIVER_NAME";
            InteractionProcFilter filter = receiverPrefab.AddComponent<InteractionProcFilter>();
            filter.shouldAllowOnInteractionBeginProc = false;
            PingInfoProvider pingInfo = receiverPrefab.AddComponent<PingInfoProvider>();
            pingInfo.pingIconOverride = Addressables.LoadAssetAsync<Sprite>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Common_MiscIcons.texShrineIconOutlined_png).WaitForCompletion();

            //Entity State Machine, to make custom entity states to determine activation and stuff
            filter.shouldAllowOnInteractionBeginProc = false;
            receiverPrefab.AddComponent<EntityStateMachine>();

            //Receiver cannot be grabbed
            SpecialObjectAttributes special = receiverPrefab.AddComponent<SpecialObjectAttributes>();
            special.grabbable = false;

            //Component to control receiver state
            receiverPrefab.AddComponent<ThunderReceiverController>();

            // Attached only to the receiver, not to the pedestals.
            receiverPrefab.AddComponent<HardModeUpdater>();

            //Applying scaling
            receiverPrefab.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

            //Registering network ID
            PrefabAPI.RegisterNetworkPrefab(receiverPrefab);
        }

        /// <summary>
        /// Finishes the twelve cloned symbol prefabs and the empty crystal. Each one gets its
        /// material and a NetworkIdentity, is scaled where needed, and is then registered, because
        /// the clones were created with registration deferred. Set 1 is stone, with the square at
        /// 1.2 and the diamond at 0.9; sets 2 and 3 are 2x, with the diamond at 1.4.
        /// </summary>
        public void CreateCodePrefabs()
        {
            //1st Set
            MeshRenderer[] meshes = squarePrefab.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = circlePrefab.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = trianglePrefab.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = diamondPrefab.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }

            // The NetworkIdentity has to exist before RegisterNetworkPrefab, so that
            // NetworkServer.Spawn can replicate instances to clients.
            squarePrefab.AddComponent<NetworkIdentity>();
            squarePrefab.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            PrefabAPI.RegisterNetworkPrefab(squarePrefab);

            circlePrefab.AddComponent<NetworkIdentity>();
            PrefabAPI.RegisterNetworkPrefab(circlePrefab);

            trianglePrefab.AddComponent<NetworkIdentity>();
            PrefabAPI.RegisterNetworkPrefab(trianglePrefab);

            diamondPrefab.AddComponent<NetworkIdentity>();
            diamondPrefab.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            PrefabAPI.RegisterNetworkPrefab(diamondPrefab);

            //2nd Set
            meshes = squarePrefab2.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = goldMaterial;
            }
            meshes = circlePrefab2.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = goldMaterial;
            }
            meshes = trianglePrefab2.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = goldMaterial;
            }
            meshes = diamondPrefab2.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = goldMaterial;
            }

            squarePrefab2.AddComponent<NetworkIdentity>();
            squarePrefab2.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(squarePrefab2);

            circlePrefab2.AddComponent<NetworkIdentity>();
            circlePrefab2.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(circlePrefab2);

            trianglePrefab2.AddComponent<NetworkIdentity>();
            trianglePrefab2.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(trianglePrefab2);

            diamondPrefab2.AddComponent<NetworkIdentity>();
            diamondPrefab2.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            PrefabAPI.RegisterNetworkPrefab(diamondPrefab2);

            //3rd Set
            meshes = squarePrefab3.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = circlePrefab3.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = trianglePrefab3.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }
            meshes = diamondPrefab3.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.material = stoneMaterial;
            }

            squarePrefab3.AddComponent<NetworkIdentity>();
            squarePrefab3.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(squarePrefab3);

            circlePrefab3.AddComponent<NetworkIdentity>();
            circlePrefab3.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(circlePrefab3);

            trianglePrefab3.AddComponent<NetworkIdentity>();
            trianglePrefab3.transform.localScale = new Vector3(2f, 2f, 2f);
            PrefabAPI.RegisterNetworkPrefab(trianglePrefab3);

            diamondPrefab3.AddComponent<NetworkIdentity>();
            diamondPrefab3.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            PrefabAPI.RegisterNetworkPrefab(diamondPrefab3);

            //Empty Prefab
            emptyCodePrefab = Assets.mainBundle.LoadAsset<GameObject>("Assets/mdlThunderEmptyCode.prefab");
            emptyCodePrefab.AddComponent<NetworkIdentity>();
            emptyCodePrefab.GetComponent<MeshRenderer>().material = glassMaterial;
            emptyCodePrefab.transform.localScale = new Vector3(85, 85, 85);
            PrefabAPI.RegisterNetworkPrefab(emptyCodePrefab);
        }
        /// <summary>
        /// Runs at each stage start on every peer, but SpawnPedestal acts only on the server. Each
        /// listed scene gets one pedestal at a fixed world position; meridian also gets the
        /// receiver, turned 238.5 degrees about Y. Any other scene spawns nothing.
        /// </summary>
        public void OnStageStart(Stage stage)
        {
            //Do not spawn anything if hard mode was activated
            if (Main.hardMode) { return; }

            //Spawn a pedestal on each stage of the path
            string sceneName = stage.sceneDef.cachedName;
            if(sceneName == "lemuriantemple")
            {
                SpawnPedestal(pedestalPrefab, new Vector3(-133.66f, -47.24f, -30.67f), Vector3.zero);
            }
            // Both habitat variants share one position, and in the controller they share slot 1.
            if (sceneName == "habitat" || sceneName == "habitatfall")
            {
                SpawnPedestal(pedestalPrefab, new Vector3(-1.15f, 20.57f, -173.73f), Vector3.zero);
            }
            if (sceneName == "goldshores")
            {
                SpawnPedestal(pedestalPrefab, new Vector3(-92.1f, -8.06f, -96.36f), Vector3.zero);
            }
            if (sceneName == "meridian")
            {
                SpawnPedestal(pedestalPrefab, new Vector3(-9.18f, -215.49f, 189.06f), Vector3.zero);
                SpawnPedestal(receiverPrefab, new Vector3(143.5f, 35.89f, -175.22f), new Vector3(0, 238.5f, 0));
            }
        }
        /// <summary>
        /// Used for both the pedestal and the receiver. Clients skip it, because
        /// NetworkServer.Spawn replicates the server's instance to them.
        /// </summary>
        public void SpawnPedestal(GameObject prefab, Vector3 position, Vector3 rotation)
        {
            if (NetworkServer.active)
            {
                GameObject spawn = GameObject.Instantiate(prefab, position, Quaternion.Euler(rotation));
                spawn.transform.eulerAngles = rotation;
                NetworkServer.Spawn(spawn);
            }
        }
        /// <summary>
        /// Hosts the coroutine on the meridian event trigger's MonoBehaviour, since HardModeUnlock
        /// is not a component and cannot run coroutines itself;
        /// MeridianEventTriggerInteraction.instance must be non-null when this is called.
        /// </summary>
        public static void SpawnCodeHint()
        {
            MeridianEventTriggerInteraction.instance.StartCoroutine(SpawnCodeHintCoroutine());
                
        }
        /// <summary>
        /// After a half-second pause, with hard mode off it drops four gold symbols one second
        /// apart; with hard mode on it broadcasts six False Son lines, separated by waits of 4, 6,
        /// 5, 3.5 and 3.5 seconds. The symbols go through NetworkServer.Spawn, which acts only on
        /// an active server.
        /// </summary>
        public static IEnumerator SpawnCodeHintCoroutine()
        {
            yield return new WaitForSeconds(0.5f);
            //If in True Colossus
            if (!Main.hardMode)
            {
                Vector3 pos = new Vector3(132.04f, 147.43f, -168.52f);
                // Worked heights: base y 147.43 becomes 160.43, and each later step lowers it by
                // 3, giving 157.43, 154.43 and 151.43, the same 3-unit spacing the receiver uses
                // for its stack.
                pos.y += 13;
                Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                m.baseToken = "<style=cWorldEvent>An ancient code reveals itself...</style>";
                Chat.SendBroadcastChat(m);

                // From top to bottom the symbols are triangle, circle, diamond, circle, which
                // under the 1 square, 2 circle, 3 triangle, 4 diamond mapping equals thunderCode
                // {3, 2, 4, 2}.
                GameObject code1 = GameObject.Instantiate(trianglePrefab2, pos, Quaternion.identity);
                NetworkServer.Spawn(code1);
                // With the last argument true, the burst is also sent to clients.
                EffectManager.SpawnEffect(BrokenCrystalDeathState.deathEffectPrefab, new EffectData { origin = pos, scale = 8 }, true);

                yield return new WaitForSeconds(1f);
                pos.y -= 3;

                GameObject code2 = GameObject.Instantiate(circlePrefab2, pos, Quaternion.identity);
                NetworkServer.Spawn(code2);
                EffectManager.SpawnEffect(BrokenCrystalDeathState.deathEffectPrefab, new EffectData { origin = pos, scale = 8 }, true);

                yield return new WaitForSeconds(1f);
                pos.y -= 3;

                GameObject code3 = GameObject.Instantiate(diamondPrefab2, pos, Quaternion.identity);
                NetworkServer.Spawn(code3);
                EffectManager.SpawnEffect(BrokenCrystalDeathState.deathEffectPrefab, new EffectData { origin = pos, scale = 8 }, true);

                yield return new WaitForSeconds(1f);
                pos.y -= 3;

                GameObject code4 = GameObject.Instantiate(circlePrefab2, pos, Quaternion.identity);
                NetworkServer.Spawn(code4);
                EffectManager.SpawnEffect(BrokenCrystalDeathState.deathEffectPrefab, new EffectData { origin = pos, scale = 8 }, true);

            }
            //If in False Son
            else
            {
                Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: I can see it all so clearly now...</color></size>";
                Chat.SendBroadcastChat(m);
                yield return new WaitForSeconds(4f);

                m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: My heart was made from a golden seed of hope, forged into an idolized image of protection, and pierced by a vengeful god of design.</color></size>";
                Chat.SendBroadcastChat(m);
                yield return new WaitForSeconds(6f);

                m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: Born to be a daughter, worshipped to be a savior, and corrupted to be a destroyer.</color></size>";
                Chat.SendBroadcastChat(m);
                yield return new WaitForSeconds(5f);

                m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: But I reject these predeterminations, for I am nothing but myself.</color></size>";
                Chat.SendBroadcastChat(m);
                yield return new WaitForSeconds(3.5f);

                m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: Those who came before me do not define me, and they cannot control me.</color></size>";
                Chat.SendBroadcastChat(m);
                yield return new WaitForSeconds(3.5f);

                m = new Chat.SimpleChatMessage();
                m.baseToken = "<color=#73ffab><size=120%>False Son: I choose to be their False Son, the eye of my own storm, and I shall protect those that need me.</color></size>";
                Chat.SendBroadcastChat(m);
            }
        }
        /// <summary>
        /// Drives one placed pedestal. It owns the glass crystal and the current symbol above its
        /// Spot Light child, maps its scene to a slot in codeInput, and cycles that slot on each
        /// use, with a 0.75 second cooldown.
        /// </summary>
        public class ThunderPedestalController : MonoBehaviour
        {
            public PurchaseInteraction purchaseInteraction;
            /// <summary>
            /// Stone symbol currently shown for this slot; null until the slot has a value.
            /// </summary>
            public GameObject codeObject;
            public GameObject crystalObject;
            /// <summary>
            /// Slot in codeInput, chosen in Start from the scene name; it stays 0 on any scene not
            /// listed.
            /// </summary>
            public int pedestalIndex;
            /// <summary>
            /// Seconds left before the interaction is enabled again; 0 or less means no cooldown is
            /// running.
            /// </summary>
            public float refresh;
            private void Start()
            {
                // Looked up in Start because the prefab builder adds the component without filling
                // this field.
                purchaseInteraction = gameObject.GetComponent<PurchaseInteraction>();
                // ActivatePedestal runs each time the free purchase completes.
                purchaseInteraction.onPurchase.AddListener(ActivatePedestal);

                // Requires a child named Spot Light; the crystal and the symbols sit 2 units above
                // it.
                Vector3 spawnPosition = transform.FindChild("Spot Light").position;
                spawnPosition.y += 2f;
                // Only the server spawns the crystal and the symbol; clients receive them.
                if (NetworkServer.active)
                {
                    crystalObject = GameObject.Instantiate(emptyCodePrefab, spawnPosition, transform.rotation);
                    NetworkServer.Spawn(crystalObject);
                }

                //Decide Args
                string sceneName = SceneInfo.instance.sceneDef.cachedName;
                // These are separate checks, so only the matching scene sets a value, and both
                // habitat variants map to slot 1.
                if (sceneName == "lemuriantemple") { pedestalIndex = 0; }
                if (sceneName == "habitat" || sceneName == "habitatfall") { pedestalIndex = 1; }
                if (sceneName == "goldshores") { pedestalIndex = 2; }
                if (sceneName == "meridian") { pedestalIndex = 3; }

                if (NetworkServer.active)
                {
                    // Shows the symbol for a slot that already has a value, for example from an
                    // earlier visit to this scene; a slot of 0 shows nothing.
                    UpdateCodeObject();
                }

                // The On hook is static and global, so each pedestal adds its own handler, and
                // OnDestroy has to remove it again.
                On.EntityStates.MeridianEvent.Phase1.OnEnter += OnStartFight;
            }
            /// <summary>
            /// Calls the original Phase1 entry first, then on the server removes the symbol, the
            /// crystal and the pedestal itself, so the puzzle disappears once the meridian fight
            /// starts.
            /// </summary>
            public void OnStartFight(On.EntityStates.MeridianEvent.Phase1.orig_OnEnter orig, EntityStates.MeridianEvent.Phase1 self)
            {
                orig(self);
                if (NetworkServer.active && gameObject != null)
                {
                    if (codeObject != null)
                    {
                        NetworkServer.Destroy(codeObject);
                    }
                    if(crystalObject != null)
                    {
                        NetworkServer.Destroy(crystalObject);
                    }
                    NetworkServer.Destroy(gameObject);
                }
            }
            /// <summary>
            /// Unhooks so that the global Phase1 hook does not keep calling into a destroyed
            /// pedestal.
            /// </summary>
            public void OnDestroy()
            {
                On.EntityStates.MeridianEvent.Phase1.OnEnter -= OnStartFight;
            }
            /// <summary>
            /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the cooldown
            /// counts down in game time and enables the interaction once, on the step where it
            /// crosses zero.
            /// </summary>
            public void FixedUpdate()
            {
                if(refresh > 0f)
                {
                    refresh -= Time.deltaTime;
                    if(refresh <= 0f)
                    {
                        purchaseInteraction.SetAvailable(true);
                    }
                }
            }
            public void ActivatePedestal(Interactor interactor)
            {
                // Once the receiver starts its readout, this static flag freezes every pedestal,
                // so the code cannot change midway.
                if (ThunderReceiverController.activated) { return; }
                EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ShrineUseEffect"), new EffectData
                {
                    origin = base.transform.position,
                    rotation = Quaternion.identity,
                    scale = 0.5f,
                    color = new Color(1f, 1f, 1f, 0f)
                }, true);
                // Only the first use of a slot is announced; later uses cycle the symbol without a
                // message.
                if (codeInput[pedestalIndex] == 0)
                {
                    string level;
                    switch (pedestalIndex)
                    {
                        case 0:
                            level = "first";
                            break;
                        case 1:
                            level = "second";
                            break;
                        case 2:
                            level = "third";
                            break;
                        case 3:
                            level = "final";
                            break;
                        default:
                            level = "";
                            break;
                    }
                    Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                    m.baseToken = string.Format("<style=cWorldEvent>The {0} piece of an ancient code shifts into place...</style>", level);
                    Chat.SendBroadcastChat(m);
                }
                
                // Cycle trace: 0 becomes 1, then 2, 3 and 4, and a fifth use gives 5, which wraps
                // to 1. After the first use, a slot is never 0 again.
                codeInput[pedestalIndex] += 1;
                if(codeInput[pedestalIndex] > 4){ codeInput[pedestalIndex] = 1; }
                // Replaces this pedestal's own symbol, then flags the receiver so that its next
                // fixed step redraws the gold stack.
                UpdateCodeObject();
                ThunderReceiverController.updateCodes = true;

                Log.Message(codeInput[0] + " " + codeInput[1] + " " + codeInput[2] + " " + codeInput[3]);

                // Keeping the pedestal disabled until the cooldown ends stops rapid repeated uses
                // from skipping symbols.
                purchaseInteraction.SetAvailable(false);
                refresh = 0.75f;
            }
            /// <summary>
            /// Shows the stone set-1 symbol for the slot's current value. For 0, or any value
            /// outside 1 to 4, nothing changes, and the old symbol stays in place.
            /// </summary>
            public void UpdateCodeObject()
            {
                GameObject code = null;
                Vector3 newPosition = transform.FindChild("Spot Light").position;
                newPosition.y += 2f;
                switch (codeInput[pedestalIndex])
                {
                    case 1:
                        code = squarePrefab;
                        break;
                    case 2:
                        code = circlePrefab;
                        break;
                    case 3:
                        code = trianglePrefab;
                        break;
                    case 4:
                        code = diamondPrefab;
                        break;
                }
                if (code != null)
                {
                    // The previous symbol is destroyed only when a new one replaces it.
                    if(codeObject != null)
                    {
                        NetworkServer.Destroy(codeObject);
                    }

                    EffectData effectData = new EffectData
                    {
                        origin = newPosition,
                        scale = 0.25f,
                        rootObject = gameObject
                    };
                    // The burst plays at the symbol spot, with rootObject tying it to this
                    // pedestal.
                    EffectManager.SpawnEffect(CoreChanges.devastatorEffect, effectData, true);


                    codeObject = UnityEngine.Object.Instantiate(code, newPosition, transform.rotation);
                    NetworkServer.Spawn(codeObject);
                }
                
            }
        }
        //Stormbound Controller
        public class ThunderReceiverController : MonoBehaviour
        {
            /// <summary>
            /// Looked up in Start, as on the pedestal, because the prefab builder does not fill it.
            /// </summary>
            public PurchaseInteraction purchaseInteraction;
            /// <summary>
            /// Serves two uses: the 0.75 second cooldown after a rejected attempt while idle, and
            /// the one-second gap between reveals during the readout.
            /// </summary>
            public float refresh;
            /// <summary>
            /// One-second pause after the last reveal, before ReadCode runs.
            /// </summary>
            public float finalDelay;
            /// <summary>
            /// These flags are static, so pedestals on other objects can read and set them. Start
            /// resets activated each time a receiver spawns, and so does the start of each run.
            /// </summary>
            public static bool activated;
            /// <summary>
            /// Set by any pedestal use and cleared by UpdateCodeObjects; checked on each fixed step
            /// while no readout is running.
            /// </summary>
            public static bool updateCodes;
            /// <summary>
            /// The receiver's symbols, indexed like codeInput; an entry stays null while its slot
            /// is unset.
            /// </summary>
            public GameObject[] codeObjects = new GameObject[4];
            /// <summary>
            /// Countdown of slots still to reveal. It is set to 4 on activation and decreased
            /// before each reveal, so it indexes 3, 2, 1 and 0 in turn.
            /// </summary>
            public int currentCode;
            /// <summary>
            /// Expected code, compared slot by slot in ReadCode, using the same 1 to 4 symbol
            /// values as codeInput.
            /// </summary>
            private static int[] thunderCode = new int[] { 3, 2, 4, 2 };
            private void Start()
            {
                purchaseInteraction = gameObject.GetComponent<PurchaseInteraction>();
                purchaseInteraction.onPurchase.AddListener(ActivateReceiver);
                activated = false;
                if (NetworkServer.active)
                {
                    // Builds the gold stack from whatever codeInput already holds, so slots set on
                    // earlier stages appear at once.
                    UpdateCodeObjects();
                }

                On.EntityStates.MeridianEvent.Phase1.OnEnter += OnStartFight;
            }
            /// <summary>
            /// When the meridian fight begins, removes every symbol in codeObjects, gold or
            /// revealed, and then the receiver itself.
            /// </summary>
            public void OnStartFight(On.EntityStates.MeridianEvent.Phase1.orig_OnEnter orig, EntityStates.MeridianEvent.Phase1 self)
            {
                orig(self);
                if (NetworkServer.active && gameObject != null)
                {
                    foreach(GameObject code in codeObjects)
                    {
                        if(code != null)
                        {
                            NetworkServer.Destroy(code);
                        }
                    }
                    NetworkServer.Destroy(gameObject);
                }
            }
            public void OnDestroy()
            {
                On.EntityStates.MeridianEvent.Phase1.OnEnter -= OnStartFight;
            }
            /// <summary>
            /// Two modes, chosen by the static activated flag. During the readout, each time
            /// refresh runs out it reveals the next slot from the bottom up and resets refresh to
            /// 1; after slot 0 it waits finalDelay and then calls ReadCode. While idle, it redraws
            /// the stack when asked and runs the rejection cooldown.
            /// </summary>
            public void FixedUpdate()
            {
                if (activated){
                    if(currentCode > 0)
                    {
                        if(refresh <= 0f)
                        {
                            // Trace, starting with refresh at 0 or less: the first step reveals
                            // slot 3 at once, slots 2, 1 and 0 follow about one second apart, and
                            // ReadCode runs about a second after slot 0, roughly four seconds in
                            // all.
                            currentCode--;
                            refresh = 1f;

                            //Effect
                            if (codeObjects[currentCode] != null)
                            {
                                // Sound and burst play only when a gold symbol exists for this
                                // slot.
                                Util.PlaySound("Play_UI_shrineActivate", codeObjects[currentCode]);

                                EffectManager.SpawnEffect(BrokenCrystalDeathState.deathEffectPrefab, new EffectData { origin = codeObjects[currentCode].transform.position, scale = 8 }, true);

                                Vector3 spawnPosition = codeObjects[currentCode].transform.position;
                                NetworkServer.Destroy(codeObjects[currentCode]);
                                GameObject code = null;
                                // Swaps the gold symbol for its stone set-3 twin at the same spot;
                                // a value outside 1 to 4 leaves the slot empty after the destroy.
                                switch (codeInput[currentCode])
                                {
                                    case 1:
                                        code = squarePrefab3;
                                        break;
                                    case 2:
                                        code = circlePrefab3;
                                        break;
                                    case 3:
                                        code = trianglePrefab3;
                                        break;
                                    case 4:
                                        code = diamondPrefab3;
                                        break;
                                }
                                if (code != null)
                                {
                                    codeObjects[currentCode] = UnityEngine.Object.Instantiate(code, spawnPosition, transform.rotation);
                                    NetworkServer.Spawn(codeObjects[currentCode]);
                                }
                            }
                            // The final pause is armed only after the last slot; until then
                            // finalDelay stays 0, so the branch below does nothing.
                            if(currentCode == 0)
                            {
                                finalDelay = 1f;
                            }
                        }
                        else
                        {
                            refresh -= Time.fixedDeltaTime;
                        }
                    }
                    else
                    {
                        if(finalDelay > 0f)
                        {
                            finalDelay -= Time.fixedDeltaTime;
                            if(finalDelay <= 0f)
                            {
                                // Runs once: afterwards finalDelay is 0 or less and activated
                                // stays true, so neither branch acts again for this receiver.
                                ReadCode();
                            }
                        }
                    }
                }
                else
                {
                    if (updateCodes)
                    {
                        UpdateCodeObjects();
                    }
                    // Same cooldown as the pedestal, ending with the interaction enabled again.
                    if (refresh > 0f)
                    {
                        refresh -= Time.deltaTime;
                        if (refresh <= 0f)
                        {
                            purchaseInteraction.SetAvailable(true);
                        }
                    }
                }
            }
            /// <summary>
            /// Counts unset slots. If any are missing, it rejects the attempt and starts the
            /// cooldown. Otherwise it announces the code, keeps the interaction disabled, and
            /// starts the readout by setting currentCode to 4 and activated to true.
            /// </summary>
            public void ActivateReceiver(Interactor interactor)
            {
                int missingInput = 0;
                foreach(int input in codeInput)
                {
                    if(input == 0) { missingInput += 1; }
                }
                if (missingInput > 0)
                {
                    EffectManager.SpawnEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ShrineUseEffect"), new EffectData
                    {
                        origin = base.transform.position,
                        rotation = Quaternion.identity,
                        scale = 0.5f,
                        color = new Color(1f, 1f, 1f, 0f)
                    }, true);

                    Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                    // Example: codeInput {2, 0, 0, 1} gives missingInput 2, and the message asks
                    // for 2 more pieces.
                    m.baseToken = string.Format("<style=cWorldEvent>The Meridian rejects your incomplete code... {0} more pieces are required.</style>", missingInput);
                    Chat.SendBroadcastChat(m);
                    purchaseInteraction.SetAvailable(false);
                    refresh = 0.75f;
                }
                else
                {
                    Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                    m.baseToken = "<style=cWorldEvent>An ancient code has been entered...</style>";
                    Chat.SendBroadcastChat(m);

                    Log.Message(codeInput[0] + " " + codeInput[1] + " " + codeInput[2] + " " + codeInput[3]);
                    // The readout branch of FixedUpdate never enables the interaction again, so it
                    // stays off after a complete entry.
                    purchaseInteraction.SetAvailable(false);
                    currentCode = 4;
                    // Setting this static flag also blocks every pedestal, through the early
                    // return in ActivatePedestal.
                    activated = true;
                }

            }
            /// <summary>
            /// Rebuilds the gold stack from codeInput while no readout is running. Slot i sits 15 -
            /// 3i above the Particle System child, so slot 0 is highest at +15 and slot 3 lowest at
            /// +6. An unset slot spawns nothing and keeps any earlier object.
            /// </summary>
            public void UpdateCodeObjects()
            {
                // Cleared first, so one redraw covers every pedestal use made since the last step.
                updateCodes = false;
                if (!activated)
                {
                    for(int i = 0; i < 4; i++)
                    {
                        GameObject code = null;
                        Vector3 spawnPosition = transform.FindChild("Particle System").position;
                        spawnPosition.y += 15f - (3f * i);

                        switch (codeInput[i])
                        {
                            case 1:
                                code = squarePrefab2;
                                break;
                            case 2:
                                code = circlePrefab2;
                                break;
                            case 3:
                                code = trianglePrefab2;
                                break;
                            case 4:
                                code = diamondPrefab2;
                                break;
                        }
                        if (code != null)
                        {
                            if(codeObjects[i] != null)
                            {
                                // The old gold symbol is removed only when this slot has a
                                // replacement.
                                Destroy(codeObjects[i]);
                            }

                            codeObjects[i] = UnityEngine.Object.Instantiate(code, spawnPosition, transform.rotation);
                            NetworkServer.Spawn(codeObjects[i]);
                        }
                    }
                    
                }
            }
            /// <summary>
            /// Checks all four slots against thunderCode. On a match it turns on hard mode, grants
            /// the unlock, plays a large knockback burst and stops the receiver's particles; on a
            /// mismatch it only stops the particles and reports failure. In both cases activated
            /// stays true, so this receiver cannot take the code again.
            /// </summary>
            public void ReadCode()
            {
                bool isCorrect = true;
                for(int i = 0; i < codeInput.Length; i++)
                {
                    // The loop checks every slot without stopping early; any single difference
                    // makes the result false.
                    if(codeInput[i] != thunderCode[i])
                    {
                        isCorrect = false;
                    }
                }
                if (isCorrect)
                {
                    // With hardMode set, OnStageStart spawns no further pedestals, and
                    // SpawnCodeHintCoroutine takes its monologue branch.
                    Main.hardMode = true;

                    //Unlocking Achievement
                    Run.instance.GrantUnlockToAllParticipatingPlayers(thunderUnlockDef);


                    //Create knockback effect if it does not exist
                    if (Main.StormboundKnockbackManager.explosionPrefab == null)
                    {
                        // Created on first use and stored on the shared knockback manager, so
                        // later calls reuse the same clone; applyScale lets the scale of 15 below
                        // take effect.
                        Main.StormboundKnockbackManager.explosionPrefab = PrefabAPI.InstantiateClone(LunarRain.rainCrashEffectPrefab, "StormboundKnockbackPulseFX");
                        Main.StormboundKnockbackManager.explosionPrefab.GetComponent<EffectComponent>().applyScale = true;
                    }
                    EffectData effectData = new EffectData
                    {
                        origin = transform.FindChild("Particle System").position,
                        scale = 15f
                    };
                    EffectManager.SpawnEffect(Main.StormboundKnockbackManager.explosionPrefab, effectData, true);


                    // Requires a child named Particle System with a ParticleSystem component, the
                    // same child UpdateCodeObjects uses for positions.
                    transform.FindChild("Particle System").GetComponent<ParticleSystem>().Stop();
                    Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                    m.baseToken = "<style=cWorldEvent>The Primordial Storm Awakens!</style>";
                    Chat.SendBroadcastChat(m);
                    
                }
                else
                {
                    transform.FindChild("Particle System").GetComponent<ParticleSystem>().Stop();
                    Chat.SimpleChatMessage m = new Chat.SimpleChatMessage();
                    m.baseToken = "<style=cWorldEvent>...but nothing happened</style>";
                    Chat.SendBroadcastChat(m);
                }
            }
        }

    }
}
