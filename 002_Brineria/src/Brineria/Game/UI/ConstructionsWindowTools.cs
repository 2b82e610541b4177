/*
 * Backs a construction shop window. It sorts and categorises building entities into shop tabs with
 * names and icons, and it drives the preview of the building being placed. PreviewConstruction
 * clears any earlier preview, checks territory and placement limits, and asks BuildService to
 * start a new one. The customisation calls (decor fill, randomise, floors, rotate) then act on
 * BuildService.Active.Construction, and most of them restart a coroutine that places black-tinted
 * NPCs at the building's preview waypoints. Camera follow state lives in the static Follow
 * descriptor, which LockCameraView, UnlockCameraView and IsFollowConstruction share. The preview
 * coroutine and its spawned NPCs belong to each instance.
 */
using System;
using System.Collections.Generic;
using CityBuilder;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using JetBrains.Annotations;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.Game.Waypoints;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.UI
{
    /// <summary>
    /// Each instance owns its own preview coroutine and NPC list, but all instances share the
    /// camera follow descriptor and the black material, which are static.
    /// </summary>
    public class ConstructionsWindowTools
    {
        /// <summary>
        /// The numeric values matter: GetCategory casts a store tab ID straight to this enum, and
        /// GetCategoryName formats the value into a text key, so Energy (5) looks up "TAB_05".
        /// Renumbering a member changes both lookups.
        /// </summary>
        public enum Category : byte
        {
            None = 0,
            Living = 1,
            Business = 2,
            Industry = 3,
            Ecology = 4,
            Energy = 5,
            Seasons = 6,
            Symbols = 7,
            Wonders = 8,
            Transport = 9,
            Exclusive = 10,
            MicroBusiness = 11,
            MiniBusiness = 12,
            Broken = 13,
            Legacy = 14,
            Art = 15,
            Pets = 16,
            Decoration = 17,
        }

        public enum Layout
        {
            Main = 0,
            Customize = 1
        }

        public readonly Category[] categories;

        public ConstructionsWindowTools()
        {
            // The array reference is readonly, but its elements can still be changed.
            categories = new[] { Category.Business, Category.Industry, Category.Pets, Category.Decoration };
        }

        /// <summary>
        /// One shared descriptor serves every caller. LockCameraView points it at a construction
        /// and starts following, and UnlockCameraView clears the target and stops.
        /// </summary>
        public static readonly CameraPointViewByConstruction Follow = new CameraPointViewByConstruction
        {
            UseZoneUI = true,
            MinSize = new Vector2(0.25f, 0.25f),
            MaxSize = new Vector2(0.3f, 0.3f)
        };

        /// <summary>
        /// Returns true only if Follow is enabled and targets this same construction, a
        /// CameraControl exists, and that control currently has a follow target; every other case
        /// returns false.
        /// </summary>
        public static bool IsFollowConstruction(IPlacingBuilding construction)
        {
            if (!Follow.Enabled || Follow.Construction != construction)
            {
                return false;
            }

            var cameraControl = CameraControl.Mono;
            if (cameraControl == null)
            {
                return false;
            }

            if (!cameraControl.HasFollowTarget())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Installed as the camera's touch handler while the Customize layout is active. Every drag
        /// is forwarded with button ID -2, whichever button produced it.
        /// </summary>
        private class CustomizeCameraTouch : CameraTouch
        {
            public CustomizeCameraTouch() : base(null) { }

            public static readonly CustomizeCameraTouch Default = new CustomizeCameraTouch();

            public override void Drag(int buttonID, Vector2 delta)
            {
                base.Drag(-2, delta);
            }
        }

        /// <summary>
        /// Reports the centre of a construction's bounds. IsDynamic is true, so readers are
        /// expected to poll it. When bounds can't be found, HasValue is false and Value is the zero
        /// vector.
        /// </summary>
        public class ConstructionCenterLive : ILiveValue<Vector3>
        {
            /// <summary>
            /// This field is shared by all instances. HasValue fills it, and Value reads it
            /// straight after calling HasValue, so it always holds the bounds of the most recent
            /// query.
            /// </summary>
            protected static Bounds bounds;

            public IPlacingBuilding construction;

            object ILiveValue.Value { get { return Value; } }

            public bool IsDynamic { get { return true; } }

            public bool HasValue
            {
                get
                {
                    // GetConstructionBounds signals success with a non-negative return value.
                    return CameraControl.GetConstructionBounds(construction, out bounds) >= 0;
                }
            }

            public Vector3 Value
            {
                get
                {
                    return HasValue ? bounds.center : default(Vector3);
                }
            }
        }
        
        #region Construction Customization

        /// <summary>
        /// The running NPC preview coroutine, wrapped so it can be cancelled. It is cancelled
        /// before a replacement starts and again when the NPCs are hidden.
        /// </summary>
        private ICancelablePromise previewRoutine;

        static Material blackMaterial;

        /// <summary>
        /// Created on first access and then reused for the rest of the process. Every non-particle
        /// renderer of every preview NPC uses this one material.
        /// </summary>
        static Material BlackMaterial
        {
            get
            {
                if (blackMaterial == null)
                {
                    blackMaterial = new Material(Shader.Find("MC3D/Character/ShadyHuman"));
                    blackMaterial.color = Color.black;
                }

                return blackMaterial;
            }
        }

        /// <summary>
        /// Cancels any running preview before starting a new one, so repeated edits restart the
        /// preview instead of stacking coroutines. No autoHide flag is passed, so these NPCs stay
        /// until HidePreviewNpcs runs.
        /// </summary>
        private void PreviewAnimations(IPlacingBuilding placingBuilding)
        {
            if (previewRoutine != null)
            {
                previewRoutine.Cancel();
            }

            previewRoutine = PromiseHelpers.AsCancelable(PreviewRoutine(placingBuilding));
        }

        /// <summary>
        /// Models spawned by PreviewRoutine. HidePreviewNpcs fades, strips and destroys them, then
        /// empties the list.
        /// </summary>
        private List<GameObject> previewNpcs = new List<GameObject>();

        public void HidePreviewNpcs()
        {
            if (previewRoutine != null)
            {
                previewRoutine.Cancel();
            }

            foreach (var humanoid in previewNpcs)
            {
                // The fade runs for 0.3 seconds, and Destroy is delayed by the same 0.3 seconds so
                // the fade can finish before the object is removed.
                AlphaComponent.Begin(humanoid.gameObject, 0, 0.3f, null, false);
                // Assumes every preview model carries an NpcOutfitter; its items are removed
                // before the model is destroyed.
                var outfitter = humanoid.GetComponent<CompositeNPC.NpcOutfitter>();
                outfitter.RemoveAllItems(true);
                UnityEngine.Object.Destroy(humanoid.gameObject, 0.3f);
            }

            previewNpcs.Clear();
        }
        /// <summary>
        /// Hides the previous NPCs, waits out their 0.3 s fade, and reads the preview waypoints; a
        /// negative result ends the routine. Each waypoint that has an interaction gets a spawned
        /// NPC that is positioned, started on the interaction, blackened and faded in. Only when
        /// autoHide is true are the NPCs removed again after three seconds.
        /// </summary>
        private System.Collections.IEnumerator PreviewRoutine(IPlacingBuilding placingBuilding, bool autoHide = false)
        {
            HidePreviewNpcs();

            yield return new WaitForSeconds(0.3f);

            var actions = DynamicArray<Waypoint>.Lazy.Get();
            if (BuildingWaypoints.GetActionPreviewWaypoints(placingBuilding.PlacingWrapper, actions) < 0)
            {
                yield break;
            }

            var npcViewManager = Services.Get<NpcViewManager>();

            var black = BlackMaterial;

            foreach (var wp in actions)
            {
                // Waypoints without an interaction have nothing to act out, so they are skipped.
                if (wp.Interaction == null) continue;

                var viewSettings = npcViewManager.SpawnRequiredView(wp.Interaction, true);

                var humanoid = viewSettings.Model;

                // A spawn that produced no model is skipped, and it never enters previewNpcs.
                if (humanoid == null) continue;
                humanoid.transform.position = wp.position;
                humanoid.transform.rotation = wp.rotation;

                var npc = humanoid.GetComponent<NPCWandererBehaviour>();

                // The creature classifier from the spawned view is passed along so the interaction
                // matches the model that was spawned.
                npc.ExecuteInteraction(wp.Interaction, viewSettings.creatureClassifier);

                var rs = humanoid.GetComponentsInChildren<Renderer>();

                // Particle renderers keep their own materials so effects still render. Every other
                // renderer is switched to the shared black material.
                rs.ForEach(r =>
                {
                    if ((r is ParticleRenderer) || (r is ParticleSystemRenderer))
                    {
                        return;
                    }

                    r.material = black;
                });

                AlphaComponent.Fade(humanoid.gameObject, 0, 0.5f, 0.3f, null, false);

                previewNpcs.Add(humanoid);
            }

            // The pooled waypoint array goes back to the pool once every waypoint has been
            // handled.
            DynamicArray<Waypoint>.Lazy.Return(actions);

            if (!autoHide)
            {
                yield break;
            }

            yield return new WaitForSeconds(3);

            HidePreviewNpcs();

            // Clears the reference so a later PreviewAnimations has nothing to cancel.
            previewRoutine = null;
        }

        /// <summary>
        /// Tears down the current preview. It releases the camera, drops the forced best LOD on the
        /// icon manager, despawns the preview pet view, and disposes the active build state. It
        /// then asks the grid to recompute conflicts for the cells the preview occupied.
        /// </summary>
        public void ClearPreview()
        {
            UnlockCameraView();

            if (BuildService.Active.Construction != null && BuildService.Active.Construction.BuildingIconManager != null)
            {
                LODService.ForceBestLOD(BuildService.Active.Construction.BuildingIconManager.transform, false);
            }
            if (BuildService.Active != null && NpcCityManager.Mono != null)
            {
                NpcCityManager.Mono.DespawnView(BuildService.Active.RuntimePet);
            }
            BuildService.Active.Dispose();

            var cellManager = Services.Get<GridCellManager>();

            // Uses Unity's object-to-bool conversion, which is false for a null or destroyed
            // manager.
            if(cellManager)
            {
                cellManager.ConflictUpdate();
            }
        }


        /// <summary>
        /// Returns 0 on success, -2 when a territory requirement fails (a message is also shown at
        /// the mouse and as a notification), -3 when the city can't place more of this building,
        /// and -1 when BuildService refuses the preview. The checks run in that order, so the first
        /// failure decides the code.
        /// </summary>
        public int PreviewConstruction(BuildingEntity construction)
        {
            ClearPreview();

            // Each pet whose buildingID matches gets a new PlayerPet assigned, so if several pets
            // match, the last one wins. This happens before the territory and limit checks, so the
            // pet is set even when the preview is then refused.
            foreach (PetEntity pet in GameData.Pets)
            {
                if (pet.buildingID == construction.ID)
                {
                    PlayerPet tmp = new PlayerPet
                    {
                        petEntityID = pet.ID
                    };

                    BuildService.Active.PlayerPet = tmp;

                }
            }

            int failedTerritory;
            var player = GameService.ActivePlayer;
            var city = player.City;

            var result = 0;

            if (!city.SatisfiesTerritory(construction, out failedTerritory))
            {
                string txt = "Building require territory " + failedTerritory;
                WindowService.FlyText.EmitByMouse(txt);
                GameNotify.Display(txt);
                result = -2;
            }
            else if (!city.CanPlaceMore(construction))
            {
                result = -3;
            }
            else if (!BuildService.PreviewConstruction(construction))
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Returns -1 when TryBuildPreview fails and 0 on success. Grass under the placed cells is
        /// cleared before the attempt.
        /// </summary>
        public int BuildPreview(CurrencyType currency)
        {
            ClearConstructionGrass();

            var placing = BuildService.TryBuildPreview(currency);

            if (placing == false)
            {
                return -1;
            }

            UnlockCameraView();
            // On success the camera is released and the grass tracker is told construction is
            // complete.
            CompleteConstructionGrass();

            // Holds an EventSystemTools deactivation ticket, which the delayed promise disposes
            // after one second.
            var ticket = EventSystemTools.DeactivationTickets.Create();
            PromiseHelpers.Delay(1f).Done(ticket.Dispose);

            return 0;
        }

        /// <summary>
        /// Fills a random share of empty decor slots, taking percents as given. It refreshes
        /// highlight materials so the new decor matches, forces the best LOD on the root, and
        /// restarts the NPC preview for the changed building.
        /// </summary>
        public void FillPreviewWithDecors(float percents)
        {
            var placing = BuildService.Active.Construction;

            if (placing == null || placing.PlacingWrapper == null)
            {
                return;
            }

            var complex = placing.PlacingWrapper.complexBuilding;

            if (complex == null)
            {
                return;
            }

            complex.FillDecorsSlotsRandomly(percents, true, true);

            HighlightService.RefreshMaterials(BuildService.Active.Construction);

            LODService.ForceBestLOD(complex.rootGameObject.transform, true);

            PreviewAnimations(placing);
        }

        /// <summary>
        /// Maps a 0–100 slider value linearly onto the building's floor range. With MinFloors 2,
        /// MaxFloors 6 and 50, the result is 2 + round(4 × 0.5) = 4. Values outside 0–100 are not
        /// clamped here.
        /// </summary>
        public void SetPreviewFloors(float percents)
        {
            var placingBuilding = BuildService.Active.Construction;

            if (placingBuilding == null || placingBuilding.PlacingWrapper == null)
            {
                return;
            }

            var buildingEntity = placingBuilding.BuildingEntity;
            var settings = buildingEntity.Settings;

            var minFloors = settings.MinFloors;
            var maxFloors = settings.MaxFloors;

            var floors = minFloors + Mathf.RoundToInt((maxFloors - minFloors) * percents / 100f);

            SetPreviewFloors(floors);
        }

        /// <summary>
        /// A request for zero floors is ignored. So is any request when the wrapper reports no
        /// floor count, or when the count already matches.
        /// </summary>
        public void SetPreviewFloors(int floors)
        {
            var placing = BuildService.Active.Construction;

            if (placing == null || placing.PlacingWrapper == null)
            {
                return;
            }

            if (floors == 0)
            {
                return;
            }

            var wrapper = placing.PlacingWrapper;

            if (!wrapper.ViewFloors.HasValue || wrapper.ViewFloors.Value == floors)
            {
                return;
            }

            // Reassembly is asynchronous. Highlight refresh, camera focus and the NPC restart wait
            // until the new floors exist.
            wrapper.AssembleToQueue(floors, true, true).Done(delegate
            {
                HighlightService.RefreshMaterials(wrapper.RootGameObject);

                FocusToConstruction(wrapper.placingBuilding, 0.5f);

                PreviewAnimations(placing);
            });
        }

        /// <summary>
        /// Returns an already resolved promise, so anything chained on it continues at once.
        /// </summary>
        public IPromise FocusToConstruction(IPlacingBuilding placing, float min = 0.5f)
        {
            var cameraControl = CameraControl.Mono;
            return Defer.Resolve();
        }

        #endregion

        #region uGUI

        /// <summary>
        /// Orders nulls first, then unlocked before locked entities. Within the same lock state,
        /// entities whose next available level is -1 go last. The rest sort by ascending next
        /// available level, then Level, then VisualID. For example, an unlocked x against a locked
        /// y returns -1, so x comes first.
        /// </summary>
        public class ConstructionSort : IComparer<BuildingEntity>
        {
            public ConstructionSort() { }

            public static readonly ConstructionSort Default = new ConstructionSort();

            public int Compare(BuildingEntity x, BuildingEntity y)
            {
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                var result = 0;
                var xl = x.IsLocked();
                var yl = y.IsLocked();
                if(xl != yl)
                {
                    // A lock-state difference decides the order outright; the level comparisons
                    // below run only when both share a lock state.
                    result = xl ? 1 : -1;
                }
                else
                {
                    var xr = x.LevelOfNextAvailable();
                    var yr = y.LevelOfNextAvailable();

                    if (xr == -1 && yr != -1) return 1;
                    if (yr == -1 && xr != -1) return -1;

                    result = xr.CompareTo(yr);
                    if (result != 0)
                    {
                        return result;
                    }
                    result = x.Level.CompareTo(y.Level);
                    if (result != 0)
                    {
                        return result;
                    }
                    result = x.VisualID.CompareTo(y.VisualID);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                
                return result;
            }
        }

        public bool CanApplySliderValues = true;

        /// <summary>
        /// Reshuffles only the decor already placed, adding none, then refreshes materials and
        /// restarts the NPC preview. Unlike FillPreviewWithDecors, it does not force the LOD.
        /// </summary>
        public void RandomizePreview()
        {
            var placing = BuildService.Active.Construction;

            if (placing == null || placing.PlacingWrapper == null)
            {
                return;
            }

            var complex = placing.PlacingWrapper.complexBuilding;

            if (complex == null)
            {
                return;
            }
            
            complex.RandomizeExistingDecors(true);

            HighlightService.RefreshMaterials(BuildService.Active.Construction);

            PreviewAnimations(placing);
        }

        /// <summary>
        /// Returns 0 when no complex building is being previewed. Together with
        /// GetTotalSlotCountOfPreview, it gives the filled share of decor slots.
        /// </summary>
        public int GetSlotCountWithDecorsOfPreview()
        {
            var placing = BuildService.Active.Construction;

            if (placing == null || placing.PlacingWrapper == null || placing.PlacingWrapper.complexBuilding == null)
            {
                return 0;
            }

            return placing.PlacingWrapper.complexBuilding.GetDecorSlotCountOccupied();
        }

        public int GetTotalSlotCountOfPreview()
        {
            var placing = BuildService.Active.Construction;

            if (placing == null || placing.PlacingWrapper == null || placing.PlacingWrapper.complexBuilding == null)
            {
                return 0;
            }

            return placing.PlacingWrapper.complexBuilding.GetDecorSlotCount();
        }

        /// <summary>
        /// Rotate preview construction
        /// </summary>
        public void RotatePreview()
        {
            var editor = Services.Get<INewSceneBuildingEditor>();
            // Does nothing unless the editor exists and allows rotating the current building.
            if (editor == null || !editor.CanRotateCurrent()) return;

            var nextRotation = CalculateNextRotation();

            if (nextRotation == PlacableRotation.None)return;

            var mover = editor.BuildingMover;

            var placing = mover.PlacingBuilding;

            if (nextRotation != placing.PlacableRotation)
            {
                placing.ChangeRotation(nextRotation);

                // The rotation can finish later. The NPC preview restarts only if the same
                // building is still being placed when the ticket completes.
                mover.PlacingWrapper.rotationTicket?.Done(delegate
                {
                    if (mover.PlacingBuilding == placing)
                    {
                        PreviewAnimations(placing);
                    }
                });
            }

            // Clears grass on the currently occupied cells, even when the rotation did not change.
            ClearConstructionGrass();
        }

        public bool CanRotate()
        {
            var nextRotation = CalculateNextRotation();
            return nextRotation != PlacableRotation.None;
        }

        /// <summary>
        /// Calculate next valid rotation or None if there is none
        /// </summary>
        public PlacableRotation CalculateNextRotation()
        {
            var editor = Services.Get<INewSceneBuildingEditor>();
            if (editor == null) return PlacableRotation.None;

            var mover = editor.BuildingMover;
            if (mover == null) return PlacableRotation.None;
            if (!mover.PlacingBuilding.BuildingEntity.CanRotate) return PlacableRotation.None;

            var dummyResult = EntityMovementResult.ObjectPool.Get();
            dummyResult.SetBuilding(mover.PlacingBuilding);

            var tested = new GroupAndPredicate<IBuildingMovementResult>();
            tested.Add(GridOperations.TestAgainstPlaced);
            tested.Add(x => GridOperations.TestAgainstEditedExcept(x, mover.PlacingBuilding));

            if (mover.PlacingBuilding.BuildingEntity.RequireRoad)
            {
                tested.Add(GridOperations.TestFacingRoad);
            }

            var rotations = DynamicArray<PlacableRotation>.Lazy.Get();

            // Gathers every rotation after the current one until the cycle returns to it, so the
            // current rotation is never a candidate. If GetNext cycles A→B→C→D→A and the current
            // rotation is A, the candidates are B, C and D, with flip mode keeping only those
            // AllowInFlipMode accepts.
            var nextRotation = dummyResult.PlacableRotation.GetNext();

            do
            {
                if (
                    (!mover.PlacingBuilding.BuildingEntity.FlipRotation || nextRotation.AllowInFlipMode())
                )
                {
                    rotations.Add(nextRotation);
                }

                nextRotation = nextRotation.GetNext();

            } while (nextRotation != dummyResult.PlacableRotation);

            var valid = true;

            // Tries candidates in order at the same static point and stops at the first one where
            // the combined predicate evaluates true. An empty list leaves valid true, which yields
            // None.
            for (var i = 0; valid && i < rotations.size; ++i)
            {
                nextRotation = rotations.array[i];

                dummyResult.Move(dummyResult.StaticPoint, nextRotation);

                valid = !tested.Evaluate(dummyResult);
            }

            // After the loop, the dummy's rotation is the last candidate tried, which is the
            // accepted one when the loop stopped early.
            var result = valid ? PlacableRotation.None : dummyResult.PlacableRotation;

            DynamicArray<PlacableRotation>.Lazy.Return(rotations);

            EntityMovementResult.ObjectPool.Return(dummyResult);

            return result;
        }

        /// <summary>
        /// Passes the entity and the chosen currency on to BuildService.TryBuild.
        /// </summary>
        public void Build(BuildingEntity construction, CurrencyType currency)
        {
            if (!BuildService.TryBuild(construction, currency))
            {
            }
        }

        /// <summary>
        /// The returned predicate matches entities that are buyable and resolve to the given
        /// category through GetCategory.
        /// </summary>
        public Predicate<BuildingEntity> ConstructionsByCategory(Category category)
        {
            return x => x.AllowBuy && GetCategory(x) == category;
        }

        /// <summary>
        /// Gets shop category of given construction
        /// </summary>
        /// <param name="construction"></param>
        public Category GetCategory(BuildingEntity construction)
        {
            // Category is decided by priority. The OLD tag gives Legacy, then the DEBUG/ART tags
            // give Art. After that, a non-zero storeTabID wins: the art tab ID maps to Art, and
            // any other ID is cast to the enum, so tab 5 becomes Energy. Only a zero tab falls
            // through to the tag checks and finally the building class.
            if (construction == null) return Category.None;

            if (construction.HasTag(GameTags.OLD))
            {
                return Category.Legacy;
            }

            if (construction.HasTag(GameTags.DEBUG, GameTags.ART))
            {
                return Category.Art;
            }

            switch (construction.storeTabID)
            {
                case 0: break;
                case GameConstants.ART_TAB_ID:
                    return Category.Art;
                default:
                    return (Category)(byte)construction.storeTabID;

            }
            if (construction.HasTag(GameTags.PETS))
            {
                return Category.Pets;
            }
            if (construction.HasTag(GameTags.BROKEN))
            {
                return Category.Broken;
            }
            if (construction.HasTag(GameTags.EXCLUSIVE))
            {
                return Category.Exclusive;
            }
            if (construction.HasTag(GameTags.MICROBUSINESS))
            {
                return Category.MiniBusiness;
            }
            if (construction.HasTag(GameTags.MINIBUSINESS))
            {
                return Category.MiniBusiness;
            }
            if (construction.HasTag(GameTags.SHIP))
            {
                return Category.Transport;
            }
            if (construction.HasTag(GameTags.DECORATION))
            {
                return Category.Decoration;
            }
            return GetCategory(construction.Category);
        }


        /// <summary>
        /// Maps a building class to a shop category; any class not listed gives None.
        /// </summary>
        public Category GetCategory(BuildingClass type)
        {
            if (type == BuildingClass.Living)
            {
                return Category.Living;
            }
            if (type == BuildingClass.Business)
            {
                return Category.Business;
            }
            if (type == BuildingClass.Factory)
            {
                return Category.Industry;
            }
            if (type == BuildingClass.Recreation)
            {
                return Category.Ecology;
            }
            if (type == BuildingClass.Electricity)
            {
                return Category.Energy;
            }
            if (type == BuildingClass.Recreation)
            {
                return Category.Decoration;
            }
            return Category.None;
        }

        /// <summary>
        /// Returns the enum's underlying byte value, which is also what the tab text key is built
        /// from.
        /// </summary>
        public int GetCategoryIndex(Category category)
        {
            return (byte)category;
        }

        /// <summary>
        /// None gives "Unknown", and Micro and Mini business give fixed labels. Other categories
        /// build a key such as "TAB_03" for Industry, with Exclusive lower-cased to "tab_10". The
        /// key is looked up in TextService along with the enum name.
        /// </summary>
        public string GetCategoryName(Category category)
        {
            if (category == Category.None)
            {
                return "Unknown";
            }

            var code = string.Format("TAB_{0:00}", GetCategoryIndex(category));

            switch (category)
            {
                case Category.Exclusive:
                    code = code.ToLower();
                    break;
                case Category.MicroBusiness:
                    return "Micro";
                case Category.MiniBusiness:
                    return "Mini";
            }

            return TextService.GetText(code, category.ToString());
        }

        /// <summary>
        /// Builds a path such as "icons/shop-tabs/pets-icon" for Pets. None has no icon name and
        /// gives an empty AssetUri.
        /// </summary>
        public AssetUri GetCategoryIconUri(Category category)
        {
            var itemIcon = GetIconName(category);

            if (string.IsNullOrEmpty(itemIcon))
            {
                return new AssetUri();
            }

            return AssetUri.Parse("icons/shop-tabs/" + itemIcon);
        }

        /// <summary>
        /// Loads a sprite from Resources, for example "uGUI/icons/energy" for Electricity. Unmapped
        /// types return null, as does a missing asset.
        /// </summary>
        public Sprite GetResourceIcon(CityResourceType resourceType)
        {
            var itemIcon = GetIconName(resourceType);

            if (string.IsNullOrEmpty(itemIcon))
            {
                return null;
            }

            return Resources.Load<Sprite>("uGUI/icons/" + itemIcon);
        }

        /// <summary>
        /// Main removes the customize touch handler and releases the camera. Customize installs the
        /// handler and locks the camera on the active construction, but only when one exists;
        /// otherwise nothing changes. Without a CameraControl, neither happens.
        /// </summary>
        public void OnSetLayout(Layout value)
        {
            var cameraControl = CameraControl.Mono;

            if (cameraControl == null)
            {
                return;
            }
            switch (value)
            {
                case Layout.Main:
                    cameraControl.Touch.RemoveRedefine(CustomizeCameraTouch.Default);

                    UnlockCameraView();

                    break;
                case Layout.Customize:
                    if (BuildService.Active.Construction != null)
                    {
                        cameraControl.Touch.SubmitRedefine(CustomizeCameraTouch.Default);

                        LockCameraView(BuildService.Active.Construction);
                    }

                    break;
            }
        }

        /// <summary>
        /// Points the shared Follow descriptor at the construction with a 0.2 max time and starts
        /// following. With no CameraControl this does nothing, and Follow is left unchanged.
        /// </summary>
        public static void LockCameraView(IPlacingBuilding construction)
        {
            var cameraControl = CameraControl.Mono;

            if (cameraControl == null)
            {
                return;
            }

            Follow.Construction = construction;

            Follow.SetMaxTime(0.2f);

            cameraControl.Follow(Follow);
        }

        /// <summary>
        /// Skipped entirely while the HUD reports a tutorial, so the camera stays locked then.
        /// Otherwise it clears the Follow target and stops following.
        /// </summary>
        public static void UnlockCameraView()
        {
            if (uGUI.Windows.HUDWindow.Mono.IsTutorial)
            {
                return;
            }

            var cameraControl = CameraControl.Mono;

            if (cameraControl == null)
            {
                return;
            }

            Follow.Construction = null;

            cameraControl.Unfollow(Follow);
        }

        /// <summary>
        /// Tells the grass tracker construction is finished; this is a no-op when no tracker is
        /// registered.
        /// </summary>
        private static void CompleteConstructionGrass()
        {
            var grassTracker = Services.Get<BuildingGrassTracker>();
            if (grassTracker == null) return;

            grassTracker.ConstructionComplete();
        }

        /// <summary>
        /// Asks the grass tracker to restore construction grass, if a tracker is registered.
        /// </summary>
        private static void RestoreConstructionGrass()
        {
            var grassTracker = Services.Get<BuildingGrassTracker>();

            if (grassTracker == null) return;

            grassTracker.RestoreConstructionGrass();
        }

        /// <summary>
        /// Clears grass on the cells occupied by the building being moved. It is a no-op when the
        /// editor, the tracker, the mover's building or its movement result is missing.
        /// </summary>
        private static void ClearConstructionGrass()
        {
            var editor = Services.Get<INewSceneBuildingEditor>();
            if (editor == null) return;

            var grassTracker = Services.Get<BuildingGrassTracker>();
            if (grassTracker == null) return;

            var placing = editor.BuildingMover?.PlacingBuilding;
            if (placing?.BuildingMovementResult == null) return;

            grassTracker.ClearCells(placing.BuildingMovementResult.OccupiedCells);
        }

        /// <summary>
        /// Lower-cases the enum name and appends "-icon", so MicroBusiness becomes
        /// "microbusiness-icon". None gives an empty string, which the callers treat as having no
        /// icon.
        /// </summary>
        private static string GetIconName(Category category)
        {
            switch (category)
            {
                case Category.None:
                    return string.Empty;
            }
            return category.ToString().ToLower() + "-icon";
        }

        /// <summary>
        /// Only People, Ecology and Electricity have icons, with Electricity using "energy". Every
        /// other type gives an empty string.
        /// </summary>
        private static string GetIconName(CityResourceType resourceType)
        {
            switch (resourceType)
            {
                case CityResourceType.People:
                    return "people";
                case CityResourceType.Ecology:
                    return "ecology";
                case CityResourceType.Electricity:
                    return "energy";
            }

            return string.Empty;
        }

        #endregion
        
    }
}
