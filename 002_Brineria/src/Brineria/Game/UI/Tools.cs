/*
 * Holds UI helpers for resource shortages, tier upgrades, worker hiring, quest and territory
 * windows, work contracts and button color-burn effects, plus the UI event templates. Several
 * helpers are created lazily through a static Mono property, and others are held as fields of
 * WindowTools and ViewTools. They reach game state through static services such as GameService,
 * GameState, WindowService and QuestService. Many actions return integer codes: zero for success
 * and mostly negative values for a guard that stopped early, so callers can tell which
 * precondition failed. Several steps are deferred with Delay promises or the window queue, so
 * their effects land after the calling method has returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria.Collections;
using Brineria.Game.AI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.Game.UI;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI {
    /// <summary>
    /// Maps the generic ResourceType onto display names, icons, player values and city resources.
    /// It routes a shortage either to the bank window or to the city service.
    /// </summary>
    public class LackWindowTools {
        /// <summary>
        /// Cached instance, created on the first access of Mono and reused after that.
        /// </summary>
        private static LackWindowTools _mono;

        public static LackWindowTools Mono {
            get { return _mono ?? (_mono = new LackWindowTools()); }
        }

        /// <summary>
        /// None gives an empty string, while a value outside the enum throws instead of falling
        /// back.
        /// </summary>
        public string GetResoureName(ResourceType type) {
            switch (type) {
                case ResourceType.None:
                    return string.Empty;
                case ResourceType.Money:
                    return TextService.LackWindow.Money;
                case ResourceType.Ecology:
                    return TextService.LackWindow.Ecology;
                case ResourceType.Electricity:
                    return TextService.LackWindow.Electricity;
                case ResourceType.People:
                    return TextService.LackWindow.People;
                case ResourceType.Coins:
                    return TextService.LackWindow.CountryBucks;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Unlike GetResoureName, both None and unknown values give null rather than throwing, so
        /// callers must handle a missing icon.
        /// </summary>
        public string GetIconName(ResourceType type) {
            switch (type) {
                case ResourceType.Money:
                    return "money";
                case ResourceType.Coins:
                    return "coins";
                case ResourceType.Ecology:
                    return "ecology";
                case ResourceType.Electricity:
                    return "energy";
                case ResourceType.People:
                    return "people";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Money and Coins open the bank window and ignore count. The three city resources pass
        /// count on to CityService. None reaches the default branch and throws.
        /// </summary>
        public void Lack(ResourceType resourceType, int count) {
            var window = WindowService.BankWindow;
            switch (resourceType) {
                case ResourceType.Money:
                case ResourceType.Coins:
                    // Only Money and Coins reach this line, so anything other than Money selects
                    // the Coins tab.
                    window.TabToSelect = resourceType == ResourceType.Money ? BankTabId.Money : BankTabId.Coins;
                    window.Clenup();
                    window
                        .Open()
                        .ToFront();
                    break;
                case ResourceType.Ecology:
                case ResourceType.Electricity:
                case ResourceType.People:
                    CityService.LackCityResource(ToCityResource(resourceType), count);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A null player yields 0 for every type, the same as the None case. City-based types read
        /// through player.City.
        /// </summary>
        public int GetResourceValue(Player player, ResourceType type) {
            if (player == null) {
                return 0;
            }
            switch (type) {
                case ResourceType.None:
                    return 0;
                case ResourceType.Money:
                    return player.Money;
                case ResourceType.Coins:
                    return player.Coins;
                case ResourceType.Ecology:
                    return player.City.Ecology;
                case ResourceType.Electricity:
                    return player.City.Electricity;
                case ResourceType.People:
                    return player.City.People;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Only the three city-backed resources map to a real CityResourceType. None, Money and
        /// Coins all collapse to CityResourceType.None, which FitInEra treats as always fitting.
        /// </summary>
        public static CityResourceType ToCityResource(ResourceType resourceType) {
            switch (resourceType) {
                case ResourceType.Ecology:
                    return CityResourceType.Ecology;
                case ResourceType.Electricity:
                    return CityResourceType.Electricity;
                case ResourceType.People:
                    return CityResourceType.People;
                case ResourceType.None:
                case ResourceType.Money:
                case ResourceType.Coins:
                    return CityResourceType.None;
                default:
                    throw new ArgumentOutOfRangeException("resourceType", resourceType.ToString());
            }
        }

        /// <summary>
        /// Maps each of the three handled currency values onto the ResourceType of the same name.
        /// Any other value throws.
        /// </summary>
        public static ResourceType ToResource(CurrencyType currency) {
            switch (currency) {
                case CurrencyType.None:
                    return ResourceType.None;
                case CurrencyType.Money:
                    return ResourceType.Money;
                case CurrencyType.Coins:
                    return ResourceType.Coins;
                default:
                    throw new ArgumentOutOfRangeException("currency", currency.ToString());
            }
        }

        /// <summary>
        /// Divides by 1000 with integer truncation until the value is below 1000, adding one K per
        /// step. For example, 12500 becomes 12 and "12K", 1234567 becomes 1234 then 1 and "1KK",
        /// and 999 stays "999". Values below 1000, including negatives, are formatted unchanged
        /// with N0 grouping.
        /// </summary>
        public string PretifyValue(int value) {
            int magnitude = 0;
            while (value >= 1000) {
                value /= 1000;
                ++magnitude;
            }
            // The pooled builder is handed to LazyTextReturn, which produces the returned text
            // from it.
            var stringBuilder = StringBuilderPool.Lazy.Get();
            stringBuilder.Append(value.ToString("N0"));
            stringBuilder.Append(new string('K', magnitude));
            return ObjectPoolCollections.LazyTextReturn(stringBuilder);
        }

        /// <summary>
        /// Non-city resources skip the era check and return true. For city resources, the count is
        /// wrapped into a CityResources value and checked by the player's city.
        /// </summary>
        public bool FitInEra(Player player, ResourceType resourceType, int count) {
            var cityResource = ToCityResource(resourceType);
            if (cityResource == CityResourceType.None) {
                return true;
            }
            return player.City.FitInEra(CityResources.Create(cityResource, count), cityResource);
        }

        public enum ResourceType {
            None = 0,
            Money,
            Coins,
            Ecology,
            Electricity,
            People
        }
    }

    public class NextTierWindow {
        private static NextTierWindow _mono;
        public static NextTierWindow Mono {
            get { return _mono ?? (_mono = new NextTierWindow()); }
        }

        /// <summary>
        /// Replaces the placed construction with its next-tier construction at the same spot.
        /// Returns -1 for no window, -2 without a building manager, -3 if the current construction
        /// has no placed building, -4 if building fails, and 0 after closing the window.
        /// </summary>
        public int Confirm(INextTierWindow window) {
            if (window == null) {
                return -1;
            }

            var buildingManager = Services.Get<IBuildingManager>();
            if (buildingManager == null) {
                return -2;
            }

            var placingBuilding = buildingManager.GetByEntity(window.Data.NowConstruction);
            if (placingBuilding == null) {
                Debug.Log("Unable to find a placing building for the given PlayerBuildingEntity");
                return -3;
            }

            var constructionEntity = new PlayerBuilding(window.Data.NextConstruction.ID);
            // placingBuilding is reassigned to the new building below, and the lambda captures
            // variables rather than values. This separate copy keeps the callback pointing at the
            // old building.
            var buildingCopy = placingBuilding;
            var param = new BuildingAddingParam(constructionEntity) {
                persistant = true,
                testForPlacementConflicts = true,
                actionAfterCreating = building => {
                    // The new building takes the old one's rotation and position before the old
                    // entity is destroyed. It is then tied to the new entity, registered in the
                    // active city and given its contract. The old object is disposed last, after
                    // all its data has been read.
                    building.ChangeRotation(buildingCopy.PlacableRotation);
                    building.ChangePosition(buildingCopy.PlacementStaticPoint);
                    GameState.DestroyBuilding(buildingCopy.PlayerBuildingEntity, false);

                    building.PlayerBuildingEntity = constructionEntity;
                    GameService.ActivePlayer.City.Build(constructionEntity);
                    ContractService.InitContract(constructionEntity);
                    buildingCopy.Dispose();
                },
                ActionBeforeAdding = building => { }
            };
            // The new building's data is saved only when Build returned an object.
            placingBuilding = buildingManager.Build(param, false);
            if (placingBuilding != null) {
                placingBuilding.SaveData();

            } else {
                Debug.Log("Failed to build next tier house");
                return -4;
            }

            window.Close();
            return 0;
        }
    }

    public class NotifyWindowTools {
        public readonly NameKey32 confirmActionID = new NameKey32("confirm");
    }

    public class ProfsWindowTools {
        private static ProfsWindowTools _mono;

        public static ProfsWindowTools Mono {
            get { return _mono ?? (_mono = new ProfsWindowTools()); }
        }

        /// <summary>
        /// Returns half the summed coin price of all items, truncated. For example, prices 3 and 4
        /// sum to 7, 7 / 2f is 3.5, and the cast gives 3. A null collection costs 0.
        /// </summary>
        public int GetCoinsPrice(ItemCollectionEntity workerCollection) {
            if (workerCollection == null) {
                return 0;
            }
            return (int)(workerCollection.Items.GetSum(x => x.GetItem().CoinsPrice) / 2f);
        }

        /// <summary>
        /// Repaints the window only when the purchase succeeded, so a failed buy leaves the view as
        /// it was.
        /// </summary>
        public void BuyItem(IUIWindow window, ItemEntity item) {
            if (!GameState.Buy(item)) {
                return;
            }
            window.Repaint();
        }

        public bool CanHire(ItemCollectionEntity workerCollection) {
            return GameState.CanHire(workerCollection);
        }

        /// <summary>
        /// Points the player at where the requested item can be obtained, then shows it in the
        /// finder window. A building whose contract already produces the item is focused directly.
        /// Otherwise a finder entry decides between focusing a building, starting an offer flow, or
        /// opening the store on the construction still to be built.
        /// </summary>
        public void FindWorkerItem(ItemCollectionEntity workerCollection, ItemCount itemCount) {
            var enableItemWindow = true;
            if (GameService.Active == null ||
                GameService.Active.Player == null) {
                return;
            }
            // The flag is set before the search, so it is raised even when neither a contract nor
            // a finder entry is found.
            GameStateService.Mono.Union.SetValue(GameStateProperties.FIND_ITEM_REQUESTED, true);
            var itemContracts = GameService.Active.Player.Commerce.contracts;
            var itemEntity = itemCount.GetItem();
            // Only the first contract whose production item matches is used.
            var contract = itemContracts.FirstOrDefault(item => item.ProductionItem == itemEntity);
            if (contract != null) {
                var construction = contract.Construction;
                var buildingControl = UIBuildingControl.ByEntity(construction);
                var building = buildingControl.BuildingObject;
                building.BuildingIconManager.Focuser.Focus();
            } else {
                var finderEntry = GameState.GetFinderEntry(itemEntity);
                if (finderEntry != null) {
                    var intent = IntentService.Collection;

                    // The shared collection intent is cleared before it is filled, so no field
                    // from an earlier request survives.
                    intent.Clear();
                    intent.Collection = workerCollection;
                    intent.Item = itemCount;
                    intent.FinderEntry = finderEntry;
                    if (finderEntry.playerBuilding != null) {
                        var buildingControl = UIBuildingControl.ByEntity(finderEntry.playerBuilding);
                        var placing = buildingControl.BuildingObject;
                        // For a building still under construction, the camera first goes through
                        // its waypoints and then focuses it. If the focuser already runs a flow,
                        // the building is focused at once instead.
                        if (finderEntry.playerBuilding.IsUnderConstruction()) {
                            if (!buildingControl.Focuser.HasRunningFlow()) {
                                AITools.FocusBuildingWaypoints(finderEntry.playerBuilding).AsPromise().Done(() => {
                                    placing.BuildingIconManager.Focuser.Focus();
                                });
                            } else {
                                placing.BuildingIconManager.Focuser.Focus();
                            }
                        } else {
                            // An offer flow that is still running is focused again. Once that flow
                            // is finished or broken, a new FlowItemContractOffer for this item is
                            // created and assigned as the construction's focus.
                            var flowFindItem = placing.FlowFocusObject as FlowItemContractOffer;
                            if (!flowFindItem.IsFinishedOrBroken()) {
                                placing.BuildingIconManager.Focuser.Focus();
                            } else {
                                var flow = new FlowItemContractOffer(finderEntry.playerBuilding) {
                                    itemCount = itemCount
                                };
                                var focus = flow.uiConstructionFocus;
                                focus.AssignFlowFocus(flow);
                            }
                        }
                    } else {
                        // No building exists yet, so the finder window is skipped. After half a
                        // second, the store opens focused on the construction, with the tutorial
                        // state passed on to Focus.
                        enableItemWindow = false;
                        0.5f.Delay().Done(() => {
                            var constructionsWindow = WindowService.StoreUI;
                            constructionsWindow.FocusConstruction(finderEntry.building.ID);
                            constructionsWindow.Focus(HUDWindow.Mono.IsTutorial);
                        });
                    }
                }
            }

            if (enableItemWindow) {
                // This is also reached when nothing was found, so the finder still shows the item.
                var finderController = WindowService.FinderController;
                // The finder is only updated while its layout is at or below ProfCollection in
                // enum order. Other layouts are left untouched.
                if (finderController.Layout <= uGUIFinderController.LayoutType.ProfCollection) {
                    var data = finderController.Data;
                    data.Collection = workerCollection;
                    data.ActiveItem = itemCount;
                    // A hidden finder is switched to the ProfCollection layout and opened with a
                    // transition. A visible finder keeps its layout and only repaints its finder
                    // view.
                    if (!finderController.Visible) {
                        finderController.Layout = uGUIFinderController.LayoutType.ProfCollection;
                        finderController.FocusObject.Attach("TRANSITION");
                        finderController.Open();
                    } else {
                        finderController.Finder.Repaint(true);
                    }
                    finderController.Repaint(true);
                }
            }
        }

        /// <summary>
        /// Returns false only for a null dictionary, otherwise true whether or not a motion was
        /// added. It only adds the HireWorker blink and never removes entries, so entries from
        /// earlier calls stay unless the caller clears them.
        /// </summary>
        public bool GetMotions(IProfsWindow window, Layout activeLayout, IDictionary<ObjectID, MotionObject> motions) {
            if (motions == null) {
                return false;
            }

            //Hire worker button
            switch (activeLayout) {
                case Layout.WorkerItems:
                    var intent = IntentService.Collection;
                    // Blinks only when hiring is possible and the active collection is the one the
                    // collection intent holds, such as the one set by FindWorkerItem.
                    if (CanHire(window.ActiveCollection) &&
                        intent.Collection == window.ActiveCollection) {
                        motions[ObjectID.HireWorker] = ButtonMotion.Blink;
                    }
                    break;
            }
            return true;
        }

        public enum Layout {
            None,
            Workers,
            WorkerItems
        }

        public enum ObjectID {
            None,
            HireWorker
        }
    }

    public class QuestCompleteWindow {
        private static QuestCompleteWindow _mono;
        #region Properties
        public static QuestCompleteWindow Mono {
            get { return _mono ?? (_mono = new QuestCompleteWindow()); }
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Does nothing without an active player. Otherwise it queues a task with priority 0 and a
        /// 0.1 second delay. That task completes its queue object and then asks QuestService to
        /// assist with the next quest.
        /// </summary>
        public void ConfirmClick() {
            if (GameService.Active == null ||
                GameService.Active.Player == null) {
                return;
            }
            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject {
                Priority = 0,
                Delay = 0.1f,
                Func = x => {
                    x.Complete();
                    QuestService.NextQuestAssist();
                }
            });
        }
        #endregion
    }

    public class TerritoryContextWindowTools {
        public readonly NameKey32 unlockID = "unlock";
        public readonly NameKey32 buyID = "buy";

        /// <summary>
        /// Returns false when there is no active player; otherwise the decision is left to the
        /// city.
        /// </summary>
        public bool CanUnlockTerritory(TerritoryEntity territory) {
            var player = GameService.ActivePlayer;
            if (player == null) {
                return false;
            }
            return player.City.CanUnlockTerritory(territory, false);
        }

        /// <summary>
        /// force takes the coin-based unlock path. Returns -5 without an active player and passes
        /// any negative code from the city through unchanged. The unlock follow-up runs only on
        /// success.
        /// </summary>
        public int UnlockTerritory(TerritoryEntity territory, bool force = false) {
            var player = GameService.ActivePlayer;
            if (player == null) {
                return -5;
            }
            var result = force ? player.City.UnlockTerritoryByCoins(territory) : player.City.UnlockTerritory(territory);
            if (result < 0) {
                return result;
            }
            OnTerritoryUnlock(territory);
            return 0;
        }

        /// <summary>
        /// The quest advance runs in both branches. When the unlock flow could not be launched, the
        /// territory opening effect is played directly, so the unlock is still shown.
        /// </summary>
        private void OnTerritoryUnlock(TerritoryEntity territory) {
            FlowUnlockTerritory flow;
            var result = LaunchOpenTerritoryFlow(territory, out flow);

            if (result < 0) {
                QuestService.Advance(CityAdvanceData.OpenTerritory(territory));
                TerritoryDelimiterManager.OpenTerritoryEffect(territory);
            } else {
                QuestService.Advance(CityAdvanceData.OpenTerritory(territory));
                0.4f.Delay().Always(() => { });
            }
        }

        /// <summary>
        /// Returns -1 without an active player, -2 if the map has no matching territory, -3 if no
        /// flow could be obtained, and 0 after attaching the flow. On every failure, flow stays
        /// null.
        /// </summary>
        private int LaunchOpenTerritoryFlow(TerritoryEntity territory, out FlowUnlockTerritory flow) {
            flow = null;

            var activePlayer = GameService.ActivePlayer;
            if (activePlayer == null) {
                return -1;
            }
            var map = activePlayer.City.Map;
            var mapTerritory = map.GetTerritory(territory);
            if (mapTerritory == null) {
                return -2;
            }
            var expandWaypoint = mapTerritory.GetTerritoryExpand(true);
            flow = FlowUnlockTerritory.Get(territory, expandWaypoint);
            if (flow == null) {
                return -3;
            }
            flow.AssignToBuilding();
            return 0;
        }
    }

    public class TutorialCompleteWindowTools {
        public readonly NameKey32 continueActionID = "continue";
    }

    public static class ViewTools {
        #region Tools Members
        public static ConstructionViewTools construction;
        #endregion

        #region Class Behaviour
        /// <summary>
        /// The static constructor creates the shared construction tool before any ViewTools member
        /// is first used.
        /// </summary>
        static ViewTools() {
            construction = new ConstructionViewTools();
        }
        #endregion
    }

    public static class WindowTools {
        #region Tools Members
        /// <summary>
        /// The field initializers create each shared tool once, when WindowTools is initialized.
        /// </summary>
        public static ConstructionsWindowTools constructions = new ConstructionsWindowTools();
        public static TutorialCompleteWindowTools tutorialComplete = new TutorialCompleteWindowTools();
        public static NotifyWindowTools notify = new NotifyWindowTools();
        public static TerritoryContextWindowTools territory = new TerritoryContextWindowTools();
        #endregion
    }

    public class WorkExecutionWindowTools {
        private static WorkExecutionWindowTools _mono;
        protected static LazyService<PlayerCommerceService> lazyCommerce;

        public static WorkExecutionWindowTools Mono {
            get { return _mono ?? (_mono = new WorkExecutionWindowTools()); }
        }

        /// <summary>
        /// Returns -1 without context, -2 if the contract or construction is missing, and -10
        /// without an active player service. Otherwise it launches the contract through the
        /// commerce service, starts the construction's item contract and returns 0.
        /// </summary>
        public int OnExecuteClick(WorkExecutionWindowData context) {
            if (context == null) {
                return -1;
            }

            var contract = context.Contract;
            var construction = context.Construction;
            if (construction == null || contract == null) {
                return -2;
            }

            var service = GameService.ActivePlayerService;
            if (service == null) {
                return -10;
            }
            var result = lazyCommerce.Service.LaunchContract(contract);
            if (result != 0) {
                Debug.Log("ERROR: LaunchContract #" + result);
            }
            AITools.StartItemContract(construction);

            return 0;
        }

        /// <summary>
        /// Only the construction is required. The boost is started as a promise that is not waited
        /// on, so 0 is returned right away.
        /// </summary>
        public int OnCompleteNowClick(WorkExecutionWindowData context) {
            if (context == null) {
                return -1;
            }

            var construction = context.Construction;
            if (construction == null) {
                return -2;
            }
            AITools.BoostItemContract(construction).AsPromise();

            return 0;
        }

        /// <summary>
        /// Collects a finished contract's output. Returns -1 without context, -2 without a
        /// contract, -3 for a contract finished by boosting, -10 while the contract is incomplete,
        /// 1 if the construction has no building control, and 0 once collection is done or
        /// scheduled.
        /// </summary>
        public int OnReadyClick(WorkExecutionWindowData context) {
            if (context == null) {
                return -1;
            }

            var contract = context.Contract;
            var construction = context.Construction;
            if (contract == null) {
                return -2;
            }
            if (contract.FinishedByBoosting) {
                return -3;
            }

            if (!contract.IsComplete()) {
                return -10;
            }

            var building = UIBuildingControl.ByEntity(construction);
            if (building == null) {
                return 1;
            }
            // Uses the same pattern as FindWorkerItem: go through the building's waypoints first
            // unless a flow is already running, then collect.
            if (!building.Focuser.HasRunningFlow()) {
                AITools.FocusBuildingWaypoints(construction).AsPromise().Done(() => {
                    building.CollectMoney(false);
                });
            } else {
                building.CollectMoney(false);
            }

            return 0;
        }

        /// <summary>
        /// Waits half a second so that focus moving to another UI element is seen. If nothing holds
        /// focus by then, the flow finder window opens.
        /// </summary>
        public void OnLostFocus(WorkExecutionWindowData context) {
            if (context == null) {
                return;
            }
            0.5f.Delay().Done(() => {
                if (HasAnyFocus()) {
                    return;
                }
                AITools.OpenFlowFinderWindow();
            });
        }

        /// <summary>
        /// Counts any non-null UI focus except road placement, so placing roads does not stop the
        /// finder from opening.
        /// </summary>
        [Pure]
        private static bool HasAnyFocus() {
            return FocusService.Mono.UI.Find(x => x != null && !(x is IPlacingRoad)) != null;
        }
    }

    public class UICreationTools {
        /// <summary>
        /// Delegate handed to RequireComponent to set the effect's sensitivity to 0.75.
        /// </summary>
        private static readonly Action<uGUIMaterialColorBurnEffect> onCreateColorBurnEffect = x => {
            x.Sensetivity = 0.75f;
        };

        /// <summary>
        /// Delegate handed to RequireComponent to give the motion a 0.15 second ease-out playback
        /// and enable it.
        /// </summary>
        private static readonly Action<uGUIColorBurnMotion> onCreateColorBurnMotion = x => {
            x.Playback.Options.Duration(0.15f);
            x.Playback.Ease.EaseMode = EasingMode.EaseOut;
            x.enabled = true;
        };

        public static readonly string BLINK = "BLINK";

        /// <summary>
        /// Sets up each component's GameObject in turn, with both effects active.
        /// </summary>
        public static void SetupButtonsWithColorBurn(params Component[] buttons) {
            for (var i = 0; i < buttons.Length; i++) {
                SetupButtonWithColorBurn(buttons[i].TryGameObject());
            }
        }

        /// <summary>
        /// A null button is ignored. Both components are required on the button, and isActive
        /// toggles both, so false keeps them attached but disabled.
        /// </summary>
        public static void SetupButtonWithColorBurn(GameObject button, bool isActive = true) {
            if (button == null) {
                return;
            }
            var colorBurnEffect = button.RequireComponent(onCreateColorBurnEffect);
            colorBurnEffect.enabled = isActive;

            var burnMotion = button.RequireComponent(onCreateColorBurnMotion);
            burnMotion.enabled = isActive;
        }

        /// <summary>
        /// Reuses the playback stored under BLINK, creating and storing one the first time so that
        /// later calls share it. It then becomes the motion's override, and autoPlay resumes the
        /// motion right away.
        /// </summary>
        public static void SetupColorBurnBlink(uGUIColorBurnMotion motion, bool autoPlay) {
            if (motion == null) {
                return;
            }
            var playback = motion.GetPlaybackByName(BLINK);
            if (playback == null) {
                var blinkPlayback = CreateBlinkPlayback();
                playback = blinkPlayback;
                motion.ReplacePlaybackByName(BLINK, blinkPlayback);
            }
            motion.PlaybackOverride = playback;
            if (autoPlay) {
                motion.Continue();
            }
        }

        /// <summary>
        /// Builds a ping-pong sine playback scaled by 1.5. cycles is times doubled, so times 3
        /// gives 6 cycles. The default duration is 0.5.
        /// </summary>
        public static uGUIColorBurnMotion.ColorBurnPlayback CreateBlinkPlayback(float duration = 0.5f, int times = 0) {
            var blink = new uGUIColorBurnMotion.ColorBurnPlayback {
                Ease = new SineEase {EaseMode = EasingMode.EaseInOut},
                Options = new PlaybackOptions(1f, PlayStyle.Default, true, 0) { duration = duration, style = PlayStyle.PingPong, cycles = times * 2},
                scaleFactor = 1.5f
            };
            return blink;
        }
    }
}

namespace Brineria.Game {
    /// <summary>
    /// Static fields initialize in textual order, so scope and routes must stay above the templates
    /// that call Require on them. CLOSE comes from the plain view scope, and the GRAB templates
    /// come from the "ui" route scope. Each cast throws InvalidCastException if Require returns a
    /// template of another type.
    /// </summary>
    public static class UIEvents {
        private static readonly IEventScope scope = EventScopeFactory.OfType(typeof(IView));
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(IView), "ui");
        public static readonly EventTemplate<IView> CLOSE = (EventTemplate<IView>)scope.Require("UI-CLOSE");
        public static readonly EventTemplate<IView> GRAB = (EventTemplate<IView>)routes.Require("/grab");
        public static readonly EventTemplate<IView, GameEntity> GRAB_ITEM = (EventTemplate<IView, GameEntity>)routes.Require("/grab/item");
    }
}
