/*
 * Spawns and tracks city vehicles, segways and pets on road waypoints, and hands citizen spawning
 * to NpcCityManager. Mono creates the single instance on first use; its constructor waits for the
 * waypoint manager and road builder services, and GetRandomSpawnPlace fetches them itself if they
 * are still missing. Each spawn method picks a random waypoint when no position is given,
 * instantiates a prefab, and checks its AI component. It then adds the object to a tracking list,
 * and the AI's destruction event removes it from that list. Limits come from SpawnerConfig
 * coefficients times population, and the Toggle methods flip renderers of scene objects found by
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class Spawner {
    [NotNull]
    protected static Spawner mono;

    /// <summary>
    /// The instance is created on the first read, and that same instance is returned on every later
    /// read.
    /// </summary>
    public static Spawner Mono {
        [NotNull]
        get { return mono ?? (mono = new Spawner()); }
    }

    [CanBeNull]
    public SceneRoadBuilder roadBuilder;

    /// <summary>
    /// Entries leave this list only through the VehicleAI destruction handler added in
    /// SpawnRandomVehicle.
    /// </summary>
    public readonly List<GameObject> vehicles = new List<GameObject>();
    [NotNull]
    private List<NPCHumanoid> pedestrians = new List<NPCHumanoid>();
    [NotNull]
    private List<NPCHumanoid> children = new List<NPCHumanoid>();
    [NotNull]
    private List<GameObject> pets = new List<GameObject>();
    [NotNull]
    public readonly List<GameObject> segways = new List<GameObject>();

    /// <summary>
    /// Cache of loaded vehicle prefabs by asset URI, filled by GetVehicleOfCategory; a failed load
    /// is cached as null too.
    /// </summary>
    [NotNull]
    private Dictionary<AssetUri, GameObject> carPrefabs =
        new Dictionary<AssetUri, GameObject>(AssetUriEquality.Default);

    [CanBeNull]
    private WaypointManager wpman;

    /// <summary>
    /// Guards StartSpawning and StopSpawning so each manager call runs once per start and stop
    /// pair.
    /// </summary>
    private bool launched;
    private System.Collections.IEnumerator spawnEnumerator;

    [NotNull]
    public static readonly int PeopleLayer = LayerMask.NameToLayer("People");

    private List<GameObject> placeHolders = new List<GameObject>();

    public Spawner() {
        // The callbacks set the fields once the services exist; until then both stay null, so
        // GetRandomSpawnPlace fetches them again.
        Services.Wait(typeof(WaypointManager), (serviceLocator, o) => wpman = o as WaypointManager);
        Services.Wait(typeof(SceneRoadBuilder), (serviceLocator, o) => roadBuilder = o as SceneRoadBuilder);
    }

    [NotNull]
    private SpawnerConfig config {
        get { return ConfigService.SpawnerConfig; }
    }

    [NotNull]
    public IBuildingManager buildman = Services.Get<IBuildingManager>();

    [NotNull]
    public List<NPCHumanoid> Pedestrians {
        // Returns a new list on each call, so callers can change it without changing the tracked
        // pedestrians.
        get { return new List<NPCHumanoid>(pedestrians); }
    }

    public int PedestriansCount {
        get { return pedestrians.Count; }
    }

    public int ChildrenCount {
        get { return children.Count; }
    }

    public int VehiclesCount {
        get { return vehicles.Count; }
    }

    public int PetsCount {
        get { return pets.Count; }
    }

    public int SegwayCount {
        get { return segways.Count; }
    }

    public int VisiblePedestrians {
        get { return CountPedestrians(); }
    }

    public int VisibleVehicles {
        get { return CountVehicles(); }
    }

    private int PedestrianLimit {
        // The product is floored: 95 people at a coefficient of 0.1 gives 9.
        get { return Mathf.FloorToInt(GameService.ActivePlayer.City.Produce.people*config.PedestriansToPopulationCoef); }
    }

    private int ChildrenLimit {
        get { return Mathf.FloorToInt(GameService.ActivePlayer.City.Produce.people*config.childrenToPopulationCoef); }
    }

    private int VehiclesLimit {
        get {
            // Capped by the number of placed roads: 300 people at 0.1 gives 30, but with 12 roads
            // the limit is 12. This needs roadBuilder to be set.
            return Mathf.Min(Mathf.FloorToInt(GameService.ActivePlayer.City.Produce.people*config.VehiclesToPopulationCoef),
                roadBuilder.placingRoads.Count);
        }
    }

    private int PetsLimit {
        get { return Mathf.FloorToInt(GameService.ActivePlayer.City.Produce.people*config.PetsToPopulationCoef); }
    }

    public int SegwayLimit {
        get {
            return Mathf.Min(Mathf.FloorToInt(GameService.ActivePlayer.City.Produce.people*config.segwayToPopulationCoef),
                roadBuilder.placingRoads.Count);
        }
    }

    public void StartSpawning() {
        if (launched) {
            return;
        }

        Services.Get<NpcCityManager>().StartCitizenSpawning();
        launched = true;
    }

    public void StopSpawning() {
        if (!launched) {
            return;
        }

        // Stops the citizen spawning that StartSpawning started.
        Services.Get<NpcCityManager>().StopCitizenSpawning();

        launched = false;
    }

    private int CountPedestrians() {
        // Counts only tracked pedestrians whose PeopleView exists and reports Visible.
        return pedestrians.Count(go => {
            PeopleView sc = go.GetComponent(typeof(PeopleView)) as PeopleView;
            return sc != null && sc.Visible;
        });
    }

    private int CountVehicles() {
        return vehicles.Count(go => {
            VehicleView sc = go.GetComponent<VehicleView>();
            return sc != null && sc.Visible;
        });
    }

    [CanBeNull]
    public GameObject InstantiatePedestrian() {
        return null;
    }

    private void InitNpc(GameObject go) {
        // Kinematic and gravity-free, the rigidbody is moved by script rather than by physics; the
        // bubble point sits left of and above the NPC, and the icon and emotion points sit six
        // units up.
        go.layer = PeopleLayer;
        go.tag = "Pedestrian";

        var bubblePos = new GameObject("bubbleAttachPoint");
        bubblePos.transform.parent = go.transform;
        bubblePos.transform.localPosition = new Vector3(-1.5f, 3f, 0.0f);

        var iconPos = new GameObject("iconAttachPoint");
        iconPos.transform.parent = go.transform;
        iconPos.transform.localPosition = new Vector3(0f, 6f, 0.0f);

        var emotionPos = new GameObject("emotionAttachPoint");
        emotionPos.transform.parent = go.transform;
        emotionPos.transform.localPosition = new Vector3(0f, 6f, 0.0f);

        var ridgbody = go.AddComponent<Rigidbody>();
        ridgbody.isKinematic = true;
        ridgbody.useGravity = false;

        HighlightService.RequireOccluder(go);
    }

    /// <summary>
    /// Without a position, a random free pedestrian path waypoint supplies both position and
    /// rotation; a given position keeps identity rotation. If neither is found, nothing spawns.
    /// </summary>
    public void SpawnRandomPet(Vector3? position = null) {

        Quaternion rotation = Quaternion.identity;

        if (!position.HasValue) {
            Waypoint wp = GetRandomPedestrianSpawnPoint();

            if (wp != null) {
                position = wp.position;
                rotation = wp.rotation;
            }
        }

        if (!position.HasValue) {
            return;
        }

        GameObject go = InstantiatePet();
        if (go == null) {
            return;
        }
        
        go.transform.position = position.Value;
        go.transform.rotation = rotation;

        PetAI ai = go.GetComponent<PetAI>();

        // A pet without PetAI is logged and never added to pets.
        if (ai == null) {
            Debug.LogWarning("Pet '" + go.name + "' does not have PetAI component");
            return;
        }
        
        pets.Add(go);

        // Removal from pets depends on PetAI raising OnDestruction.
        ai.OnDestruction += () => pets.Remove(go);
    }

    private GameObject InstantiatePet() {
        GameObject go = null;
        // A pet is a petBase instance with a random pet prefab instance parented under it; if
        // either prefab is missing, null is returned.
        GameObject pet = config.petPrefabs.GetRandom();

        if (config.petBase != null && pet != null) {
            go = UnityEngine.Object.Instantiate(config.petBase);
            UnityEngine.Object.Instantiate(pet).transform.parent = go.transform;
        }

        return go;
    }

    private void DespawnPet() {
        GameObject car = pets.First();
        if (car) {
            UnityEngine.Object.Destroy(car);
        }
    }

    public void SpawnRandomVehicle(Vector3? position = null) {
        Quaternion rotation = Quaternion.identity;

        if (!position.HasValue) {
            Waypoint wp = GetRandomCarSpawnPoint();

            if (wp != null) {
                position = wp.position;
                rotation = wp.rotation;
            }
        }

        if (!position.HasValue) {
            return;
        }

        // The "Random" category id is resolved by name on every spawn.
        int cat = GameData.GetVehicleCategoryByName("Random");
        GameObject car = InstantiateVehicle(cat);
        if (car == null) {
            return;
        }

        car.transform.position = position.Value;
        car.transform.rotation = rotation;

        VehicleAI ai = car.GetComponent<VehicleAI>();
        // Without VehicleAI the instance is destroyed, so no untracked car is left in the scene.
        if (ai == null) {
            UnityEngine.Object.Destroy(car);
            return;
        }

        ai.StartWander();
        vehicles.Add(car);

        ai.OnDestruction += (s, a) => vehicles.Remove(car);

        VehicleViewMecanim view = car.GetComponent<VehicleViewMecanim>();

        if (view == null) {
            return;
        }

        NpcCityManager man = Services.Get<NpcCityManager>();
        NpcManager npcManager = Services.Get<NpcManager>();

        // The driver is whichever viewless citizen GetCitizen returns, not necessarily the one
        // just created.
        npcManager.CreateRuntimeCitizen();

        RuntimeCitizen driver = npcManager.GetCitizen(x => !x.HasView);

        if (driver == null) {
            return;
        }

        // The driver is initialized and given a view; only if a view now exists is a driver
        // behavior bound to this vehicle's view set and applied at once.
        man.InitializeRandomCitizen(driver);

        man.SpawnView(driver);

        if (!driver.HasView) {
            return;
        }

        DriverBehaviorDescription desc = new DriverBehaviorDescription {vehicleView = view};
        driver.BehaviorController.SetNextBehavior(desc);
        driver.BehaviorController.ApplyNextBehavior();
    }

    public void DespawnVehicle() {
        // The list entry is not removed here; only the OnDestruction handler from
        // SpawnRandomVehicle removes entries.
        GameObject car = vehicles.First();
        if (car == null) {
            return;
        }
        UnityEngine.Object.Destroy(car);
    }

    /// <summary>
    /// Same flow as SpawnRandomVehicle, but it uses pedestrian waypoints and the config's segway
    /// prefabs, and it attaches a PeopleView driver instead of a runtime citizen.
    /// </summary>
    public void SpawnSegway(Vector3? position = null) {
        Quaternion rotation = Quaternion.identity;

        if (!position.HasValue) {
            Waypoint wp = GetRandomPedestrianSpawnPoint();

            if (wp != null) {
                position = wp.position;
                rotation = wp.rotation;
            }
        }

        if (!position.HasValue) {
            return;
        }

        GameObject car = InstantiateSegway();
        if (car == null) {
            return;
        }

        car.transform.position = position.Value;
        car.transform.rotation = rotation;

        VehicleAI ai = car.GetComponent<VehicleAI>();
        if (ai == null) {
            UnityEngine.Object.Destroy(car);
            return;
        }

        ai.StartWander();
        segways.Add(car);

        ai.OnDestruction += (s, a) => segways.Remove(car);

        VehicleViewMecanim view = car.GetComponent<VehicleViewMecanim>();

        if (view != null) {
            GameObject pedestrian = InstantiatePedestrian();
            if (pedestrian != null) {
                PeopleView pv = pedestrian.GetComponent<PeopleView>();
                if (pv == null) {
                    // A pedestrian without PeopleView is destroyed rather than attached.
                    UnityEngine.Object.Destroy(pedestrian);
                } else {
                    view.AttachDriver(pv);
                }
            }
        }
    }

    [CanBeNull]
    private GameObject GetVehicleOfCategory(int category) {
        List<AssetUri> variants = GameData.GetVehiclePrefabNames(category);
        // A null or empty variant list means there is no prefab for the category.
        if (variants == null || variants.Count <= 0) {
            return null;
        }

        AssetUri carPrefab = variants.GetRandom();

        // Example: the first pick of a URI loads it through Resources.Load using its text form and
        // caches the result, and later picks of the same URI read from the cache.
        if (!carPrefabs.ContainsKey(carPrefab)) {
            GameObject prefab = Resources.Load<GameObject>(carPrefab.AsText(true, true, false));

            carPrefabs[carPrefab] = prefab;

            return prefab;
        }
        return carPrefabs.TryGet(carPrefab);
    }

    [CanBeNull]
    public GameObject InstantiateVehicle(int categoryId) {
        GameObject prefab = GetVehicleOfCategory(categoryId);

        if (prefab == null) {
            return null;
        }

        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.tag = "Vehicle";

        return go;
    }

    [CanBeNull]
    public GameObject InstantiateSegway() {
        GameObject prefab = config.segwayPrefabs.GetRandom();

        if (prefab == null) {
            return null;
        }

        GameObject go = UnityEngine.Object.Instantiate(prefab);
        // Tagged "Vehicle", the same as cars from InstantiateVehicle.
        go.tag = "Vehicle";

        return go;
    }

    public void DespawnSegway() {
        GameObject car = segways.First();
        if (car == null) {
            return;
        }
        UnityEngine.Object.Destroy(car);
    }

    /// <summary>
    /// Picks a random qualifying road, then a random waypoint on it from the given layer that
    /// passes match. A road qualifies when it is not being edited, is NearRoad, and has a non-null
    /// waypoints entry.
    /// </summary>
    [CanBeNull]
    public Waypoint GetRandomSpawnPlace(WaypointsLayerCode layer,
        [CanBeNull] Predicate<Waypoint> match = null) {
        if (wpman == null) {
            wpman = Services.Get<WaypointManager>();
        }

        if (roadBuilder == null) {
            roadBuilder = Services.Get<SceneRoadBuilder>();
        }

        Dictionary<IPlacingBuilding, BuildingWaypoints> dict = wpman.buildingWaypoints;

        List<IPlacingRoad> roads = roadBuilder.placingRoads.Values.ToList();

        // Pooled arrays come from Lazy.Get and are handed back with Lazy.Return right after the
        // random pick is read.
        DynamicArray<IPlacingRoad> filteredRoads = DynamicArray<IPlacingRoad>.Lazy.Get();

        foreach (IPlacingRoad road in roads) {
            if (road.Editing || !road.NearRoad || !dict.ContainsKey(road)) {
                continue;
            }

            if (wpman.buildingWaypoints[road] == null) {
                continue;
            }

            filteredRoads.Add(road);
        }

        IPlacingRoad r = filteredRoads.GetRandom();

        DynamicArray<IPlacingRoad>.Lazy.Return(filteredRoads);

        if (r == null) {
            return null;
        }

        BuildingWaypoints bwps = wpman.buildingWaypoints[r];

        DynamicArray<Waypoint> filtered = DynamicArray<Waypoint>.Lazy.Get();

        // Only the chosen road's waypoints are searched; other roads are not tried when this one
        // has no match.
        bwps.GetWaypoints(layer, match, filtered);

        Waypoint p = filtered.GetRandom();

        DynamicArray<Waypoint>.Lazy.Return(filtered);

        return p;
    }

    [CanBeNull]
    public Waypoint GetRandomCarSpawnPoint([CanBeNull] Predicate<Waypoint> match = null) {
        return GetRandomSpawnPlace(WaypointsLayerCode.Vehicle, match);
    }

    [CanBeNull]
    public Waypoint GetRandomPedestrianSpawnPoint([CanBeNull] Predicate<Waypoint> match = null) {
        // The caller's predicate is combined with the pedestrian filter: path waypoints that are
        // not busy and are neither worker nor professional waypoints.
        return GetRandomSpawnPlace(WaypointsLayerCode.Pedestrian,
            wp => wp.IsPath && !wp.Busy && !wp.IsWorkerWaypoint && !wp.IsProfWaypoint && (match == null || match(wp)));
    }

    public void RemoveAll() {
        NpcCityManager man = Services.Get<NpcCityManager>();
        // Despawning goes through NpcCityManager; the tracked lists here are not cleared directly.
        man.DespawnAllViews(true);
    }

    public void ToggleHidePeople() {

        PeopleView[] people = UnityEngine.Object.FindObjectsOfType<PeopleView>();

        foreach (PeopleView view in people) {
            // Only views at the root of their hierarchy are processed; nested PeopleViews are
            // skipped.
            if (view.transform.root != view.transform) {
                continue;
            }

            Renderer[] renderers = view.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers) {
                // Each renderer is inverted on its own, so a mixed set stays mixed: a renderer
                // that is already off turns on.
                r.enabled = !r.enabled;
            }
        }

        PetAI[] pets = UnityEngine.Object.FindObjectsOfType<PetAI>();

        foreach (PetAI pet in pets) {
            Renderer[] renderers = pet.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers) {
                r.enabled = !r.enabled;
            }
        }
    }

    public void ToggleHideVehicles() {

        VehicleView[] vehicles = UnityEngine.Object.FindObjectsOfType<VehicleView>();

        // Unlike people, vehicle views are toggled without a root check.
        foreach (VehicleView vehicle in vehicles) {
            Renderer[] renderers = vehicle.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers) {
                r.enabled = !r.enabled;
            }
        }
    }
}
