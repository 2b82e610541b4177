/*
 * Manages jobs that run at decor objects. It keeps three sets of data: the jobs whose conditions
 * the active player meets, a per-city time schedule that spawns jobs now and then, and the live
 * RuntimeJob objects that tie a saved PlayerJob to a Decor and a Waypoint. Initialize starts a
 * coroutine that calls Tick every tickDelay seconds, and Tick refreshes the available jobs and
 * rolls the schedule entries. Each spawned or auto-created job goes through CreatePlayerJob, which
 * saves it in the city, and then through PrepareDecorToRuntimeJob, which switches the decor's
 * state, links the waypoint and adds an icon. NPC queries resolve a job for a waypoint, and
 * JobContractFinished pays rewards, advances quests and decor state, and removes the runtime job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.Collections;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Config;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.Motion;
using MonobehaviorExtensions;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

using Brineria.UI;

using UnityEngine;  

using Random = UnityEngine.Random;




namespace Brineria.Game.Jobs
{
  /// <summary>
  /// Awake registers the instance with Services. The static Mono accessor reads it back from there
  /// and caches it on first use.
  /// </summary>
  [RequireEditor(typeof(DecorManager))]
  public class DecorManager : MonoBehaviour
  {
    /// <summary>
    /// Backing cache for Mono. It is filled the first time Mono is read while this field is still
    /// null.
    /// </summary>
    protected static DecorManager mono; 

    /// <summary>
    /// Handle to the running Ticker coroutine. Initialize cancels the previous handle before it
    /// starts a new one, so calling Initialize again does not leave two tickers running.
    /// </summary>
    public Promises.ICancelablePromise TickerCancelable;
    /// <summary>
    /// Jobs whose conditionEntities are all satisfied by the active player, rebuilt on each
    /// AddMissingJobs call in GameData.Jobs order. AutoJobEntity returns the first match in this
    /// order.
    /// </summary>
    public DynamicArray<JobEntity> AvailableJobs;
    /// <summary>
    /// The Ticker loop tests this flag only after each Tick. If it is cleared during a wait, one
    /// more Tick still runs before the coroutine ends.
    /// </summary>
    public bool CanTick = true;
    /// <summary>
    /// Seconds between ticks. The value is read again on every loop, so a change takes effect at
    /// the next wait.
    /// </summary>
    public float tickDelay = 1f;
    /// <summary>
    /// Live jobs. PrepareDecorToRuntimeJob checks GetRuntimeJob before it adds an entry, so each
    /// PlayerJob gets at most one entry through that path.
    /// </summary>
    public DynamicArray<RuntimeJob> runtimeJobs;

    /// <summary>
    /// Interaction IDs of jobs with an Always generator, collected during the Always pass of
    /// AddMissingJobs. Because it is a set, repeated IDs are stored once.
    /// </summary>
    public HashSet<int> alwaysAvailableInteractions = new HashSet<int>();

    public static DecorManager Mono
    {
      get
      {
        if (mono == null) { mono = Services.Get<DecorManager>(); } return mono;
      }
    }

    protected void Awake()
    {
      // Binding in Awake lets Mono and other Services.Get callers resolve this instance before
      // Initialize runs.
      Services.Bind<DecorManager>().ToConstant(this);
      // Created here so that GetRuntimeJob and JobContractFinished have a list to work on even
      // before Initialize runs.
      runtimeJobs = new DynamicArray<RuntimeJob>();
    }


    /// <summary>
    /// If there is no active player or city yet, AddMissingJobs returns early and AvailableJobs
    /// stays empty. The ticker then retries the work on every Tick.
    /// </summary>
    public void Initialize()
    {
      // Starting from an empty list makes AddMissingJobs treat every job that is satisfied now as
      // newly available. Time generators that already have a schedule entry in the city are
      // matched and are not added twice.
      AvailableJobs = new DynamicArray<JobEntity>();
      AddMissingJobs();

      CancelablePromiseHelpers.TryCancel(TickerCancelable);
      TickerCancelable = this.Ticker().AsCancelable();

      runtimeJobs = new DynamicArray<RuntimeJob>();
    }


    /// <summary>
    /// Rebuilds runtime jobs for the PlayerJobs saved in the city. The loop runs backwards so that
    /// RemoveAt(i) does not shift entries that have not been visited yet.
    /// </summary>
    public void SpawnSavedDecors()
    {
      DynamicArray<PlayerJob> savedJobs = GameService.ActivePlayer.City.playerJobs;
      for (int i = savedJobs.Count - 1; i >= 0; i--)
      {
        PlayerJob playerJob = savedJobs[i];
        // No decor is passed, so PrepareDecorToRuntimeJob finds or creates one through
        // GetOrCreateJobDecor. Entries that already have a runtime job are returned as they are
        // and are not duplicated.
        if (PrepareDecorToRuntimeJob(playerJob) == null)
        {
          // We have saved decor, but we can't restore runtime job for it, so remove it
          savedJobs.RemoveAt(i);
        }
      }
    }

    [ViewMethod]
    public void Tick()
    {
      // This runs before the null checks below because AddMissingJobs makes its own player and
      // city checks.
      AddMissingJobs();

      if (GameService.ActivePlayer == null)
      {
        return;
      }

      if (GameService.ActivePlayer.City == null)
      {
        return;
      }

      DynamicArray<PlayerJobTime> scheduleInfo = GameService.ActivePlayer.City.jobSchedule;
      if (scheduleInfo == null)
      {
        return;
      }

      // The loop runs backwards because entries whose job is null are removed with RemoveAt(i)
      // while iterating.
      for (int i = scheduleInfo.Count - 1; i >= 0; i--)
      {
        PlayerJobTime timeInfo = scheduleInfo[i];
        if (timeInfo.JobEntity == null)
        {
          scheduleInfo.RemoveAt(i);
          continue;
        }

        TimeSpan time = GameTime.UnixTime();
        // AddMissingJobs creates entries with spawnNext set to zero, so a new entry fires on its
        // first tick. Example: with val1=60, val2=120 and Random.value=0.25, the next spawn is 75
        // seconds from now.
        if (timeInfo.spawnNext.TotalSeconds <= 0 || timeInfo.spawnNext < time)
        {
          timeInfo.spawnNext = GameTime.UnixNextTime(
            GameTime.FromSeconds(BRARIMEXMath.Lerp(timeInfo.TimeGenerator.val1, timeInfo.TimeGenerator.val2, Random.value)));

          // Range(0, 100) with int arguments gives 0 to 99. A probability of 30 therefore spawns
          // on 30 of 100 rolls, 100 always spawns and 0 never does. The entry is rescheduled
          // whether or not the roll succeeds.
          int random = UnityEngine.Random.Range(0, 100);
          if (random < timeInfo.TimeGenerator.probability)
          {
            SpawnJob(timeInfo.JobEntity);
          }
        }
      }
    }

    protected IEnumerator Ticker()
    {
      while (CanTick)
      {
        yield return new WaitForSeconds(tickDelay);
        Tick();
      }
    }

    /// <summary>
    /// Finds the jobs that became available since the last call and adds schedule entries for their
    /// Time generators. Only when some building layout reports changed decors does it run the
    /// Always generators of every available job and then clear the placed buildings' DecorsChanged
    /// flags.
    /// </summary>
    protected void AddMissingJobs()
    {
      Player player = GameService.ActivePlayer;
      if (player == null)
      {
        return;
      }

      PlayerCity city = player.City;
      if (city == null)
      {
        return;
      }

      // Pooled scratch list. It is returned to the pool after AvailableJobs copies it.
      var currentJobs = DynamicArray< JobEntity>.Lazy.Get();
      foreach (JobEntity job in GameData.Jobs)
      {
        if (job.conditionEntities.SatisfyAll(player))
        {
          currentJobs.Add(job);
        }
      }

      // Set difference between the old and new lists. Example: previously {A,B}, now {B,C} gives
      // missing {C}. A leaves AvailableJobs, but its entries in city.jobSchedule stay, and Tick
      // still processes them.
      var missingJobs = new HashSet<JobEntity>(currentJobs);
      missingJobs.ExceptWith(AvailableJobs);

      AvailableJobs = new DynamicArray<JobEntity>(currentJobs);
      DynamicArray<JobEntity>.Lazy.Return(ref currentJobs);

      foreach (JobEntity jobEntity in missingJobs)
      {
        List<JobGeneratorDescription> generators = jobEntity.generatorDescriptions;
        for (int i = 0; i < generators.Count; i++)
        { 
          JobGeneratorDescription generator = generators[i];
          switch (generator.jobGenerationType)
          {
            case JobGenerationType.Time:

              bool found = false;
              // Linear search that stops at the first entry with both the same job and the same
              // generator. A job with two Time generators therefore gets two schedule entries.
              for (int j = 0; !found && j < city.jobSchedule.size; j++)
              {
                PlayerJobTime info = city.jobSchedule.array[j];
                found |= info.JobEntity == jobEntity && info.TimeGenerator == generator;
              }

              if (!found)
              {
                var info = new PlayerJobTime
                {
                  JobEntity = jobEntity,
                  spawnNext = GameTime.FromSeconds(0),
                  TimeGenerator = generator
                };
                city.jobSchedule.Add(info);
              }
              break;
          }
      }
      }

      // Unless a building layout has decorsChanged set, the Always pass and the flag clearing are
      // skipped entirely.
      if (!city.Entity.GetBuildings().Any(it => it != null && it.Layout.decorsChanged))
      {
        return;
      }

      // This pass covers every available job, not only the newly missing ones, so Always jobs are
      // offered again at any building whose decors changed.
      for (int i = 0; i < AvailableJobs.Count; i++)
      {
        JobEntity jobEntity = AvailableJobs[i];
        for (int j = 0; j < jobEntity.generatorDescriptions.Count; j++)
        {
          JobGeneratorDescription generator = jobEntity.generatorDescriptions[j];
          switch (generator.jobGenerationType)
          {
            case JobGenerationType.Always:
              alwaysAvailableInteractions.Add(jobEntity.interactionID);
              // The building filter used inside SpawnAlwaysAvailableJob checks
              // Layout.decorsChanged. That is why this pass runs before the flag clearing below.
              SpawnAlwaysAvailableJob(jobEntity);
              break;
          }
        }
      }

      // Clear flags after refresh
      IBuildingManager buildingManager = Services.Get<IBuildingManager>();
      // The null-conditional chain skips placed buildings that have no wrapper or no complex
      // building.
      foreach (IPlacingBuilding building in buildingManager.PlacedBuildings)
      {
        ComplexBuilding complexBuilding = building?.PlacingWrapper?.complexBuilding;
        if (complexBuilding == null)
        {
          continue;
        }
        complexBuilding.DecorsChanged = false;
      }
    }

    /// <summary>
    /// Dispatches on WorldBased. Non-world jobs go to SpawnBuildingDecorJob, which returns -1.
    /// </summary>
    public int SpawnJob(JobEntity jobEntity, bool force = false)
    {
      if (jobEntity.WorldBased)
      {
        Decor decor;
        return SpawnWorldBasedJob(jobEntity, out decor, force);
      }

      return SpawnBuildingDecorJob(jobEntity, force);
    }

    /// <summary>
    /// Return codes: -1 city not allowed, -2 no decor index, -3 no decor entity or no free cell, 1
    /// maxCount reached, -4 no PlayerJob, -5 runtime preparation failed, 0 success with decor set.
    /// Setting force skips the maxCount check.
    /// </summary>
    public int SpawnWorldBasedJob(JobEntity jobEntity, out Decor decor, bool force = false)
    {
      decor = null;
      if (!SatisfyCity(jobEntity))
      {
        return -1;
      }

      int index = jobEntity.GetRandomDecor();
      // A decor index of zero or below is treated as no decor data.
      if (index <= 0)
      {
        Debug.LogError("no decor data in job " + jobEntity);
        return -2;
      }

      DecorEntity decorEntity = GameEntity.Decor(index).AsDecor();
      if (decorEntity == null)
      {
        Debug.LogError("no decor entity: " + index);
        return -3;
      }

      // Counts live decors of this same world-based job. Example: with maxCount 3 and three alive
      // decors, the method returns 1 and spawns nothing.
      int runtimeDecorCount = 0;
      if (!force)
      {
        for (int i = 0; i < runtimeJobs.Count; i++)
        {
          RuntimeJob runtimeJob = runtimeJobs[i];
          if (!runtimeJob.playerJob.JobEntity.WorldBased)
          {
            continue;
          }

          Decor existingOne = runtimeJob.decor;
          if (existingOne == null || !existingOne.IsAlive)
          {
            continue;
          }

          if (runtimeJob.playerJob.JobEntity == jobEntity)
          {
            runtimeDecorCount += 1;
          }
        }
      }

      if (!force && runtimeDecorCount >= jobEntity.maxCount)
      {
        return 1;
      }

      GridCell spawnLocation = GetFreeWorldCell(jobEntity);
      if (spawnLocation == null)
      {
        Debug.LogError("no free cells: " + index);
        return -3;
      }

      var decorPosition = spawnLocation.Center;
      // The cell center is lifted to the terrain height so that the decor sits on the ground.
      decorPosition.y = TerrainManager.StaticHeight(decorPosition, true);

      // This orientation is kept when the raycast misses. The ray starts 5 units above the point
      // and points straight down.
      var decorOrientation = new Vector3(-90, 0, 0);
      var ray = new Ray(decorPosition + Vector3.up * 5, Vector3.down * 10);
      RaycastHit hitInfo;
      if (CameraService.RaycastTerrainOnly(ray, out hitInfo))
      {
        // LookRotation aligns the forward axis with the terrain normal, tilting the decor to match
        // the slope.
        Quaternion q = Quaternion.LookRotation(hitInfo.normal);
        decorOrientation = q.eulerAngles;

      }

      // A point entity built here rather than taken from a building layout. Its name carries the
      // job ID.
      ModulePointEntity point = new ModulePointEntity
      {
        position = decorPosition,
        type = ModulePointType.Decor,
        DecorEntity = decorEntity,
        name = "fakeDecor#" + jobEntity.ID,
        rotation = decorOrientation
      };

      // Requests state index 1 and picks a random view from that state. Range with int arguments
      // excludes the upper bound, so indexes run from 0 to Count-1.
      int newStateIndex = 1;
      DecorStateEntity newState = point.DecorEntity.GetState(newStateIndex);
      var newDecorState = new DecorState
      {
        stateIndex = newStateIndex,
        viewIndex = Random.Range(0, newState.views.Count)
      };

      // CreatePlayerJob appends the job to the city's saved playerJobs before runtime preparation.
      // If preparation then fails, the saved entry stays until SpawnSavedDecors prunes
      // unrestorable jobs.
      PlayerJob playerJob = CreatePlayerJob(jobEntity, point, newDecorState);
      if (playerJob == null)
      {
        return -4;
      }

      RuntimeJob runtime = PrepareDecorToRuntimeJob(playerJob);
      if (runtime == null)
      {
        Debug.LogError("Unable switch decor according job " + jobEntity);
        return -5;
      }

      decor = runtime.decor;
      // The GIVEN event is raised only on the success path.
      PickupItemEvent.GIVEN.Emit(jobEntity);
      return 0;

    }

    /// <summary>
    /// Builds a candidate cell set from the zone chosen by spawnTerritory, narrows it by territory
    /// and removes cells that live world decors occupy. It then picks a random cell that has no
    /// confirmed building. The pooled set is returned on both exits.
    /// </summary>
    private GridCell GetFreeWorldCell(JobEntity job)
    {
      var player = GameService.ActivePlayer;
      PlayerCity city = player.City;

      HashSet<GridCell> tiles = HashSetPool<GridCell>.Lazy.Get();

      switch (job.spawnTerritory)
      {
        // City spawns use the city zone minus the beach zone. If the city zone is missing, the set
        // stays empty.
        case WorldBasedSpawnPlace.City:
          MapBuildZone buildingZone = city.Map.GetBuildingZone(AreaPurpose.City);
          if (buildingZone != null)
          {
            tiles.UnionWith(buildingZone.Area);
            MapBuildZone beachZone = city.Map.GetBuildingZone(AreaPurpose.Beach);
            if (beachZone != null)
            {
              tiles.ExceptWith(beachZone.Area);
            }
          }
          break;

        case WorldBasedSpawnPlace.Water:
          MapBuildZone waterZone = city.Map.GetBuildingZone(AreaPurpose.Water);
          if (waterZone != null)
          {
            tiles.UnionWith(waterZone.Area);
          }
          break;

        // Every other spawnTerritory value uses the beach zone.
        default:
          MapBuildZone beachBuildingZone = city.Map.GetBuildingZone(AreaPurpose.Beach);
          if (beachBuildingZone != null)
          {
            tiles.UnionWith(beachBuildingZone.Area);
          }
          break;
      }

      // Jobs with a chest reward are limited to territory 1, whether or not it is unlocked. All
      // other jobs lose the cells of every locked territory.
      bool needChest = job.HasChestInReward();
      if (needChest)
      {
        MapTerritory territory = city.Map.GetTerritory(1);
        tiles.IntersectWith(territory.Area);
      }
      else
      {
        // remove locked territories
        foreach (MapTerritory territory in city.Map.Territories.Values)
        {
          if (!city.IsTerritoryUnlocked(territory))
          {
            tiles.ExceptWith(territory.Area);
          }
        }
      }

      // The pooled set is returned before the early null exit so it is not lost from the pool.
      if (tiles.Count <= 0)
      {
        HashSetPool<GridCell>.Lazy.Return(tiles);
        return null;
      }

      for (int i = 0; i < runtimeJobs.size; i++)
      {
        RuntimeJob runtimeJob = runtimeJobs.array[i];
        if (!runtimeJob.playerJob.JobEntity.WorldBased)
        {
          continue;
        }

        Decor decor = runtimeJob.decor;
        if (!decor.IsAlive)
        {
          continue;
        }

        GameObject go = decor.GameObject;
        if (go == null)
        {
          continue;
        }

        // Decor positions come from GridCell.Center, so half a cell is subtracted on x and z
        // before the position is converted back to a cell. That cell is then removed from the
        // candidates.
        tiles.Remove(GridCell.FromPosition(go.transform.position - new Vector3(GridManager.CellSize * 0.5f, 0f, GridManager.CellSize * 0.5f)));
      }

      var gridCellManager = Services.Get<GridCellManager>();
      // Cells that hold a confirmed building are excluded from the random pick.
      GridCell res = tiles.GetRandom(it => !gridCellManager.confirmedBuildings.ContainsKey(it));
      HashSetPool<GridCell>.Lazy.Return(tiles);
      return res;
    }

    /// <summary>
    /// The job is allowed only if the active player's city ID is in the job's cities list.
    /// </summary>
    private static bool SatisfyCity(JobEntity jobEntity)
    {
      PlayerCity city = GameService.ActivePlayer.City;
      var cityId = city.ID;

      return jobEntity.cities.TryContains(cityId);
    }

    /// <summary>
    /// Returns -1 and does nothing else. Scheduled spawns of non-world jobs from Tick therefore
    /// produce no decor.
    /// </summary>
    public int SpawnBuildingDecorJob(JobEntity jobEntity, bool force)
    {
      return -1;
    }

    /// <summary>
    /// Finds saved interactions on unswitched decors in buildings whose decors changed. It visits
    /// them in random order and creates a PlayerJob and runtime job for each one that qualifies.
    /// Every qualifying result is used, not just one.
    /// </summary>
    public void SpawnAlwaysAvailableJob(JobEntity jobEntity)
    {
      if (!SatisfyCity(jobEntity))
      {
        return;
      }

      var objectFromPool = SaveSearchFilter.Lazy;
      // UnswitchedAutojobFilter resets the filter before setting it up, so no settings from an
      // earlier use carry over.
      UnswitchedAutojobFilter(jobEntity, objectFromPool);

      DynamicArray<SaveSearchResult> saveSearchResults = DynamicArray<SaveSearchResult>.Lazy.Get();

      DecorTools.Mono.FindSaveInteractions(objectFromPool, saveSearchResults);

      while (saveSearchResults.Count > 0)
      {
        // A random index followed by RemoveAt drains the list in random order. Each search result
        // is returned to its pool as soon as it has been converted.
        int idx = Random.Range(0, saveSearchResults.Count);
        SaveSearchResult saveSearchResult = saveSearchResults.Get(idx);

        RuntimeSearchResult result = DecorTools.Mono.FillRuntimeData(saveSearchResult);
        saveSearchResults.RemoveAt(idx);
        SaveSearchResult.Lazy.Return(saveSearchResult);

        if (result == null)
        {
          continue;
        }

        // Results whose interaction flags include OtherZoneDependency are skipped.
        bool unlocked = (byte)(result.interactionFlags & InteractionFlags.OtherZoneDependency) ==
                        (byte)InteractionFlags.OtherZoneDependency;
        if (unlocked)
        {
          continue;
        }

        // requiredDecorState is nullable. Results without one cannot give the PlayerJob a state,
        // so they are skipped.
        if (result.requiredDecorState == null)
        {
          continue;
        }

        PlayerJob playerJob = CreatePlayerJob(jobEntity, result.waypointEntity, result.requiredDecorState.Value,
          result.building);

        if (playerJob == null)
        {
          continue;
        }

        // The decor found by the search is passed in, so no decor is looked up or created. No
        // waypoint is passed, so the decor is switched to the job's state and its waypoint is then
        // looked up.
        PrepareDecorToRuntimeJob(playerJob, result.decor);
      }

      // Returns any remaining results and the list itself to their pools.
      SaveSearchResult.Lazy.ReturnAllNotNull(ref saveSearchResults);
    }

    /// <summary>
    /// Returns the existing runtime job for this PlayerJob if there is one. Otherwise it obtains a
    /// decor, and when no waypoint was given it switches the decor and finds the waypoint. It then
    /// registers the job, links it to the waypoint, adds an icon and may attach a ground item. It
    /// returns null if any step fails.
    /// </summary>
    RuntimeJob PrepareDecorToRuntimeJob(PlayerJob playerJob, Decor decor = null, Waypoint waypoint = null)
    {
      if (playerJob == null)
      {
        return null;
      }

      RuntimeJob existingJob = GetRuntimeJob(playerJob);
      if (existingJob != null)
      {
        // its already exist
        return existingJob;
      }

      JobEntity jobEntity = playerJob.JobEntity;

      if (decor == null)
      {
        decor = GetOrCreateJobDecor(playerJob);
        if (decor == null)
        {
          return null;
        }

        // A waypoint passed by the caller cannot belong to a decor fetched just now, so it is
        // dropped and looked up after the state switch.
        waypoint = null;
      }

      // Callers that pass both decor and waypoint, such as AutoCreateJob and GetJob, skip the
      // state switch, because their PlayerJob already uses the decor's current state.
      if (waypoint == null)
      {
        // switch decor to needed state
        decor.SwitchState(playerJob.decorState);

        // decor failed to switch, so lets free it
        if (!decor.IsInState(playerJob.decorState))
        {
          // failed to find state
          decor.Release(false);
          return null;
        }

        // The waypoint must be the one built for the PlayerJob's point entity. If it is missing,
        // the decor is released and the method fails.
        waypoint = decor.currentWaypoints?.FirstOrDefault(x => x.Entity == playerJob.PointEntity);
        if (waypoint == null)
        {
          decor.Release(false);
          return null;
        }
      }

      RuntimeJob runtime = new RuntimeJob(playerJob, decor, waypoint);
      runtimeJobs.Add(runtime);
      // The back link lets GetJobEntity and GetJob find this job from the waypoint.
      waypoint.RuntimeJob = runtime;

      CreateAvailabilityIcon(runtime);

      if (jobEntity.HasTag(GameTags.SPAWN_ITEM))
      {
        List<PeopleItemEntity> peopleItems = GameData.PeopleItems.items;
        // Picks a random item tagged SPAWN_ON_GROUND. Once the item's promise resolves, its
        // GameObject is parented under the decor with zero position and rotation.
        PeopleItemEntity peopleItem = peopleItems.GetRandom(x => x.HasTag(GameTags.SPAWN_ON_GROUND));
        if (peopleItem != null)
        {
          RuntimePeopleItem runtimePeopleItem = RuntimePeopleItemPool.Mono.Get(peopleItem.name);
          if (runtimePeopleItem != null)
          {
            runtimePeopleItem.Load();
            decor.AttachedItem = runtimePeopleItem;
            runtimePeopleItem.Promise()
              .Tap(x =>
            {
              x.GameObject.transform.ChildTo(decor.Transform, Vector3.zero, Vector3.zero);
            });
          }
        }
      }

      // Waypoints are rebuilt after the runtime job has been linked.
      decor.ReinstantiateWaypoints();
      return runtime;
    }

    /// <summary>
    /// World-based jobs get a new GameObject placed at the point and tilted to the terrain normal,
    /// wrapped in a Decor. Building-based jobs search the building's saved interactions for the
    /// waypoint with the job's point entity and return the first runtime result's decor, or null.
    /// </summary>
    private static Decor GetOrCreateJobDecor(PlayerJob playerJob)
    {
      if (playerJob.JobEntity.WorldBased)
      {
        GameObject go = new GameObject("#WorldDecor#" + playerJob.JobEntity.ID);

        ModulePointEntity point = playerJob.PointEntity;
        go.transform.position = point.position;
        go.transform.eulerAngles = point.rotation;

        var ray = new Ray(point.position + Vector3.up * 5, Vector3.down * 10);
        RaycastHit hitInfo;
        if (CameraService.RaycastTerrainOnly(ray, out hitInfo))
        {
          go.transform.eulerAngles = Quaternion.LookRotation(hitInfo.normal).eulerAngles;
        }

        Decor worldDecor = Decor.Create(go, point, null);
        if (worldDecor != null)
        {
          // On every state change, the handler replaces the decor's waypoints with a single
          // Waypoint built at the point. PrepareDecorToRuntimeJob switches the state before it
          // looks up that waypoint.
          worldDecor.OnStateChanged += decor1 =>
          {
            worldDecor.SetCurrentWaypoints(new List<Waypoint>
            {
              new Waypoint(null, point, worldDecor, null)
              {
                position = point.position,
                rotation = Quaternion.Euler(point.rotation)
              }
            });
          };
        }

        return worldDecor;
      }

      DynamicArray<SaveSearchResult> decorSearchResult = DynamicArray<SaveSearchResult>.Lazy.Get();
      SaveSearchFilter searchFilter = SaveSearchFilter.Lazy;
      // Matches the waypoint by its point entity, with every interaction and decor flag allowed,
      // so the search finds the decor in any state.
      searchFilter.waypointFilter = it => it == playerJob.PointEntity;
      searchFilter.interactionFlags = InteractionFlags.All;
      searchFilter.decorFlags = DecorFlags.All;
      DecorTools.Mono.FindSaveInteractions(searchFilter, playerJob.Building, decorSearchResult);

      DynamicArray<RuntimeSearchResult> decorRunResult = DynamicArray<RuntimeSearchResult>.Lazy.Get();
      DecorTools.Mono.FillRuntimeData(decorSearchResult, decorRunResult);
      RuntimeSearchResult result = decorRunResult.FirstOrDefault();
      Decor decor = result?.decor;
      DynamicArray<RuntimeSearchResult>.Lazy.Return(ref decorRunResult);
      SaveSearchResult.Lazy.ReturnAllNotNull(ref decorSearchResult);
      return decor;
    }

    /// <summary>
    /// The overloads convert UIBuildingControl to IPlacingBuilding and then to PlayerBuilding,
    /// passing null along at each step.
    /// </summary>
    private PlayerJob CreatePlayerJob(JobEntity job, ModulePointEntity point, DecorState state, UIBuildingControl building)
    {
      return CreatePlayerJob(job, point, state, building != null ? building.BuildingObject : null);
    }

    private PlayerJob CreatePlayerJob(JobEntity job, ModulePointEntity point, DecorState state,
      IPlacingBuilding building = null)
    {
      return CreatePlayerJob(job, point, state, building?.PlayerBuildingEntity);
    }

    /// <summary>
    /// Returns a new PlayerJob on every call and appends it to the city's saved playerJobs.
    /// JobContractFinished or SpawnSavedDecors later removes it from that list.
    /// </summary>
    private PlayerJob CreatePlayerJob(JobEntity job, ModulePointEntity point, DecorState state, PlayerBuilding building)
    {
      PlayerCity city = GameService.ActivePlayer.City;
      var playerJob = new PlayerJob
      {
        JobEntity = job,
        Building = building,
        PointEntity = point,
        decorState = state,
        city = city
      };

      city.playerJobs.Add(playerJob);
      return playerJob;
    }

    /// <summary>
    /// If the decor already has an icon, it is renamed to the interaction's action. A new icon is
    /// then created from the job's actionIcon prefab and becomes the decor's icon.
    /// </summary>
    public void CreateAvailabilityIcon(RuntimeJob runtimeJob)
    {
      Decor decor = runtimeJob.decor;
      if (decor.AvaliableIcon != null)
      {
        decor.AvaliableIcon.Name = runtimeJob.playerJob.JobEntity.Interaction.action;
      }

      GameObject go = Instantiate(runtimeJob.playerJob.JobEntity.actionIcon);
      UIHoverControl hoverControl = go.RequireComponent<UIHoverControl>();

      Bounds bounds = decor.Transform.GetColliderBounds(false);
      // Uses the collider's top height with the decor pivot's x and z, then raises the icon 0.1
      // units so it sits centered just above the decor.
      Vector3 position = bounds.TopCenter();
      position.x = decor.Transform.position.x;
      position.z = decor.Transform.position.z;

      hoverControl.transform.position = position + Vector3.up * 0.1f;

      // Parenting order: the waypoint's OverrideParent first, then the decor itself if it is a
      // root, else the decor parent's parent. Passing true to SetParent keeps the world position
      // computed above.
      if (runtimeJob.waypoint.OverrideParent)
      {
        go.transform.SetParent(runtimeJob.waypoint.OverrideParent.transform, true);
      }
      else
      {
        if (decor.GameObject.transform.parent == null)
        {
          go.transform.SetParent(decor.GameObject.transform, true);
        }
        else
        {
          go.transform.SetParent(decor.GameObject.transform.parent.parent, true);
        }

      }

      decor.AvaliableIcon = hoverControl;
    }

    /// <summary>
    /// Selects decors already switched into a non-zero state, matching only their current state and
    /// view.
    /// </summary>
    public void SwitchedDecorsFilter(JobEntity jobEntity, SaveSearchFilter saveSearchFilter)
    {
      DecorsFilter(jobEntity, saveSearchFilter);
      saveSearchFilter.decorFlags = DecorFlags.CurrentStateAndView;
      saveSearchFilter.decorSaveFilter = DecorTools.SatisfyNonZeroState;
    }

    /// <summary>
    /// Selects decors not in an active state, in any view, whose saved state is zero.
    /// </summary>
    public void UnswitchedDecorsFilter(JobEntity jobEntity, SaveSearchFilter saveSearchFilter)
    {
      DecorsFilter(jobEntity, saveSearchFilter);
      saveSearchFilter.decorFlags = DecorFlags.NotInActiveState | DecorFlags.AllView;
      saveSearchFilter.decorSaveFilter = DecorTools.SatisfyZeroState;
    }

    private static void DecorsFilter(JobEntity jobEntity, SaveSearchFilter saveSearchFilter)
    {
      // Reset clears earlier settings, since the lines below set only some of the fields.
      saveSearchFilter.Reset();

      saveSearchFilter.buildingFilter =
        playerBuilding => UnswitchedBuildingFilter(playerBuilding, jobEntity);

      saveSearchFilter.interactionFlags = InteractionFlags.OnDecor | InteractionFlags.WithInteraction;

      // The ID is copied into a local so the predicate compares against the value read when the
      // filter is built.
      int interactionId = jobEntity.interactionID;
      saveSearchFilter.waypointFilter =
        entity => entity.HasInteraction && entity.Interaction.ID == interactionId;
    }

    /// <summary>
    /// Same as the unswitched filter, but the building filter also requires Layout.decorsChanged.
    /// This limits the Always pass to buildings whose decors changed.
    /// </summary>
    protected void UnswitchedAutojobFilter(JobEntity jobEntity, SaveSearchFilter saveSearchFilter)
    {
      saveSearchFilter.Reset();

      saveSearchFilter.buildingFilter =
        playerBuilding => playerBuilding.Layout.decorsChanged && UnswitchedBuildingFilter(playerBuilding, jobEntity);

      saveSearchFilter.interactionFlags = InteractionFlags.OnDecor | InteractionFlags.WithInteraction;

      int interactionId = jobEntity.interactionID;
      saveSearchFilter.waypointFilter =
        entity => entity.HasInteraction && entity.Interaction.ID == interactionId;

      saveSearchFilter.decorFlags = DecorFlags.NotInActiveState | DecorFlags.AllView;

      saveSearchFilter.decorSaveFilter = DecorTools.SatisfyZeroState;
    }

    /// <summary>
    /// An empty or null list means no restriction. Example: allowedBuildingTypes empty and
    /// allowedBuildings [12] accepts building ID 12 of any category. The building must also be on
    /// unlocked territory.
    /// </summary>
    private static bool UnswitchedBuildingFilter(PlayerBuilding building, JobEntity jobEntity)
    {
      BuildingEntity buildingEntity = building.GetBuilding();
      bool categorySatisfy = jobEntity.allowedBuildingTypes.IsNullOrEmpty() ||
                             jobEntity.allowedBuildingTypes.Contains(buildingEntity.Category);
      bool buildingSatisfy = jobEntity.allowedBuildings.IsNullOrEmpty() ||
                             jobEntity.allowedBuildings.Contains(buildingEntity.ID);
      return categorySatisfy
             && buildingSatisfy
             && GameService.ActivePlayer.City.Map.IsTerritoryUnlocked(building);
    }

    /// <summary>
    /// Returns the first available job with the waypoint's interaction that can be auto-created, or
    /// any such job when force is set, and that the NPC can do if one is given. Returns null when
    /// the waypoint has no interaction.
    /// </summary>
    public JobEntity AutoJobEntity(ModulePointEntity waypoint, RuntimeNpc runtimeNpc = null, bool force = false)
    {
      if (waypoint.Interaction == null)
      {
        return null;
      }

      for (int i = 0; i < AvailableJobs.Count; i++)
      {
        JobEntity job = AvailableJobs[i];
        bool canSpawn = force || job.CanAutoCreate;
        canSpawn &= job.Interaction == waypoint.Interaction;
        canSpawn &= runtimeNpc == null || runtimeNpc.CanDoInteraction(job.Interaction);
        if (canSpawn)
        {
          return job;
        }
      }

      return null;
    }

    public bool CanAutoCreateJob(Waypoint waypoint, RuntimeNpc runtimeNpc = null)
    {
      return AutoJobEntity(waypoint.Entity, runtimeNpc) != null;
    }

    /// <summary>
    /// The new PlayerJob takes the decor's current state and the waypoint's building. The decor and
    /// waypoint are passed on, so no state switch happens.
    /// </summary>
    public RuntimeJob AutoCreateJob(Waypoint waypoint, RuntimeNpc runtimeNpc = null)
    {
      if (waypoint == null)
      {
        return null;
      }

      JobEntity job = AutoJobEntity(waypoint.Entity, runtimeNpc);
      if (job == null)
      {
        return null;
      }

      PlayerJob playerJob = CreatePlayerJob(job, waypoint.Entity, waypoint.Decor.GetCurrentState(), waypoint.Building);
      return playerJob != null ? PrepareDecorToRuntimeJob(playerJob, waypoint.Decor, waypoint) : null;
    }

    /// <summary>
    /// With an NPC, the job already on the waypoint wins if the NPC can do it or force is set.
    /// Otherwise, or without an NPC, an auto-creatable job is looked up. force also skips the
    /// CanAutoCreate check there.
    /// </summary>
    public JobEntity GetJobEntity(Waypoint waypoint, RuntimeNpc runtimeNpc = null, bool force = false)
    {
      if (runtimeNpc != null && waypoint.RuntimeJob != null)
      {
        if (force || runtimeNpc.CanDoInteraction(waypoint.RuntimeJob.playerJob.JobEntity.Interaction))
        {
          return waypoint.RuntimeJob.playerJob.JobEntity;
        }
      }

      return AutoJobEntity(waypoint.Entity, runtimeNpc, force);
    }

    public bool CanExecuteJob(Waypoint waypoint, RuntimeNpc runtimeNpc = null)
    {
      return GetJobEntity(waypoint, runtimeNpc) != null;
    }

    /// <summary>
    /// True if any current waypoint of the decor has an executable job. False when the decor has no
    /// waypoint list.
    /// </summary>
    public bool CanExecuteJob(Decor decor, RuntimeNpc runtimeNpc)
    {
      List<Waypoint> waypoints = decor.currentWaypoints;
      if (waypoints == null)
      {
        return false;
      }

      for (int i = 0; i < waypoints.Count; i++)
      {
        Waypoint waypoint = waypoints[i];
        if (CanExecuteJob(waypoint, runtimeNpc))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Checks go from broad to narrow: building busy, then decor blocked, then waypoint busy, and
    /// finally whether any job resolves.
    /// </summary>
    public bool CanExecuteJobNow(Waypoint waypoint, RuntimeNpc runtimeNpc)
    {
      if (waypoint.Building.Busy)
      {
        return false;
      }

      if (waypoint.IsOnDecor && !CanExecuteJobNowOnDecor(waypoint.Decor))
      {
        return false;
      }

      return CanExecuteJobNowOnWaypoint(waypoint, runtimeNpc);
    }

    /// <summary>
    /// Unlike the waypoint overload, this one allows a decor without a building.
    /// </summary>
    public bool CanExecuteJobNow(Decor decor, RuntimeNpc runtimeNpc)
    {
      if (decor.Building != null && decor.Building.Busy)
      {
        return false;
      }

      if (!CanExecuteJobNowOnDecor(decor))
      {
        return false;
      }

      List<Waypoint> waypoints = decor.currentWaypoints;
      if (waypoints == null)
      {
        return false;
      }

      for (int i = 0; i < waypoints.Count; i++)
      {
        Waypoint waypoint = waypoints[i];
        if (CanExecuteJobNowOnWaypoint(waypoint, runtimeNpc))
        {
          return true;
        }
      }

      return false;
    }

    private bool CanExecuteJobNowOnWaypoint(Waypoint waypoint, RuntimeNpc runtimeNpc)
    {
      if (waypoint.Busy)
      {
        return false;
      }

      return CanExecuteJob(waypoint, runtimeNpc);
    }

    /// <summary>
    /// A decor without a view, or in a building whose contract has a job, cannot take a job right
    /// now.
    /// </summary>
    private bool CanExecuteJobNowOnDecor(Decor decor)
    {
      if (!decor.PointEntity.HasDecorView)
      {
        return false;
      }

      if (decor.Building != null)
      {
        PlayerBuilding playerBuilding = decor.Building.PlayerBuildingEntity;
        if (playerBuilding.HasContract() && playerBuilding.Contract.JobEntity != null)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Reuses the waypoint's runtime job if it is for the resolved job entity. Otherwise it creates
    /// a new PlayerJob from the decor's current state and links it to this waypoint.
    /// </summary>
    public RuntimeJob GetJob(Waypoint waypoint, RuntimeNpc runtimeNpc = null, bool force = false)
    {
      JobEntity job = GetJobEntity(waypoint, runtimeNpc, force);
      if (job == null)
      {
        return null;
      }

      if (waypoint.RuntimeJob != null && waypoint.RuntimeJob.playerJob.JobEntity == job)
      {
        return waypoint.RuntimeJob;
      }

      PlayerJob playerJob = CreatePlayerJob(job, waypoint.Entity, waypoint.Decor.GetCurrentState(), waypoint.Building);
      return playerJob != null ? PrepareDecorToRuntimeJob(playerJob, waypoint.Decor, waypoint) : null;
    }

    /// <summary>
    /// Returns the first job that any of the decor's waypoints yields, in list order.
    /// </summary>
    public RuntimeJob GetJob(Decor decor, RuntimeNpc runtimeNpc = null, bool force = false)
    {
      List<Waypoint> waypoints = decor.currentWaypoints;
      if (waypoints == null)
      {
        return null;
      }

      for (int i = 0; i < waypoints.Count; i++)
      {
        Waypoint waypoint = waypoints[i];
        RuntimeJob job = GetJob(waypoint, runtimeNpc, force);
        if (job != null)
        {
          return job;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns -1 if a building job's outcome cannot be deposited, after showing a window.
    /// Otherwise it removes the saved job and updates NPC mood, quests, counters, decor state and
    /// effects, handles world decor rewards, starts the NPC's finishing animation, frees the
    /// waypoint and returns 0.
    /// </summary>
    public int JobContractFinished(RuntimeJob runtimeJob, RuntimeNpc runtimeNpc)
    {
      DynamicArray<GameEntityTransfer> jobOutcome = DynamicArray<GameEntityTransfer>.Lazy.Get();

      runtimeJob.playerJob.JobEntity.GetOutcome(jobOutcome);

      var player = GameService.ActivePlayer;
      // The deposit check runs only for building jobs. World-based outcomes are deposited in
      // FinishJobOnWorldDecor.
      if (!runtimeJob.playerJob.JobEntity.WorldBased)
      {
        for (int i = 0; i < jobOutcome.size; i++)
        {
          GameEntityTransfer entityTransfer = jobOutcome.array[i];
          if (!player.CanDeposit(entityTransfer))
          {
            WindowService.ShowDepositMoreItemsWindow(GameService.ActivePlayer, runtimeJob.playerJob.JobEntity,
              entityTransfer);
            return -1;
          }
        }
      }

      // The saved PlayerJob is removed first, so it is not restored again on the next
      // SpawnSavedDecors.
      runtimeJob.playerJob.city.playerJobs.Remove(runtimeJob.playerJob);

      if (runtimeNpc != null)
      {
        // Only citizens whose current behavior is a player-initiated job are made happy.
        var jobBehavior = runtimeNpc.BehaviorController.CurrentBehavior as JobBehaviorDescription;
        if (runtimeNpc is RuntimeCitizen)
        {
          // if job was player created then mark npc as satisfied
          if (jobBehavior != null && jobBehavior.jobInitiator == JobInitiator.Player)
          {
            runtimeNpc.Mood = Mood.Happy;
            runtimeNpc.npcViewSettings.ApplyMood(Mood.Happy);
          }
        }
      }

      QuestService.Advance(JobAdvanceData.Complete(runtimeJob.playerJob.JobEntity));

      Waypoint waypoint = runtimeJob.waypoint;
      PlayerBuilding building = runtimeJob.playerJob.Building;
      if (building != null)
      {
        // Increments by 1 the building's counter keyed by the interaction's animation.
        building.Counter.Modify(
          new ConstructionCounter.Key(ConstructionCounter.CUSTOMER_ANIMATION, waypoint.Interaction.animation), 1);
      }

      PeopleItemEntity currentAttachedItem = null;
      Decor decor = runtimeJob.decor;
      if (decor != null)
      {
        NPCHumanoid npcHumanoid = runtimeNpc?.humanoid;
        if (npcHumanoid != null)
        {
          QuestService.Advance(CreatureAdvanceData.Work(npcHumanoid, 1));
        }

        // The decor advances only if the waypoint switches state and the current state has the
        // OnFinish trigger. It moves to the next state index and keeps its view, for example state
        // 1 to state 2.
        if (waypoint.StateSwitch
            && decor.CurrentStateEntity != null
            && (decor.CurrentStateEntity.switchTrigger & DecorSwitchTrigger.OnFinish) != 0)
        {
          decor.SwitchState(decor.CurrentStateIndex + 1, decor.CurrentViewIndex);

          // The attached item is released, but its entity is kept so FinishingJob can put it on
          // the NPC.
          if (decor.AttachedItem != null)
          {
            currentAttachedItem = decor.AttachedItem.PeopleItemEntity;
            decor.AttachedItem.Release();
            decor.AttachedItem = null;
          }

          if (!runtimeJob.playerJob.JobEntity.WorldBased && decor.CurrentStateIndex > 0)
          {
            // force is set and no NPC is passed, so the CanAutoCreate and NPC capability checks
            // are skipped when the next job is picked on this building decor.
            RuntimeJob nextJob = GetJob(decor, null, true);
            if (nextJob == null)
            {
              Debug.LogError("Failed to create next runtime job when current job has finished");
            }
            else
            {
              decor.ReinstantiateWaypoints();
            }
          }
        }

        decor.LockDecorAlpha(false);
        decor.HasActivity = false;
        IPlacingBuilding placingBuilding = building?.GetPlacingBuilding();


        if (waypoint.HasInteraction)
        {
          // Professionals drop the outcome visuals at the building, gain 50 XP, and mark the
          // proficiency window for refresh.
          if (waypoint.Interaction.HasProf && npcHumanoid != null && npcHumanoid.RuntimeNpc is RuntimeProfessional)
          {
            if (placingBuilding != null)
            {
              DropBanana(placingBuilding.BuildingIconManager.dropControl, jobOutcome, DropBehaviour.DropAfterJob);
            }

            var pro = npcHumanoid.RuntimeNpc as RuntimeProfessional;
            PlayerProf playerProf = pro.model;
            playerProf.Proficiency.GiveXP(50);
            WindowService.ProfContextWindow.SetDirty();
          }

          string effect = waypoint.Interaction.completeEffect;
          if (!effect.IsNullOrEmpty() && placingBuilding != null)
          {
            // The effect is launched 5 units above the top center of the decor's colliders.
            var position = decor.Transform.GetColliderBounds().TopCenter() + Vector3.up * 5f;
            placingBuilding.BuildingIconManager.LaunchEffect(effect, position);
          }
        }
      }

      if (waypoint.Group != null)
      {
        waypoint.Group.InteractionFinished();
      }

      if (runtimeJob.playerJob.JobEntity.WorldBased)
      {
        PickupItemEvent.COLLECTED.Emit(runtimeJob.playerJob.JobEntity);
        // Quest progress for world decor is advanced only for jobs without a chest reward.
        if (!runtimeJob.playerJob.JobEntity.HasChestInReward())
        {
          QuestService.Advance(JobAdvanceData.CompleteWorldDecor(runtimeJob.playerJob.JobEntity));
        }

        FinishJobOnWorldDecor(runtimeJob, jobOutcome);
      }

      // The lines after this call do not wait for the coroutine. The NPC returns to wandering and
      // takes its next behavior only when the promise completes.
      FinishingJob(runtimeJob, runtimeNpc, currentAttachedItem).AsPromise().Done(() =>
      {
        if (runtimeNpc != null)
        {
          runtimeNpc.SetDefaultWandering();
          runtimeNpc.BehaviorController.ApplyNextBehavior();
        }
      });

      // Frees the waypoint and drops its runtime job from the live list and from the waypoint
      // link.
      waypoint.Busy = false;
      runtimeJobs.Remove(waypoint.RuntimeJob);
      waypoint.RuntimeJob = null;
      DynamicArray<GameEntityTransfer>.Lazy.Return(jobOutcome);
      return 0;
    }

    /// <summary>
    /// Bobs the decor up 10 units and to 1.5x scale, ping-pong over two cycles of 0.3, then
    /// releases it and destroys its hierarchy root. It also creates a temporary drop point above
    /// the decor to show the reward drop, and deposits every outcome as a job reward.
    /// </summary>
    private void FinishJobOnWorldDecor(RuntimeJob runtimeJob, DynamicArray<GameEntityTransfer> jobOutcome)
    {
      Decor decor = runtimeJob.decor;

      var decorTransform = decor.GameObject.transform;
      var startPos = new MotionValue<Vector3>
      {
        easing = new SineEase
        {
          EaseMode = EasingMode.EaseInOut,
        }
      };
      startPos.from.UseConstant(decorTransform.position);
      startPos.to.UseConstant(decorTransform.position + Vector3.up * 10f);

      var startScale = new MotionValue<Vector3>
      {
        easing = new SineEase
        {
          EaseMode = EasingMode.EaseInOut,
        }
      };
      startScale.from.UseConstant(decorTransform.localScale);
      startScale.to.UseConstant(decorTransform.localScale * 1.5f);

      AnonymousMotionList anonymousMotion = decor.GameObject.RequireComponent<AnonymousMotionList>();
      anonymousMotion.LazyDrivers.Add(new AnonymousMotionDriver<Vector3>(startPos, () => decorTransform.position,
        it => decorTransform.position = it));
      anonymousMotion.LazyDrivers.Add(new AnonymousMotionDriver<Vector3>(startScale, () => decorTransform.localScale,
        it => decorTransform.localScale = it));
      anonymousMotion.Playback.Options.Duration(0.3f);
      anonymousMotion.Playback.Options.style = PlayStyle.PingPong;
      anonymousMotion.Playback.Options.cycles = 2;
      // The motion is reset to its start before playing, so it begins from the positions captured
      // above.
      anonymousMotion.AdvanceMotionTo(0f);
      anonymousMotion.PlayMotion(true);
      anonymousMotion.WaitMotionComplete().Done(() =>
      {
        decor.Release(true).Done(() =>
        {
          if (decor.GameObject == null)
          {
            return;
          }

          // The root is read before the decor is detached. If the decor was itself the root, its
          // own GameObject is destroyed.
          Transform root = decor.GameObject.transform.root;
          decor.GameObject.transform.parent = null;
          root.gameObject.Destroy();
        });
      });

      // A temporary drop anchor 10 units above the decor, queued in the window system with
      // priority -999 and delay 0.5, and destroyed after PromiseHelpers.Delay(10).
      var attachPoint = new GameObject("#FakeDropPoint");
      var queueObject = new GameQueueObject
      {
        Priority = -999,
        Context = attachPoint,
        Delay = 0.5f
      };

      WindowSystem.Mono.Queue.Enqueue(queueObject);
      attachPoint.transform.parent = null;
      attachPoint.transform.position = decorTransform.position + Vector3.up * 10f;
      UIDropControl dropControl = attachPoint.RequireComponent<UIDropControl>();

      PromiseHelpers.Delay(10).Done(() => attachPoint.Destroy());

      dropControl.attachPoint = attachPoint.transform;

      DropBanana(dropControl, jobOutcome, DropBehaviour.DropFromDecor);

      for (int i = 0; i < jobOutcome.size; i++)
      {
        GameEntityTransfer entityTransfer = jobOutcome.array[i];
        // Deposits each outcome with JobReward genesis. For world-based jobs, this is where the
        // reward is granted.
        GameService.ActivePlayerService.Deposit(entityTransfer, GameTransferGenesis.JobReward);
      }
    }

    /// <summary>
    /// Does nothing without an NPC. Otherwise it plays idle, waits for the job animation's
    /// transition to end if it was tracked, resets the outfit and applies the carried item. A
    /// focused NPC then looks at the camera and plays its celebration.
    /// </summary>
    protected IEnumerator FinishingJob(RuntimeJob runtimeJob, RuntimeNpc runtimeNpc,
      PeopleItemEntity attachedPeopleItemEntity = null)
    {
      if (runtimeNpc == null)
      {
        yield break;
      }

      runtimeNpc.animationPlayer.Play("idle", "idle").AsPromise();

      AnimationPlaybackInfo jobAnimState = runtimeNpc.animationPlayer.GetLast(runtimeJob.playerJob.JobEntity.Interaction.animation);
      if (jobAnimState != null)
      {
        AnimatorStateTracker tracker = AnimatorStateTracker.Get(runtimeNpc.GameObject);
        yield return tracker.WaitForTransitionEnd(jobAnimState.stateName);
      }

      runtimeNpc.outfitter.EmptyAllSlots();
      runtimeNpc.npcViewSettings.RestoreDefaultOutfit();
      // The list holds the single item entity, which is null when no item was attached.
      runtimeNpc.outfitter.ApplyItems(new List<PeopleItemEntity> { attachedPeopleItemEntity });

      if (runtimeNpc.Focuser.IsFocused)
      {
        runtimeNpc.engine.LookAt(CameraControl.Mono.camera.transform);
        yield return runtimeNpc.peopleView.PlayYouDaMan();
      }
    }

    /// <summary>
    /// Turns the outcome into drop content, sets the given behaviour on each non-null entry, and
    /// drops it at the control. Nothing is dropped when the content is empty.
    /// </summary>
    private static void DropBanana(UIDropControl dropControl, DynamicArray<GameEntityTransfer> jobOutcome,
      DropBehaviour behaviour = DropBehaviour.DropAfterJob)
    {
      List<DropContent> dropContent = new List<DropContent>();
      DropContent.GetDropContentData(jobOutcome, dropContent);

      if (dropContent.IsNullOrEmpty())
      {
        return;
      }

      for (int i = 0; i < dropContent.Count; i++)
      {
        DropContent drop = dropContent[i];
        if (drop != null)
        {
          drop.Behaviour = behaviour;
        }
      }

      dropControl.Drop(dropContent);
    }

    /// <summary>
    /// Linear search by reference that returns the first runtime job for this PlayerJob, or null.
    /// </summary>
    public RuntimeJob GetRuntimeJob(PlayerJob playerJob)
    {
      for (int i = 0; i < runtimeJobs.size; i++)
      {
        RuntimeJob job = runtimeJobs.array[i];
        if (job.playerJob == playerJob)
        {
          return job;
        }
      }

      return null;
    }

    /// <summary>
    /// Several runtime jobs can share a job entity. This returns the first one in list order, or
    /// null.
    /// </summary>
    public RuntimeJob GetRuntimeJob(JobEntity job)
    {
      for (int i = 0; i < runtimeJobs.size; i++)
      {
        RuntimeJob runtimeJob = runtimeJobs.array[i];
        if (runtimeJob.playerJob.JobEntity == job)
        {
          return runtimeJob;
        }
      }

      return null;
    }
  }
}
