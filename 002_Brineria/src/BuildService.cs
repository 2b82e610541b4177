/*
 * Runs the city-building purchase flow as static helpers around one shared ActiveBuilding
 * selection. A building is first previewed with PreviewConstruction or placed with TryBuild, which
 * fill Active.Building and Active.Construction. TryBuildPreview or BuildActive then call Build,
 * which pays through Buy, commits the construction to the scene editor, advances quests and drops,
 * and either starts a timed construction contract or opens the building at once. When the player
 * cannot pay, a pending BuildConstructionIntent records the choice and the bank window opens.
 * OnBuild and UpdateBuildIntent then steer later purchases toward that intent, and RejectActive or
 * Active.Clear reset the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Flow;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.Finders;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

public class BuildService
{
    /// <summary>
    /// Service references cached by the lazy properties below; they start null and are filled on
    /// first access.
    /// </summary>
    protected static GridOperations                        gridTool;
    protected static IBuildingManager                      manager;
    protected static BuildingDisplayer                     displayTool;
    protected static BuildingPlacementTool                 placeTool;
    protected static ISceneBuildingEditor                  editorTool;
    /// <summary>
    /// Selection shared by every method here: set during preview or TryBuild, read by Build and
    /// Buy, and reset by Clear after a build or rejection.
    /// </summary>
    public static readonly ActiveBuilding                  Active            = new ActiveBuilding();
    /// <summary>
    /// Last construction placed by PreviewConstruction or TryBuild; Active.Clear does not reset it.
    /// </summary>
    public static    IPlacingBuilding PreviousPlacing;
    /// <summary>
    /// Maps a player building ID to an item ID; SetIntent overwrites any earlier entry for the same
    /// building.
    /// </summary>
    public static readonly Dictionary<int, int>  ItemIntents = new Dictionary<int, int>();
    #region Properties

    /// <summary>
    /// Looks the service up on first use and caches it; if the lookup yields null, the next access
    /// tries again.
    /// </summary>
    protected static GridOperations GridTool
    {
        get
        {
            if (gridTool == null) 
                gridTool = Services.Get<GridOperations>();

            return gridTool;
        }
    }

    protected static IBuildingManager Manager
    {
        get { return manager ?? (manager = Services.Get<IBuildingManager>()); }
    }

    protected static BuildingPlacementTool PlaceTool
    {
        get
        {
            if (placeTool == null)
                placeTool = Services.Get<BuildingPlacementTool>();

            return placeTool;
        }
    }

    public static ISceneBuildingEditor EditorTool
    {
        get { return editorTool ?? (editorTool = Services.Get<ISceneBuildingEditor>()); }
    }

    protected static BuildingDisplayer DisplayTool
    {
        get
        {
            if (displayTool == null)
                displayTool = Services.Get<BuildingDisplayer>();

            return displayTool;
        }
    }

    /// <summary>
    /// These three resolve on every access instead of caching, so they follow whichever player
    /// service is active at that moment.
    /// </summary>
    protected static GameState State
    {
        get { return GameState.Data; }
    }

    protected static Player Player
    {
        get { return PlayerService.Player; }
    }

    protected static PlayerService PlayerService
    {
        get { return GameService.ActivePlayerService; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// On initialisation of player we have to call this function for init constructions
    /// </summary>
    public static void InitBuildings([NotNull] IList<PlayerBuilding> constructions)
    {
        // The city is initialised with the whole list first, then each building gets its contract,
        // one per entry.
        Player.City.Init(constructions);

        foreach (PlayerBuilding playerBuilding in constructions)
        {
            ContractService.InitContract(playerBuilding);
        }
    }
    
    /// <summary>
    /// All three checks must pass: the pet's price if the building carries a pet (checked without a
    /// currency argument), the building price in the chosen currency, and the city's supply check.
    /// Free copies in storage are not counted here; TryBuildPreview and Buy check the free count
    /// separately.
    /// </summary>
    public static bool CanBuy(BuildingEntity entity, CurrencyType currency)
    {
        var reqPet = true;
        var petEnt = entity.GetPet();

        if (petEnt != null)
        {
            reqPet = Player.CanWithdraw(petEnt.Price);
        }

        return reqPet && Player.CanWithdraw(BuildingCalc.GetPrice(entity, Player, currency), currency) && CanSupply(entity);
    }
    /// <summary>
    /// False for a null entity or when no player is active; otherwise the player's level must be at
    /// least the building's level, so a level-5 player passes for a level-5 building.
    /// </summary>
    public static bool HasLevel(BuildingEntity entity)
    {
        if (entity == null)
        {
            return false;
        }

        var p = GameService.ActivePlayer;

        if (p == null)
        {
            return false;
        }

        return p.Level >= entity.Level;
    }
    /// <summary>
    /// Creates a placement preview and attaches a flow that finishes it; a true result means
    /// Active.Construction and PreviousPlacing hold the preview and the HUD shows the construction
    /// preview layout.
    /// </summary>
    public static bool PreviewConstruction(BuildingEntity entity)
    {
        if (entity == null) 
            return false;
        if (!HasLevel(entity))
            return false;

        // Active.Building is set before the placement checks, so it stays set even when a later
        // step returns false.
        Active.Building = entity;

        //На всякий случай проверяем  работу сервиса, мало ли
        if (PlaceTool == null)
        {
            Debug.LogError("UH OH, UNABLE TO FIND A PLACEMENT TOOL SERVICE");
            return false;
        }

        IPlacingBuilding construction;

        //DRAG
        if (WindowService.StoreUI.Data.DragOut)
        {
            // Drag path: the store flagged a drag, so the building is placed without a spot and
            // then moved under the cursor.
            construction = PlaceTool.PlaceBuilding(entity.ID);

            Active.Construction = construction;

            if (Active.Construction == null)
                return false;

            var screenPoint = Input.mousePosition;
            var ray = CameraControl.Mono.camera.ScreenPointToRay(screenPoint);
            RaycastHit hit;
            TerrainPhysicsLayer _;
            // The hit point of the terrain raycast becomes the preview position; the layer output
            // is discarded.
            CameraService.RaycastTerrain(ray, out hit, out _);
            construction.ChangeRotation(PlacableRotation.NorthWest);
            // Movement tweening is blocked only around this one position change; later moves tween
            // as usual.
            construction.PlacingWrapper.blockMovementTween = true;
            construction.ChangePosition(hit.point);
            construction.PlacingWrapper.blockMovementTween = false;
            var flowBuildingDragAndDropper = new FlowBuildingDragAndDropper(Active);
            flowBuildingDragAndDropper.AssignToBuilding();
            // The drag flag is consumed, so the next preview takes the click path unless the store
            // sets it again.
            WindowService.StoreUI.Data.DragOut = false;
        }
        else //CLICK
        {
            // Click path: buildings with a pet search for a spot around the scene object named
            // PET_SEARCH_CENTER, when that object exists.
            if (entity.GetPet() != null)
            {
                GameObject goPetSearchSphere = GameObject.Find("PET_SEARCH_CENTER");

                if (goPetSearchSphere != null)
                {
                    // The field is read directly here; it was filled by the PlaceTool check above,
                    // which returned early if it stayed null.
                    placeTool.ForceNextSearchAround(goPetSearchSphere.transform.position);
                }
            }

            // No free spot means no preview; Active.Construction keeps whatever it held before.
            var spot = placeTool.FindSpotForBuilding(entity);

            if (spot == null)
            {
                return false;
            }

            construction = PlaceTool.PlaceBuilding(entity.ID, spot.buildingSpot);

            Active.Construction = construction;

            if (Active.Construction == null)
                return false;

            // The click path attaches a dropper flow, where the drag path attaches a drag-and-drop
            // flow.
            var flowBuildingDropper = new FlowBuildingDropper(Active);
            flowBuildingDropper.AssignToBuilding();
        }

        PreviousPlacing             = Active.Construction;
        WindowService.HUDWindow.Layout = Brineria.Game.UI.uGUI.Windows.HUDWindow.Layout.ConstructionPreview;


        return true;
    }

    /// <summary>
    /// Commits the current preview: requires the level and a committable scene edit, then builds
    /// from a free stored copy or from the player's funds. When neither is possible it records a
    /// purchase intent, returns the HUD to the main layout and opens the bank window for the chosen
    /// currency, returning false.
    /// </summary>
    public static bool TryBuildPreview(CurrencyType currency)
    {
        BuildingEntity entity = Active.Building;

        if (!HasLevel(entity))return false;
        
        Active.Currency = currency;

        var entityEditorAdapter = Services.Get<ISceneEditorSfAdaptor>();

        if (entityEditorAdapter.CanCommit == false) return false;

            // A free count above zero lets the build go ahead without CanBuy; Buy then withdraws
            // one stored copy instead of paying.
            var within = BuildingEntityExt.GetFreeCount(entity) > 0;

            if (within == false && !BuildService.CanBuy(entity, currency))
            {
                BuildConstructionIntent intent = IntentService.BuildConstruction;
                // An intent is recorded only when none is pending, so the first unaffordable
                // choice is kept until the intent is cleared.
                if (intent.Building == null)
                {
                    intent.Building = entity;
                    intent.Currency = currency;
                    // PlayerBuilding stays null when no preview exists.
                    intent.PlayerBuilding = Active.Construction?.PlayerBuildingEntity;
                    // Position and rotation are taken from the preview so TryBuild can restore
                    // them later; without a preview both are set to null.
                    if (Active.Construction != null)
                    {
                        intent.Rotation = Active.Construction.PlacableRotation;
                        intent.Position = Active.Construction.PlacementStaticPoint;
                    }
                    else
                    {
                        intent.Position = null;
                        intent.Rotation = null;
                    }
                }

                HUDWindow.Mono.Cancel();
                WindowService.HUDWindow.Layout = Brineria.Game.UI.uGUI.Windows.HUDWindow.Layout.Main;
                // HUD focus is released only when the HUD currently holds it.
                if (FocusService.Mono.UI.Contains(WindowService.HUDWindow)) FocusService.Mono.UI.Blur(true);
                WindowService.OpenBankWindow(currency);
                return false;
            }

            WindowService.HUDWindow.Layout = Brineria.Game.UI.uGUI.Windows.HUDWindow.Layout.Main;
            return Build(entity, currency);
    }

    /// <summary>
    /// Places a new construction for the entity without searching for a spot, after checking only
    /// level and CanBuy; free stored copies are not counted here. On success it shows a
    /// notification with the building's name and ID, selects the construction's icon manager and
    /// records PreviousPlacing.
    /// </summary>
    public static bool TryBuild(BuildingEntity entity, CurrencyType currency)
    {
        if (!HasLevel(entity))
        {
            return false;
        }

        Active.Building = entity;
        Active.Currency = currency;
        
        var intent = IntentService.BuildConstruction;

            // On failure the pending intent is filled as in TryBuildPreview but without a
            // PlayerBuilding, the store closes and the bank opens.
            if (!CanBuy(entity, currency))
            {
                if (intent.Building == null)
                {
                    intent.Building = entity;
                    intent.Currency = currency;
                    if (Active.Construction != null)
                    {
                        intent.Rotation = Active.Construction.PlacableRotation;
                        intent.Position = Active.Construction.PlacementStaticPoint;
                    }
                    else
                    {
                        intent.Position = null;
                        intent.Rotation = null;
                    }
                }

                HUDWindow.Mono.Cancel();
                WindowService.HUDWindow.Layout = Brineria.Game.UI.uGUI.Windows.HUDWindow.Layout.Main;
                WindowService.StoreUI.Close(true);
                WindowService.OpenBankWindow(currency);
                return false;
            }

            var notifyText = Lang.GetText(entity.Name, entity.Name);
            notifyText += $" ({entity.ID})";
            // The notification uses float.MaxValue as its duration, so it stays until
            // ClearNotification replaces it in Build or RejectActive.
            GameNotify.Display(notifyText, float.MaxValue, "Player");

            Active.Construction = PlaceTool.PlaceBuilding(entity.ID);

            if (Active.Construction == null)
            {
                return false;
            }

            PlacingWrapper wrapper = DisplayTool.GetPlacingWrapper(Active.Construction);

            // A pending intent for the same building ID restores the rotation and position saved
            // when the purchase failed; each is applied only if it has a value.
            if (intent.Building != null &&  intent.Building.ID == entity.ID)
            {
                if (intent.Rotation.HasValue)
                {
                    wrapper.placingBuilding.ChangeRotation(intent.Rotation.Value);
                }
                
                if(intent.Position.HasValue)
                {
                    wrapper.placingBuilding.ChangePosition(intent.Position.Value);
                }
            }
            

            UIBuildingControl.Selection = Active.Construction.BuildingIconManager;

        PreviousPlacing = Active.Construction;
            
        return true;
    }

    /// <summary>
    /// Pays for and commits Active.Construction, so a preview or TryBuild must have set it first;
    /// the entity argument is used for payment and the professional check, while most other steps
    /// read Active. Returns false only when Buy fails; on success Active is cleared and OnBuild
    /// handles the batch or intent follow-up.
    /// </summary>
    public static bool Build(
        BuildingEntity entity,
        CurrencyType currency,
        bool         batch = false)
    {
        if (!Buy(entity, currency))
        {
            Debug.LogError("Build: not enough money or resources!");
            return false;
        }

        // Buy has just stored the new PlayerBuilding in Active; these locals keep it and the
        // construction usable after Active is cleared at the end.
        var playerBuilding = Active.PlayerBuilding;
        var construction   = Active.Construction;

        Active.Construction.PlayerBuildingEntity = playerBuilding;
        // Spawn points are collected from every module of the placed building so a pet can be
        // bound to them.
        var spawnPoints = Active.Construction.PlacingWrapper.complexBuilding.modules.SelectMany(x => x.spawnPoints).ToList();
        // For a pet building, each spawn point gets the building's ID as its key, and the pet is
        // saved and pushed to the NPC manager inside the loop, so the pet ends up recorded with
        // the last spawn point's ID.
        if (Active.PlayerPet != null)
        {
            foreach (var spawnPoint in spawnPoints)
            {
                spawnPoint.GlobalKey = playerBuilding.ID;
                Active.PlayerPet.buildingID = playerBuilding.ID;
                Active.PlayerPet.spawnPointID = spawnPoint.SpawnPointEntity.ID;
                Active.Construction.PlacingWrapper.UpdatePetSpawnPoints();
                Active.PlayerPet.Name = Active.RuntimePet.creatureEntity.name;
                GameService.ActivePlayer.Staff.SavePet(Active.PlayerPet );
                NpcManager.Mono.PushRuntimeNpc(Active.RuntimePet);
                NpcManager.Mono.UpdateRuntimeFromModel();
            }
            
        }

        // save construction in scene
        EditorTool.AcceptBuilding(Active.Construction);
        Services.Get<ISceneEditorSfAdaptor>().AcceptChanges();

        // clear windows
        ClearNotification();
        // advanced sums the quest steps moved by the build itself, by its category and, for
        // factories, by the factory action; a positive total is later passed to the open effect.
        var advanced = QuestService.Advance(ConstructionAdvanceData.FromBuilding(construction, ConstractionAction.Build));
        advanced += QuestService.Advance(ConstructionAdvanceData.BuildByCategory(construction.BuildingEntity.Category));

        if (construction.BuildingEntity.IsFactory)
        {
            advanced += QuestService.Advance(ConstructionAdvanceData.FromBuilding(construction, ConstractionAction.BuildFactory));

        }

        // A failed drop is logged and the build still continues.
        if (!DropService.Notify(playerBuilding, DropEvent.Build))
        {
            Debug.LogError($"Fail to drop items while {DropEvent.Build} event!");
        }

        var settings = Active.Building.GetSettings();

        // A positive floor build time starts a timed construction through a contract; otherwise
        // the else branch opens the building at once.
        if (BuildingCalc.GetFloorBuildTime(Active.Building, Player) > 0)
        {
            var construction2 = BuildService.FindObject(playerBuilding);
            var buildingWrapper = BuildService.GetWrapper(construction2);


            // A contract that fails to launch is only logged.
            if (!ContractService.LaunchBaseConstruction(playerBuilding))
            {
                Debug.LogError("Build: fail to launch contract!");
            }

            if (buildingWrapper != null)
            {
                BuildingOpeningFlowService.BuildingPlacing(construction);

                // The wrapper's bounds are held constant while the operation runs and set back to
                // none in its callback.
                var bounds = buildingWrapper.objectWithBounds.GetBounds();
                buildingWrapper.objectWithBounds.Live.UseConstant( bounds);

                WindowRegistry.Mono.GetWindow<uGUIHUDWindow>().transparencyMotion.waitForSeconds = 2f;

                // The request removes default content and the roof, and assigns decor only to
                // Recreation buildings.
                buildingWrapper.Execute(new BuildingOperationRequest(playerBuilding)
                {
                    RemoveDefault = true,
                    NoRoof        = true,
                    AssignDecor   = Active.Building.Category == BuildingClass.Recreation,
                    Callback = x =>
                    {
                        buildingWrapper.objectWithBounds.Live.UseNone();
                    }
                });
            }
        }
        else
        {
            var colliders = construction.PlacingWrapper.RootGameObject.GetComponentsInChildren<Collider>();

            var bounds = colliders.GetColliderBounds(x =>
                x != null &&
                x.enabled &&
                x.gameObject.activeInHierarchy &&
                !x.name.StartsWith("["));

            var offset = 0f;
            bounds.Expand(new Vector3(offset, bounds.size.y * .2f, 0));
            bounds.center += Vector3.up * .2f * bounds.size.y;

            // Categories listed in the camera settings get a camera move to a point view, but only
            // when the construction returns a non-negative result for that view.
            if (GameData.CameraSettings.focusToFaceOnOpen.Contains(construction.BuildingEntity.Category))
            {
                var pointView = CameraPointViewByLiveBounds.Lazy;

                if (construction.FocusOnBuildingAfterConstructionPointView(pointView) >= 0)
                {
                    CameraControl.Mono.ViewTo(pointView, true, false);
                }
            }
            // Once any camera motion finishes, the new building blinks for one second.
            CameraControl.Mono.WaitForMotionComplete().Done(() => { HighlightService.Blink(playerBuilding, 1f); });
            // The look-through stays active until the awaited state conditions are met, then it is
            // disposed.
            var lookThru = AITools.LookThruDisposable(playerBuilding, true, "Finish eco");

            AITools.WaitForStatePropertiesSet(new List<Predicate<GameStateProperties>>()
            {
                a => a.FlowVisualsBroken(),
                a => a.BuildingPreview
            }).Done(() => lookThru.TryDispose());

            // Floors are recalculated before the city opens the building and the Open quest step
            // is advanced.
            playerBuilding.RecalculateFloors();

            Player.City.OpenBaseConstruction(playerBuilding);

            QuestService.Advance(ConstructionAdvanceData.FromBuilding(playerBuilding, ConstractionAction.Open));
            Active.Construction.PlacingWrapper.OnBuildingConstructionOpen(currency).AsPromise();

            if (!DropService.Notify(playerBuilding, DropEvent.Finish))
            {
                Debug.LogError($"Fail to drop items on {DropEvent.Finish} event!");
            }
            

           
            
            // Marks the icon manager's bounds and hover state for recalculation after opening.
            Active.Construction.BuildingIconManager.SetDirtyBounds();
            Active.Construction.BuildingIconManager.SetDirtyHover();

            // A bound professional is created for buildings with a working professional; it is
            // marked qualified and spawned near the building only when one was created and the
            // building needs a static professional.
            if (entity.HasWorkingProfessional())
            {
                var npcCityManager = Services.Get<NpcCityManager>();

                var boundProfessional = npcCityManager.CreateBoundProfessional(playerBuilding);

                if (boundProfessional != null && playerBuilding.RequiresStaticProfessional())
                {
                    boundProfessional.model.IsQualified = true;
                    npcCityManager.SpawnProfessionalNearBuilding(boundProfessional);
                }
            }

            // When the contract opens its own UI, the store is kept open; otherwise, if no flow is
            // running on the construction, the open effect plays and the city-effect resources fly
            // from the icon.
            bool openUI = ContractService.OnOpenBaseConstruction(playerBuilding);

            if (!openUI)
            {
                if (!construction.HasRunningFlow())
                {
                    Active.Construction.BuildingIconManager.LaunchOpenEffect(advanced > 0, currency);

                    Active.Construction.BuildingIconManager.FlyResources(Active.PlayerBuilding.CalculateCityEffect());
                }

            }
            else
            {
                WindowService.StoreUI.Data.KeepOpen = true;
            }
        }

        ContractService.InitContract(playerBuilding); // building vitality init after opening construction.

        // Active is cleared before OnBuild, so a batch TryBuild can fill it again with a new
        // construction.
        Active.Clear();
        
        OnBuild(playerBuilding, currency, batch);
        return true;
    }

    /// <summary>
    /// These Active variants pass the shared selection and currency to the matching methods above.
    /// </summary>
    public static bool CanBuyActive()
    {
        return CanBuy(Active.Building, Active.Currency);
    }

    public static bool TryBuildActive()
    {
        return TryBuild(Active.Building, Active.Currency);
    }

    public static bool BuildActive(bool batch = false)
    {
        return Build(Active.Building, Active.Currency, batch);
    }

    /// <summary>
    /// Cancels the current selection: removes it from camera look-through when its game object
    /// exists, clears the notification, despawns a pending pet view, then clears Active and the
    /// pending build intent.
    /// </summary>
    public static void RejectActive()
    {
        GameObject goConstruction = FindGameObject(Active.Construction);

        if (goConstruction != null)
        {
            CameraLookThrough.Mono.RemoveTarget(Active.Construction.PlacingWrapper.objectWithBounds);
        }

        ClearNotification();

        if (Active.RuntimePet != null)
        {
            NpcCityManager.Mono.DespawnView(Active.RuntimePet);
        }
        Active.Clear();
        IntentService.BuildConstruction.Clear();
    }

    public static void SetIntent(int playerBuildingID, int itemID)
    {
        ItemIntents[playerBuildingID] = itemID;
    }

    public static bool ClearIntent(int playerBuildingID)
    {
        return ItemIntents.Remove(playerBuildingID);
    }

    /// <summary>
    /// Returns null when no intent is stored for the building; otherwise looks the item up by its
    /// stored ID.
    /// </summary>
    public static ItemEntity GetIntent(int playerBuildingID)
    {
        int itemID;
        return ItemIntents.TryGetValue(playerBuildingID, out itemID) ? GameData.Items.GetByID(itemID) : null;
    }
    #endregion

    #region Support

    /// <summary>
    /// These helpers return null when the input is null or a service they need could not be
    /// resolved.
    /// </summary>
    public static IPlacingBuilding FindObject(PlayerBuilding entity)
    {
        if (entity == null)
        {
            return null;
        }

        return Manager?.GetByEntity(entity);
    }

    public static PlacingWrapper GetWrapper(IPlacingBuilding building)
    {
        // The field is read after the DisplayTool property has filled it earlier in the same
        // expression.
        return building != null && DisplayTool != null ? displayTool.GetPlacingWrapper(building) : null;
    }
    public static GameObject FindGameObject(PlayerBuilding entity)
    {
        return FindGameObject(FindObject(entity));
    }

    public static GameObject FindGameObject(IPlacingBuilding building)
    {
        if (building == null)
        {
            return null;
        }

        return DisplayTool != null ? DisplayTool.GetBuildingGameObject(building) : null;
    }

    #endregion

    /// <summary>
    /// Takes payment and registers the building with the city. With a free copy in storage it
    /// withdraws one pet or construction item; otherwise it withdraws the currency price and, for a
    /// pet building, each item of the pet's price. A withdrawal that fails after these checks
    /// throws, and a negative result from City.Build returns false. On success the new
    /// PlayerBuilding is stored in Active.PlayerBuilding.
    /// </summary>
    protected static bool Buy(BuildingEntity entity, CurrencyType currency)
    {
        GameEntityCount price;
        int             within = BuildingEntityExt.GetFreeCount(entity);
        bool            any    = within > 0;
        var             petEnt = entity.GetPet();

        if (any)
        {
            // On the free path the price stays empty and is never emitted, since within is at
            // least 1 here.
            price = new GameEntityCount();

            // Pet buildings draw from the pet's storage and withdraw a pet entry; other buildings
            // withdraw a construction entry for the building ID.
            PlayerStorage storage = GameService.ActivePlayer.Inventory.RequireStorage(petEnt != null ? petEnt.StorageID : entity.StorageID);
            GameEntity bTemplate = petEnt != null ? GameEntity.Pet(petEnt.ID) : GameEntity.Construction(entity.ID);

            if (!storage.Withdraw(bTemplate, 1))
            {
                throw new Exception("Buy: PANIC");
            }
        }
        else
        {
            // With a free count of zero, CanBuy must pass before anything is withdrawn.
            if (within == 0 && !CanBuy(entity, currency)) return false;

            price = new GameEntityCount(GameEntity.Void, BuildingCalc.GetPrice(entity, Player, currency));

            // None leaves the price entity as Void; Money and Coins select that currency, and any
            // other value throws.
            switch (currency)
            {
                case CurrencyType.None:
                    break;

                case CurrencyType.Money:
                    price.entity = GameEntity.Money;
                    break;

                case CurrencyType.Coins:
                    price.entity = GameEntity.Coins;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("currency", currency, null);
            }

            if (!GameService.ActivePlayerService.Withdraw(price))
            {
                throw new Exception("Buy: PANIC");
            }

            //some construction may need additional merch for construction
            if (petEnt != null)
            {
                foreach (var Item in petEnt.Price)
                {
                    if (!PlayerService.Withdraw(Item))
                    {
                        throw new Exception("Buy: PANIC");
                    }
                }
            }
        }

        // The player building carried by the placed construction is the one registered with the
        // city.
        var buildData = Active.Construction.PlayerBuildingEntity;
        var buildSuccess = Player.City.Build(buildData);

        if (buildSuccess < 0)
        {
            return false;
        }

        // The currency price is emitted only for a paid build, while pet price items are emitted
        // on both paths.
        if (within < 1)
        {
            PlayerBuilding.CONSTRUCTION_BUY_PRICE_ITEM.Emit(buildData, price);
        }

        var prices = petEnt?.Price;        
        if (prices != null)
        {
            for (int index = 0, count = prices.Count; index < count; ++index)
            {
                PlayerBuilding.CONSTRUCTION_BUY_PRICE_ITEM.Emit(buildData, prices[index]);
            }
        }

        Active.PlayerBuilding = buildData;

        return true;
    }

    protected static bool CanSupply(BuildingEntity entity)
    {
        return Player.City.CanSupply(entity);
    }

    /// <summary>
    /// In batch mode it starts placing another building of the same type and updates the resource
    /// intent. For a single build it checks the pending intent: building the intended entity itself
    /// clears it, and if the city can now supply the intended building the store opens on it,
    /// unless the resource finder points at a player building that is not open yet.
    /// </summary>
    protected static void OnBuild(PlayerBuilding entity, CurrencyType currency, bool batch)
    {
        if (batch)
        {
            TryBuild(entity.GetBuilding(), currency);
            UpdateBuildIntent(IntentService.BuildConstruction, entity.GetBuilding());
        }
        else //single building purchase
        {
            var building     = entity.GetBuilding();
            var wantBuild    = IntentService.BuildConstruction;

            if (wantBuild == null || wantBuild.Building == null)
            {
                return;
            }

            // Reference equality: only the same BuildingEntity instance satisfies the intent.
            if (object.ReferenceEquals(wantBuild.Building, building))
            {
                wantBuild.Clear();
                return;
            }

            var city         = Player.City;
            var wantResource = wantBuild.Resources;

            if (city.CanSupply(wantBuild.Building))
            {
                if (wantResource.Find != null)
                {
                    var lack = wantResource.Find.playerBuilding;
                    if (lack != null && !lack.IsOpen) return;
                }

                Active.Building               = wantBuild.Building;
                IConstructionsWindow storeUI = WindowService.StoreUI;

                storeUI.Focus();
                storeUI.FocusConstruction(wantBuild.Building.ID);
                return;
            }
            else //new intent
            {
                // When the city still cannot supply the target, the finder's action is only
                // logged; every listed action does nothing more and an unknown one throws.
                if (wantResource.Find != null)
                {
                    var find = wantResource.Find.action;

                    Debug.Log(string.Format(
                        "RESOURCE INTENT: {0} {1} COUNT: {2}",
                        find,
                        wantResource.Find.building.GetNameWithID(),
                        wantResource.Find.count));

                    switch (find)
                    {
                        case ResourceFinder.DoAction.None:
                            break;

                        case ResourceFinder.DoAction.Upgrade:
                            break;

                        case ResourceFinder.DoAction.Build:
                            break;

                        case ResourceFinder.DoAction.Open:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(string.Empty, find, string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works out how many copies of the building cover the missing resource. When the finder does
    /// not already point at this building, the building's base effect for the required type gives
    /// the amount per copy; the count is the shortfall divided by that amount, rounded up, and
    /// Complete restarts at 1. Example: RequireCount 10, free 4 and effect 3 give a shortfall of 6
    /// and a count of 2. A building giving none of the resource clears the resource intent; repeat
    /// builds of the same building increment Complete.
    /// </summary>
    protected static void UpdateBuildIntent(BuildConstructionIntent wantBuild, BuildingEntity building)
    {
        var city         = Player.City;
        var wantResource = wantBuild.Resources;

        if (wantResource.Find == null || !object.ReferenceEquals(wantResource.Find.building, building))
        {
            CityResources effect = city.CalculateBaseEffect(building);

            var within = effect.GetValue(wantResource.RequireType);

            if (within > 0)
            {
                float total    = wantResource.RequireCount;
                var free       = city.Free.GetValue(wantResource.RequireType);
                var lowerbound = total - free;

                wantResource.Find.building = building;
                wantResource.Find.count    = Mathf.CeilToInt(lowerbound / within);
                wantResource.Complete      = 1;

                Debug.Log(string.Format(
                    "MODIFY RESOURCE INTENT: {0} {1} COUNT: {2}",
                    wantResource.Find.action,
                    wantResource.Find.building.GetNameWithID(),
                    wantResource.Find.count));
            }
            else //error
            {
                wantResource.Clear();
                return;
            }
        }
        else
        {
            wantResource.Complete++;
        }
    }

    #region Notification

    /// <summary>
    /// An empty message with zero duration replaces the Player notification shown by TryBuild.
    /// </summary>
    protected static void ClearNotification()
    {
        GameNotify.Display(string.Empty, 0, "Player");
    }

    #endregion

    /// <summary>
    /// Holds the purchase in progress: the chosen entity, currency, placed construction, the
    /// PlayerBuilding created by Buy, and an optional pet.
    /// </summary>
    public class ActiveBuilding
    {
        #region Properties

        protected CurrencyType currency;
        protected BuildingEntity building;
        protected IPlacingBuilding construction;
        protected PlayerBuilding playerBuilding;
        protected PlayerPet playerPet;
        private RuntimePet runtimePet;

        public BuildingEntity Building
        {
            get { return building;  }
            set { building = value; }
        }

        public CurrencyType Currency
        {
            get { return currency;  }
            set { currency = value; }
        }

        public PlayerBuilding PlayerBuilding
        {
            get { return playerBuilding;  }
            set { playerBuilding = value; }
        }

        public IPlacingBuilding Construction
        {
            get { return construction;  }
            set { construction = value; }
        }

        public PlayerPet PlayerPet
        {
            get { return playerPet;  }
            set { playerPet = value; }
        }
        public RuntimePet RuntimePet
        {
            get { return runtimePet;  }
            set { runtimePet = value; }
        }

        public bool HasBuilding
        {
            get { return building != null; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Clear only drops references and resets the currency to None; the construction object
        /// itself is left untouched.
        /// </summary>
        public void Clear()
        {
            building       = null;
            currency       = CurrencyType.None;
            construction   = null;
            playerBuilding = null;
            playerPet      = null;
            runtimePet     = null;
        }

        /// <summary>
        /// Dispose also stops the construction's flow focus, disposes the construction and resets
        /// the scene editor to EditMode.None before clearing; with no construction it only clears.
        /// </summary>
        public void Dispose()
        {
            if(construction != null)
            {
                construction.FlowFocusObject.TryStop();
                construction.Dispose();

                Services.Get<INewSceneBuildingEditor>().EditMode = EditMode.None;
            }
            
            Clear();
        }
        #endregion
    }
}
