using System.Collections;
using UnityEngine;

namespace Brineria.Automation
{
  /// <summary>
  /// A tap on touch slot 0 spread over four steps, so press, stationary, release and removal each
  /// last at least one step.
  /// </summary>
  public class ClickRoutine : RoutineWork
  {
    public int pointerID;
    public Vector2 position;

    public override IEnumerator CreateWork()
    {
      var input    = RedefineInput.Default;

      // Teleport the touch to the target position:
      input.PressTouch(0, position);
      yield return null;

      // Mimic a touch by making the touch stationary, which will change the position on the next round. (avoid teleport).
      input.StationaryTouch(0);
      yield return null;

      // Release and remove the touch on the following rounds:
      input.ReleaseTouch(0);

      yield return null;
      input.RemoveTouch(0);
    }
  }
}
