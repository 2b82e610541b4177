/*
 * Defines validators that ExecuteEventsHooks consults before each hooked uGUI event; if any
 * enabled validator's IsEventValid returns false, that event is dropped. Disposing a validator
 * with AutoClear set asks ExecuteEventsHooks to purge null and disposed entries from its shared
 * list.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
  public abstract class ExecuteEventValidation : RuntimeComponent, IExecuteEventValidation
  {
    public bool AutoClear
    {
      get { return objectState[7]; }
      set { objectState[7] = value; }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (AutoClear)
      {
        ExecuteEventsHooks.UpdateValidations();
      }
    }

    public class Anonymous : ExecuteEventValidation
    {
      public Func<BaseEventData, EventTriggerType, bool> function;

      public Anonymous(Func<BaseEventData, EventTriggerType, bool> function)
      {
        this.AutoClear = true;
        this.function = function;
      }

      public override bool IsEventValid(BaseEventData eventData, EventTriggerType eventID)
      {
        // A null function approves the event, so an Anonymous built with no delegate lets every
        // event through.
        return function == null || function(eventData, eventID);
      }
    }

    public abstract bool IsEventValid(BaseEventData eventData, EventTriggerType eventID);
  }
}
