/*
 * Shows the territory-expansion prompt for a building without any NPC scene, and no initialization
 * work is needed. ExecuteFlow highlights the building's UI control, moves the camera over the
 * territory, and emits a ShowExpandTerritoryEvent naming the building and the territory. It then
 * waits one frame plus one second and finishes. If the flow regains focus while running, the
 * territory view is applied again, and losing focus makes the camera stop following.
 */
using System;
using System.Collections;

using CityBuilder.Buildings.Data;
using Brineria.Collections;
using Brineria.Game.Commands;
using Brineria.Game.UI;
using Brineria.MVCS;

using Promises;
using UnityEngine;

namespace Brineria.Game.AI
{
  public class FlowUnlockTerritoryAssist : FlowFocusObject
  {
    public readonly MapTerritory territory;
    private GameQueueObject queueObject;

    public FlowUnlockTerritoryAssist(MapTerritory territory, PlayerBuilding building) : base(building)
    {
      this.territory = territory;
    }

    public override string GetName()
    {
      return "FlowUnlockTerritoryAssist";
    }

    protected override IPromise DoInitialize()
    {
      return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
    }

    protected IEnumerator TryInitialize()
    {
      yield break;
    }

    /// <summary>
    /// Returns null when there is no building or player building entity, so callers must check
    /// before starting the flow.
    /// </summary>
    public static FlowUnlockTerritoryAssist Get(MapTerritory territory, IPlacingBuilding building)
    {
      if (building == null || building.PlayerBuildingEntity == null)
      {
        return null;
      }

      var flow = new FlowUnlockTerritoryAssist(territory, building.PlayerBuildingEntity);

      return flow;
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
        Priority = -1000,

        Func = (a) => { },
      };

      FlowState = FlowState.Running;

      // The highlight is skipped if the building has no UI control.
      var placing = UIBuildingControl.ByEntity(playerBuilding);
      if (placing != null)
      {
        placing.Focuser.SetHighlight(true);
      }

      var focusTerritory = FocusTerritory();
      yield return focusTerritory;

      // The event is emitted only after the camera move has finished.
      Context.Game.Emit(new ShowExpandTerritoryEvent
      {
        construction = playerBuilding,
        territory = territory.TerritoryEntity
      });
      yield return null;

      yield return new WaitForSeconds(1f);

      FlowState = FlowState.Finished;
      CompleteQueueObject();
    }

    private void CompleteQueueObject()
    {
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

      if (!this.IsRunning())
      {
        return;
      }

      FocusTerritory();
    }

    protected override void DoLoseFocus()
    {
      base.DoLoseFocus();
      Unfollow();
    }

    /// <summary>
    /// Always true, so FocusTerritory always creates a new controller, and losing focus calls
    /// Unfollow.
    /// </summary>
    protected override bool NeedFollow
    {
      get { return true; }
    }

    private IPromise FocusTerritory()
    {
      var pointViewController = NeedFollow
        ? new CameraPointViewByLivePoints()
        : CameraPointViewByLivePoints.Lazy;

      TerritoryDelimiterManager.FocusTerritory(pointViewController, territory, 0.1f, 1f);
      // The territory framing is applied first, and the zone UI is then turned off on the
      // controller before the camera moves.
      pointViewController.UseZoneUI = false;

      return ViewTo(pointViewController);
    }
  }
}
