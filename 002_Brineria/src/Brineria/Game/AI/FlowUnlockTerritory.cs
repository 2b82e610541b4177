/*
 * Plays the scene that unlocks a territory for a building. The scene either has the mayor smash
 * the expansion sign or, when requireMayor is false, opens the territory at once. Initialization
 * does work only with the mayor: it finds a meeting waypoint and spawns the mayor silently.
 * ExecuteFlow queues a UI entry, closes the construction context window, and then frames the
 * building. With the mayor, it teleports the mayor beside the building and runs a random smash
 * animation. PostOpenEffect, whichever way it is triggered, squashes and destroys an EXPAND-tagged
 * building and removes the territory's veil buildings. The state field records which camera view
 * DoGetFocus restores when the flow regains focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;

using Brineria.Collections;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Commands;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.UI;

using Brineria.Motion;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Serialization;
using BRARIMEX.Utility;

using UnityEngine;
using Promises;


namespace Brineria.Game.AI
{
  public class FlowUnlockTerritory : FlowFocusObject
  {
    enum FlowUnlockTerritoryState
    {
      ShowExpand,
      ShowNpc
    }

    /// <summary>
    /// Chooses between the mayor scene and the direct unlock; it must be set before initialization,
    /// because TryInitialize checks it to decide whether to spawn the mayor.
    /// </summary>
    public bool requireMayor = false;

    protected GameQueueObject queueObject;
    private readonly TerritoryEntity territory;
    private RuntimeSpecialCitizen mayor;

    FlowUnlockTerritoryState state;

    /// <summary>
    /// Each entry pairs the humanoid activity that starts a smash with the animator state name
    /// whose transition end ExecuteFlow waits for; one entry is picked at random per run.
    /// </summary>
    readonly List<SmashConfig> SMASH_CONFIGS = new List<SmashConfig>
    {
      new SmashConfig {activity = Activity.SmashSign2, actionName = "mayor_smash 0"},
      new SmashConfig {activity = Activity.SmashSign1, actionName = "mayor_smash"}
    };

    internal struct SmashConfig
    {
      public Activity activity;
      public string actionName;
    }

    #region Get
    public FlowUnlockTerritory(TerritoryEntity territory, PlayerBuilding building) : base(building)
    {
      this.territory = territory;
    }

    /// <summary>
    /// Returns null when there is no building or no player building entity, so callers must check
    /// before starting the flow.
    /// </summary>
    public static FlowUnlockTerritory Get(TerritoryEntity territory, IPlacingBuilding building)
    {
      if (building == null || building.PlayerBuildingEntity == null)
      {
        return null;
      }

      var flow = new FlowUnlockTerritory(territory, building.PlayerBuildingEntity);

      return flow;
    }
    #endregion

    public override string GetName()
    {
      return "FlowUnlockTerritory";
    }

    protected override IPromise DoInitialize()
    {
      return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
    }

    protected IEnumerator TryInitialize()
    {
      if (requireMayor)
      {
        // The meeting waypoint is resolved asynchronously and stored in spawnWaypoint, which is
        // later used as the mayor's teleport target.
        yield return
          BRARIMEX.Promise.Yield(AITools.ProfessionalMeetTheWaypoint(playerBuilding).Tap(it => { spawnWaypoint = it; }));

        if (spawnWaypoint == null)
        {
          Fail(FAILED_WAYPOINT_INITIALIZATION);
          yield break;
        }

        npcManager.UpdateRuntimeFromModel();
        mayor = NpcTools.GetMayor();

        if (mayor == null)
        {
          Fail(UNABLE_TO_GET_PROFESSIONAL);
          yield break;
        }

        // The mayor is spawned silently, and the flow fails if no view results.
        mayor.TrySilentSpawnView();
        if (!mayor.HasView)
        {
          Fail(UNABLE_TO_GET_PROFESSIONAL);
          yield break;
        }

        if (mayor != null)
          mayor.SetFlow(this);
      }
    }

    protected override void DoStart()
    {
      FlowProcess = ExecuteFlow().AsCancelable();
    }

    IEnumerator ExecuteFlow()
    {
      queueObject = new GameQueueObject
      {
        Context = this,
        Priority = -999,

        Func = (a) => { },
      };

      WindowSystem.Mono.Queue.Enqueue(queueObject);

      FlowState = FlowState.Running;

      var contextController = WindowService.ContractWindow as uGUIConstructionContextController;
      if (contextController)
      {
        contextController.Close();
      }

      // With this state a regained focus reframes the building through FocusExpand, until the
      // mayor has arrived.
      state = FlowUnlockTerritoryState.ShowNpc;
      // FocusExpand returns a rejected promise when requireMayor is false or there is no placing
      // building, so only the mayor path gets this camera move.
      yield return FocusExpand();


      if (requireMayor)
      {
        var humanoid = mayor.humanoid;
        humanoid.Activity = Activity.Stand;
        // The mayor is made transparent and fades in, while head tracking is disabled until the
        // smash is over.
        mayor.SetAlpha(0f);
        mayor.StartAlpha(1f);
        var headTracker = humanoid.DisableTracking();

        // Teleports the mayor to the meeting waypoint, facing the building's center point.
        yield return
          humanoid.HardTeleport(spawnWaypoint,
            () => placingBuilding.StaticToCenterPoint());

        // From here a regained focus uses FocusAnimation, and that view is also started now
        // without waiting.
        state = FlowUnlockTerritoryState.ShowExpand;
        FocusAnimation().AsPromise();

        var config = SMASH_CONFIGS.GetRandom();

        humanoid.Activity = config.activity;
        // The view's wasSmashed flag is cleared before the animation, and its raising triggers the
        // open effect at the moment of impact.
        humanoid.view.wasSmashed = false;

        PromiseHelpers.WhenFunc(() => humanoid.view.wasSmashed).Done(() =>
        {
          PostOpenEffect().AsPromise();
        });

        var tracker = AnimatorStateTracker.Get(humanoid.gameObject);
        yield return tracker.WaitForTransitionEnd(config.actionName);

        // If the flag never rose during the animation, the effect runs here instead, so it still
        // happens once.
        if (!humanoid.view.wasSmashed)
        {
          Debug.LogError("You're not fired event SmashExpand");

          PostOpenEffect().AsPromise();
        }

        headTracker.TryDispose();

        humanoid.Activity = Activity.Stand;
        mayor.SetAlpha(1f);
        // The mayor fades out and the flow waits for it before finishing; FreeMayor then returns
        // the mayor to silent spawning.
        yield return mayor.StartAlpha(0f);
      }
      else
      {
        yield return PostOpenEffect();
      }

      FlowState = FlowState.Finished;


      // The queue entry is released before the mayor is freed and the UI blur is applied.
      CompleteQueueObject();
      FreeMayor();

      FocusService.Mono.UI.Blur(true);
    }

    IEnumerator PostOpenEffect()
    {
      // Only an EXPAND-tagged building is smashed; the territory's veils are removed either way.
      if (placingBuilding != null && buildingEntity.HasTag(GameTags.EXPAND))
      {
        yield return SmashBuilding(placingBuilding).AsPromise();
      }

      HideVeilBuildings(territory);
    }

    public static void HideVeilBuildings(TerritoryEntity territory)
    {
      // A pooled array is borrowed, filled with the territory's veil buildings and returned to the
      // pool after the loop.
      var veilBuildings = DynamicArray<IPlacingBuilding>.Lazy.Get();

      var city = GameService.ActivePlayer.City;
      var mapTerritory = city.Map.GetTerritory(territory);

      if (AITools.GetTerritoryVeils(mapTerritory, veilBuildings) <= 0)
      {
        return;
      }

      for (var i = 0; i < veilBuildings.Count; i++)
      {
        var veilBuilding = veilBuildings[i];
        // Each veil is destroyed without waiting for it, so all destructions start in the same
        // frame.
        GameState.DestroyBuildingFLow(veilBuilding, false).AsPromise();
      }

      DynamicArray<IPlacingBuilding>.Lazy.Return(veilBuildings);
    }

    IEnumerator SmashBuilding(IPlacingBuilding building)
    {
      if (building == null)
      {
        yield break;
      }

      var iconTransform = building.BuildingIconManager.gameObject.transform;
      var localScale = iconTransform.localScale;
      var targetScale = localScale;
      // The icon is squashed to 5% of its height with a back-ease-out overshoot. For example, y 1
      // goes to 0.05 over 0.3 s.
      targetScale.y *= 0.05f;

      var bounceEase = new BackEase {EaseMode = EasingMode.EaseOut};
      yield return iconTransform.LinearSmoothScale(localScale, targetScale, 0.3f, bounceEase);

      yield return new WaitForSeconds(0.3f);
      yield return GameState.DestroyBuildingFLow(building, false);

      yield return new WaitForSeconds(0.5f);

      // The icon's original scale is restored after the building is destroyed.
      iconTransform.localScale = localScale;
    }

    IPromise FocusExpand()
    {
      if (!requireMayor || placingBuilding == null)
      {
        return Defer.Reject();
      }

      // A following camera gets its own controller, and otherwise the shared lazy instance is
      // reused.
      var pController = NeedFollow
        ? new CameraPointViewByLiveBounds()
        : CameraPointViewByLiveBounds.Lazy;

      var result = CameraService.FocusToConstructionByZonePointView(pController, placingBuilding, 40f, 80f, 0.6f,
        0.8f);
      if (result < 0)
      {
        return Defer.Reject();
      }

      return ViewTo(pController);
    }

    IPromise FocusAnimation()
    {
      var pointViewController = NeedFollow
        ? new CameraPointViewByLiveBounds()
        : CameraPointViewByLiveBounds.Lazy;

      var bounds = placingBuilding.BuildingIconManager.GetBounds();
      var center = bounds.center;
      var extent = bounds.extents;
      // The icon bounds are stretched to four times their half-height and moved so the box rests
      // on y 0. For example, extents.y 2 becomes 8, center.y becomes 8, and the box spans 0 to 16.
      extent.y *= 4;
      center.y = extent.y;
      bounds.center = center;
      bounds.extents = extent;

      var result =
        CameraService.FocusToConstructionByZonePointView(pointViewController, bounds,
          CameraControl.Mono.GetDirection(), 0.6f, 0.8f);
      if (result < 0)
      {
        return Defer.Reject();
      }

      return ViewTo(pointViewController);
    }

    private void FreeMayor()
    {
      if (requireMayor)
      {
        // Despawning the view and then silently spawning the mayor returns the mayor from this
        // scene to the city's normal NPC handling.
        npcCityManager.DespawnView(mayor);
        npcCityManager.DoSilentSpawn(mayor);
      }
    }

    private void CompleteQueueObject()
    {
      // This can be called from both DoLoseFocus and the end of the flow; clearing the field makes
      // the second call do nothing.
      if (queueObject == null)
      {
        return;
      }

      queueObject.Complete();
      queueObject = null;
    }

    protected override void DoGetFocus()
    {
      base.DoGetFocus();

      // The camera is reapplied only while the flow is running, according to the stored state.
      if (!this.IsRunning())
      {
        return;
      }

      switch (state)
      {
        case FlowUnlockTerritoryState.ShowExpand:
          FocusAnimation();
          break;
        case FlowUnlockTerritoryState.ShowNpc:
          FocusExpand();
          break;
      }
    }

    protected override void DoLoseFocus()
    {
      base.DoLoseFocus();

      // Losing focus releases the UI queue entry immediately and does not wait for the scene to
      // end.
      CompleteQueueObject();
    }
  }
}
