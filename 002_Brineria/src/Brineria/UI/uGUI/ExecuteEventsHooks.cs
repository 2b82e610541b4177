/*
 * Intercepts uGUI event dispatch by using reflection to swap the private static functors in
 * ExecuteEvents for wrappers defined here. Each wrapper first asks the enabled validators in a
 * shared list whether the event may go ahead. It then runs the BeforeEvent subscribers, the
 * original functor captured in defaultFunctions, the same event on a persistent generic
 * GameObject, and finally the AfterEvent subscribers. A wrapper is installed the first time
 * Subscribe, Ticket or RequireHook names its event, and it stays installed. Validators and hooks
 * live in static lists shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

using UnityEngine;
using UnityEngine.EventSystems;

using Fabric;

using BRARIMEX;

namespace Brineria.UI.uGUI
{
  public static class ExecuteEventsHooks
  {
    /// <summary>
    /// Chooses whether a subscriber runs before or after the original handler of an event.
    /// </summary>
    public enum HookType : byte
    {
      BeforeEvent,
      AfterEvent
    }

    /// <summary>
    /// Every wrapper reads this field directly. It stays null until GenericEventHandler is first
    /// read, and until then the generic dispatch step gets a null target and does nothing.
    /// </summary>
    private static GameObject anyEventHandler;

    public static GameObject GenericEventHandler
    {
      get
      {
        // Unity's bool conversion is false for a destroyed object as well as for null, so a
        // destroyed handler object is replaced by a new one.
        if (anyEventHandler) return anyEventHandler;

        anyEventHandler = new GameObject("#uGUIGenericEvents");
        // Keeps the object across scene loads, so components added to it go on receiving every
        // hooked event.
        UnityEngine.Object.DontDestroyOnLoad(anyEventHandler);

        return anyEventHandler;
      }
    }

    /// <summary>
    /// Subscriber list for one (event, hook type) pair. GetHook is the only place that creates
    /// instances, and it returns an existing match before creating one, so each pair occurs at most
    /// once.
    /// </summary>
    private class Hook
    {
      public readonly HookType hookType;
      public readonly EventTriggerType eventID;

      public EventList<ExecuteEvents.EventFunction<IEventSystemHandler>> events;

      public Hook(EventTriggerType eventID, HookType hookType)
      {
        this.hookType = hookType;
        this.eventID = eventID;
      }
    }

    /// <summary>
    /// Ties a subscription to disposal: construction subscribes the action, and Dispose
    /// unsubscribes the same action for the same event and hook type.
    /// </summary>
    private class TemporaryHook: TinyDisposableObject
    {
      private readonly HookType _hookType;
      private readonly EventTriggerType _eventID;
      private readonly ExecuteEvents.EventFunction<IEventSystemHandler> _action;
      public TemporaryHook(EventTriggerType eventID, HookType hookType, ExecuteEvents.EventFunction<IEventSystemHandler> action)
      {
        _hookType = hookType;
        _eventID = eventID;
        _action = action;

        Subscribe(eventID, hookType, action);
      }
      protected override void Dispose(bool disposing)
      {
        base.Dispose(disposing);

        Unsubscribe(_eventID, _hookType, _action);
      }
    }

    /// <summary>
    /// Snapshot of the public ExecuteEvents functors. Those properties return the same private
    /// fields that CreateHook overwrites, so the snapshot must be taken before any wrapper is
    /// installed; otherwise a wrapper would call itself.
    /// </summary>
    private class ExecuteEventsFunctions
    {
      public ExecuteEvents.EventFunction<IBeginDragHandler> beginDragHandler;
      public ExecuteEvents.EventFunction<ICancelHandler> cancelHandler;
      public ExecuteEvents.EventFunction<IDeselectHandler> deselectHandler;
      public ExecuteEvents.EventFunction<IDragHandler> dragHandler;
      public ExecuteEvents.EventFunction<IDropHandler> dropHandler;
      public ExecuteEvents.EventFunction<IEndDragHandler> endDragHandler;
      public ExecuteEvents.EventFunction<IInitializePotentialDragHandler> initializePotentialDrag;
      public ExecuteEvents.EventFunction<IMoveHandler> moveHandler;
      public ExecuteEvents.EventFunction<IPointerClickHandler> pointerClickHandler;
      public ExecuteEvents.EventFunction<IPointerDownHandler> pointerDownHandler;
      public ExecuteEvents.EventFunction<IPointerEnterHandler> pointerEnterHandler;
      public ExecuteEvents.EventFunction<IPointerExitHandler> pointerExitHandler;
      public ExecuteEvents.EventFunction<IPointerUpHandler> pointerUpHandler;
      public ExecuteEvents.EventFunction<IScrollHandler> scrollHandler;
      public ExecuteEvents.EventFunction<ISelectHandler> selectHandler;
      public ExecuteEvents.EventFunction<ISubmitHandler> submitHandler;
      public ExecuteEvents.EventFunction<IUpdateSelectedHandler> updateSelectedHandler;

      public ExecuteEventsFunctions()
      {
        Update();
      }
      /// <summary>
      /// Calling this after a wrapper has been installed would copy the wrapper instead of the
      /// original functor.
      /// </summary>
      public void Update()
      {
        beginDragHandler = ExecuteEvents.beginDragHandler;
        cancelHandler = ExecuteEvents.cancelHandler;
        deselectHandler = ExecuteEvents.deselectHandler;
        dragHandler = ExecuteEvents.dragHandler;
        dropHandler = ExecuteEvents.dropHandler;
        endDragHandler = ExecuteEvents.endDragHandler;
        initializePotentialDrag = ExecuteEvents.initializePotentialDrag;
        moveHandler = ExecuteEvents.moveHandler;
        pointerClickHandler = ExecuteEvents.pointerClickHandler;
        pointerDownHandler = ExecuteEvents.pointerDownHandler;
        pointerEnterHandler = ExecuteEvents.pointerEnterHandler;
        pointerExitHandler = ExecuteEvents.pointerExitHandler;
        pointerUpHandler = ExecuteEvents.pointerUpHandler;
        scrollHandler = ExecuteEvents.scrollHandler;
        selectHandler = ExecuteEvents.selectHandler;
        submitHandler = ExecuteEvents.submitHandler;
        updateSelectedHandler = ExecuteEvents.updateSelectedHandler;
      }
      /// <summary>
      /// Dispatches one event to the target's handler components using the stored original functors
      /// rather than the installed wrappers, so a call from a wrapper does not re-enter validation
      /// or hooks. Returns false for a null target, and events without a case throw
      /// NotImplementedException.
      /// </summary>
      public bool Execute(
        GameObject target
      , BaseEventData eventData
      , EventTriggerType eventID
      )
      {
        if (target == null) return false;

        switch (eventID)
        {
          // Mouse
          case EventTriggerType.PointerEnter:
            return ExecuteEvents.Execute(target, eventData, pointerEnterHandler);
          case EventTriggerType.PointerExit:
            return ExecuteEvents.Execute(target, eventData, pointerExitHandler);
          case EventTriggerType.PointerDown:
            return ExecuteEvents.Execute(target, eventData, pointerDownHandler);
          case EventTriggerType.PointerUp:
            return ExecuteEvents.Execute(target, eventData, pointerUpHandler);
          case EventTriggerType.PointerClick:
            return ExecuteEvents.Execute(target, eventData, pointerClickHandler);
          // Drag/Drop
          case EventTriggerType.Drag:
            return ExecuteEvents.Execute(target, eventData, dragHandler);
          case EventTriggerType.Drop:
            return ExecuteEvents.Execute(target, eventData, dropHandler);
          // Scroll
          case EventTriggerType.Scroll:
            return ExecuteEvents.Execute(target, eventData, scrollHandler);
          // UI
          case EventTriggerType.UpdateSelected:
            return ExecuteEvents.Execute(target, eventData, updateSelectedHandler);
          case EventTriggerType.Select:
            return ExecuteEvents.Execute(target, eventData, selectHandler);
          case EventTriggerType.Deselect:
            return ExecuteEvents.Execute(target, eventData, deselectHandler);
          case EventTriggerType.Move:
            return ExecuteEvents.Execute(target, eventData, moveHandler);
          // New drag api
          case EventTriggerType.BeginDrag:
            return ExecuteEvents.Execute(target, eventData, beginDragHandler);
          case EventTriggerType.EndDrag:
            return ExecuteEvents.Execute(target, eventData, endDragHandler);
          case EventTriggerType.InitializePotentialDrag:
            return ExecuteEvents.Execute(target, eventData, initializePotentialDrag);
          // Cancel and Submit have no case here.
          default: throw new NotImplementedException(string.Format("Execution of {0} event is not implemented yet!", eventID));
        }
      }
    }

    /// <summary>
    /// Searched linearly by GetHook and holds at most one entry per event and hook type.
    /// </summary>
    private static readonly List<Hook> hooks = new List<Hook>();
    /// <summary>
    /// As a static field initializer it runs during type initialization, before any method of this
    /// class can install a wrapper, so it captures the untouched ExecuteEvents functors.
    /// </summary>
    private static readonly ExecuteEventsFunctions defaultFunctions = new ExecuteEventsFunctions();
    /// <summary>
    /// May hold null slots left by RemoveValidation, and disposed entries, until UpdateValidations
    /// compacts it.
    /// </summary>
    private static readonly List<IExecuteEventValidation> validations = new List<IExecuteEventValidation>();

    /// <summary>
    /// Returns true unless an enabled, live validator rejects the event, and an empty list approves
    /// at once. The loop stops at the first rejection. Example: with [A approves, null, B rejects,
    /// C], it visits A, marks the null for cleanup, stops at B without calling C, purges the null
    /// and returns false.
    /// </summary>
    public static bool Validate(
      BaseEventData eventData
    , EventTriggerType eventID
    )
    {
      if (ExecuteEventsHooks.validations.Count < 1) return true;

      bool valid = true;
      bool cleanValidations = false;

      // The count is read once, so entries appended by a validator during the loop are not visited
      // on this pass.
      for (int i = 0, i_max = ExecuteEventsHooks.validations.Count; i < i_max && valid; i++)
      {
        IExecuteEventValidation validation = ExecuteEventsHooks.validations[i];

        if (validation == null)
        {
          cleanValidations = true;
          continue;
        }

        // Only validators that implement ICancelable can be recognised as disposed here; others
        // stay until they are nulled or the list is cleared.
        ICancelable disposed = validation as ICancelable;

        if (disposed != null && disposed.IsDisposed)
        {
          cleanValidations = true;
          continue;
        }

        // Disabled validators stay in the list but neither approve nor reject.
        if (!validation.Enabled) continue;

        if (!validation.IsEventValid(eventData, eventID))
        {
          valid = false;
        }
      }

      // Compaction waits until the loop ends, so indices do not shift while iterating.
      if (cleanValidations)
      {
        UpdateValidations();
      }

      return valid;
    }
    /// <summary>
    /// Removes null slots and entries that implement ICancelable and report IsDisposed; every other
    /// entry stays, even a disabled one.
    /// </summary>
    public static void UpdateValidations()
    {
      ExecuteEventsHooks.validations.RemoveAll(
        delegate(IExecuteEventValidation x)
        {
          if (x == null) return true;

          ICancelable disposable = x as ICancelable;

          return disposable != null && disposable.IsDisposed;
        }
      );
    }
    /// <summary>
    /// Nulls the slot instead of removing it, so a Validate loop already running keeps its cached
    /// count and indices within range; the next UpdateValidations purges the null. With duplicates,
    /// only the first occurrence is cleared.
    /// </summary>
    public static void RemoveValidation(IExecuteEventValidation validation)
    {
      int index = ExecuteEventsHooks.validations.IndexOf(validation);

      if (index >= 0)
      {
        ExecuteEventsHooks.validations[index] = null;
      }
    }
    /// <summary>
    /// Offers each entry for disposal from last to first, then empties the list whatever the
    /// disposals did.
    /// </summary>
    public static void RemoveAllValidations()
    {
      for (int i = ExecuteEventsHooks.validations.Count - 1; i >= 0; i--)
      {
        IExecuteEventValidation validation = ExecuteEventsHooks.validations[i];
        IDisposable disposable = validation as IDisposable;

        disposable.TryDispose();
      }

      ExecuteEventsHooks.validations.Clear();
    }
    /// <summary>
    /// Registers a delegate-backed validator and returns it as the handle for disabling or
    /// disposing it. A null delegate approves every event, and AutoClear is on, so disposing the
    /// handle purges the list.
    /// </summary>
    public static ExecuteEventValidation.Anonymous CreateValidation(Func<BaseEventData, EventTriggerType, bool> validation = null)
    {
      ExecuteEventValidation.Anonymous e = new ExecuteEventValidation.Anonymous(validation);
      ExecuteEventsHooks.validations.Add(e);

      return e;
    }

    /// <summary>
    /// Returns a subscription that ends on Dispose, which suits a using block. Like Subscribe, it
    /// installs the wrapper for eventID if needed and throws for events that have no wrapper.
    /// </summary>
    public static IDisposable Ticket(EventTriggerType eventID, ExecuteEventsHooks.HookType hookType, ExecuteEvents.EventFunction<IEventSystemHandler> action)
    {
      return new TemporaryHook(eventID, hookType, action);
    }
    /// <summary>
    /// Through GetHook this may install the ExecuteEvents wrapper for eventID. It throws
    /// NotImplementedException for events CreateHookFunction does not cover, and
    /// NullReferenceException if the ExecuteEvents field is not found.
    /// </summary>
    public static void Subscribe(EventTriggerType eventID, ExecuteEventsHooks.HookType hookType, ExecuteEvents.EventFunction<IEventSystemHandler> action)
    {
      Hook hook = GetHook(eventID, hookType, true);
      hook.events += action;
    }
    /// <summary>
    /// Never creates a hook, and both the hook and its installed wrapper remain after the last
    /// subscriber is removed.
    /// </summary>
    public static void Unsubscribe(EventTriggerType eventID, ExecuteEventsHooks.HookType hookType, ExecuteEvents.EventFunction<IEventSystemHandler> action)
    {
      Hook hook = GetHook(eventID, hookType, false);
      if (hook != null)
      {
        hook.events -= action;
      }
    }

    /// <summary>
    /// Matches on eventID alone, so once a hook of either type exists for an event, its wrapper is
    /// not installed again.
    /// </summary>
    public static void RequireHook(EventTriggerType eventID)
    {
      if (!hooks.Exists(delegate(Hook x) { return eventID == x.eventID; }))
      {
        CreateHook(eventID);
      }
    }

    /// <summary>
    /// RequireHook runs before the new hook is added to the list, so its search cannot see that
    /// hook. The wrapper is therefore installed when no other hook exists for the event, and if
    /// installation throws, the list is left unchanged.
    /// </summary>
    private static Hook GetHook(EventTriggerType eventID, ExecuteEventsHooks.HookType hookType, bool canCreate)
    {
      Hook hook;
      for (int i = 0, i_max = hooks.Count; i < i_max; i++)
      {
        hook = hooks[i];

        if (hook.eventID == eventID && hook.hookType == hookType)
        {
          return hook;
        }
      }

      if (!canCreate) return null;

      hook = new Hook(eventID, hookType);

      RequireHook(eventID);
      hooks.Add(hook);
      return hook;
    }

    /// <summary>
    /// Runs the subscribers of one (event, hook type) pair in the order the list enumerates them;
    /// it does nothing if the pair was never created or has no subscribers.
    /// </summary>
    private static void Notify(EventTriggerType eventID, ExecuteEventsHooks.HookType hookType, IEventSystemHandler handler, BaseEventData eventData)
    {
      Hook hook = GetHook(eventID, hookType, false);

      if (hook == null || hook.events == null) return;

      for (var invoker = hook.events.GetEnumerator(); invoker.MoveNext(); )
      {
        invoker.current(handler, eventData);
      }
    }

    private static void CreateHook(EventTriggerType eventID)
    {
      // Builds the private field name from the enum name: for example, PointerEnter gives
      // s_PointerEnterHandler and InitializePotentialDrag gives s_InitializePotentialDragHandler.
      var fi = typeof(ExecuteEvents).GetField(string.Format("s_{0}Handler", eventID), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

      if ((object)fi == null)
      {
        throw new NullReferenceException("Can't find field for event with ID: " + eventID);
      }

      // The field is static, so the target is null. The delegate's type argument must match the
      // field's type, and CreateHookFunction supplies the matching type for each event.
      fi.SetValue(null, CreateHookFunction(eventID));
    }
    /// <summary>
    /// Covers 11 event types. Drop, UpdateSelected, Select, Deselect, Submit and Cancel fall to the
    /// default and throw, so those events cannot be hooked.
    /// </summary>
    private static object CreateHookFunction(EventTriggerType eventID)
    {
      switch (eventID)
      {
        // Mouse
        case EventTriggerType.PointerEnter:
          return new ExecuteEvents.EventFunction<IPointerEnterHandler>(PointerEnter);
        case EventTriggerType.PointerExit:
          return new ExecuteEvents.EventFunction<IPointerExitHandler>(PointerExit);
        case EventTriggerType.PointerDown:
          return new ExecuteEvents.EventFunction<IPointerDownHandler>(PointerDown);
        case EventTriggerType.PointerUp:
          return new ExecuteEvents.EventFunction<IPointerUpHandler>(PointerUp);
        case EventTriggerType.PointerClick:
          return new ExecuteEvents.EventFunction<IPointerClickHandler>(PointerClick);
        // Drag/Drop
        case EventTriggerType.InitializePotentialDrag:
          return new ExecuteEvents.EventFunction<IInitializePotentialDragHandler>(InitializePotentialDrag);
        case EventTriggerType.BeginDrag:
          return new ExecuteEvents.EventFunction<IBeginDragHandler>(BeginDrag);
        case EventTriggerType.Drag:
          return new ExecuteEvents.EventFunction<IDragHandler>(Drag);
        case EventTriggerType.EndDrag:
          return new ExecuteEvents.EventFunction<IEndDragHandler>(EndDrag);
        // Scroll
        case EventTriggerType.Scroll:
          return new ExecuteEvents.EventFunction<IScrollHandler>(Scroll);
        // UI
        case EventTriggerType.Move:
          return new ExecuteEvents.EventFunction<IMoveHandler>(Move);
        default: throw new NotImplementedException(string.Format("Event hook of {0} event is not implemented yet!", eventID));
      }
    }
    /// <summary>
    /// Replaces the PointerEnter functor. ExecuteEvents calls it once for each handler component on
    /// the target, so validation, hooks and the generic dispatch also run once per component. The
    /// steps run in order: validate, BeforeEvent, original handler, generic object, AfterEvent.
    /// </summary>
    private static void PointerEnter(IPointerEnterHandler handler, BaseEventData eventData)
    {
      // A rejection returns before any subscriber or the original handler runs, so the component
      // never sees the event.
      if (!Validate(eventData, EventTriggerType.PointerEnter)) return;

      Notify(EventTriggerType.PointerEnter, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.pointerEnterHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.PointerEnter);

      // AfterEvent subscribers run only after both the target component and the generic object
      // have handled the event.
      Notify(EventTriggerType.PointerEnter, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence as PointerEnter, applied to PointerExit.
    /// </summary>
    private static void PointerExit(IPointerExitHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.PointerExit)) return;

      Notify(EventTriggerType.PointerExit, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.pointerExitHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.PointerExit);

      Notify(EventTriggerType.PointerExit, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for PointerDown; a rejection here also keeps BeforeEvent subscribers from
    /// seeing the press.
    /// </summary>
    private static void PointerDown(IPointerDownHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.PointerDown)) return;

      Notify(EventTriggerType.PointerDown, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.pointerDownHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.PointerDown);

      Notify(EventTriggerType.PointerDown, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for PointerUp.
    /// </summary>
    private static void PointerUp(IPointerUpHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.PointerUp)) return;

      Notify(EventTriggerType.PointerUp, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.pointerUpHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.PointerUp);

      Notify(EventTriggerType.PointerUp, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for PointerClick.
    /// </summary>
    private static void PointerClick(IPointerClickHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.PointerClick)) return;

      Notify(EventTriggerType.PointerClick, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.pointerClickHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.PointerClick);

      Notify(EventTriggerType.PointerClick, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for BeginDrag.
    /// </summary>
    private static void BeginDrag(IBeginDragHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.BeginDrag)) return;

      Notify(EventTriggerType.BeginDrag, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.beginDragHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.BeginDrag);

      Notify(EventTriggerType.BeginDrag, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for InitializePotentialDrag.
    /// </summary>
    private static void InitializePotentialDrag(IInitializePotentialDragHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.InitializePotentialDrag)) return;

      Notify(EventTriggerType.InitializePotentialDrag, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.initializePotentialDrag(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.InitializePotentialDrag);

      Notify(EventTriggerType.InitializePotentialDrag, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for Drag, which runs for each drag update that ExecuteEvents dispatches.
    /// </summary>
    private static void Drag(IDragHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.Drag)) return;

      Notify(EventTriggerType.Drag, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.dragHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.Drag);

      Notify(EventTriggerType.Drag, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for EndDrag.
    /// </summary>
    private static void EndDrag(IEndDragHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.EndDrag)) return;

      Notify(EventTriggerType.EndDrag, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.endDragHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.EndDrag);

      Notify(EventTriggerType.EndDrag, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for Scroll.
    /// </summary>
    private static void Scroll(IScrollHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.Scroll)) return;

      Notify(EventTriggerType.Scroll, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.scrollHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.Scroll);

      Notify(EventTriggerType.Scroll, HookType.AfterEvent, handler, eventData);
    }
    /// <summary>
    /// Same sequence for Move, the last of the events CreateHookFunction can install.
    /// </summary>
    private static void Move(IMoveHandler handler, BaseEventData eventData)
    {
      if (!Validate(eventData, EventTriggerType.Move)) return;

      Notify(EventTriggerType.Move, HookType.BeforeEvent, handler, eventData);

      // Default action
      defaultFunctions.moveHandler(handler, eventData);
      // Default action

      defaultFunctions.Execute(anyEventHandler, eventData, EventTriggerType.Move);

      Notify(EventTriggerType.Move, HookType.AfterEvent, handler, eventData);
    }
  }
}
