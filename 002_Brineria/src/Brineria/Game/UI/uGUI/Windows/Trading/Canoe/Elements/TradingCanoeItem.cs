/*
 * A draggable inventory item in the trading canoe window. It reads its available count from the
 * shared TraidngCanoeViewModel and hides itself when that count is zero or less. A drag lifts the
 * icon only after the pointer has moved more than 40 units horizontally; the icon then moves to
 * the hint layer, follows the pointer, and becomes the model's draggedItem. Ending the drag or
 * setting new data puts the icon back under its original parent and position and clears
 * draggedItem.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{ 
  using Brineria.Game.UI.uGUI.Elements;
  using Brineria.UI;
  using Brineria.UI.uGUI;
  using BRARIMEX;
  using BRARIMEX.ServiceLocation;
  using BRARIMEX.Utility;
  using UnityEngine;
  using UnityEngine.UI;

  public class TradingCanoeItem : EntityCountItemRendererBase<GameEntity>
  {
    protected TraidngCanoeViewModel model;

    protected Vector3 defaultPosition; 
    protected Transform defaultParent;
    protected Vector2 pointerOffset;

    protected RectTransform iconTransform;

    protected override void OnInitialize()
    {
      base.OnInitialize();
      model = Services.Locator.Get<TraidngCanoeViewModel>();

      EventListener.Trace += AnyEventsHandler;
      iconTransform = @_.Icon.TryRectTransform();

      // Saved once at initialization, so SetDefaultState can always return the icon to where it
      // started.
      defaultPosition = iconTransform.anchoredPosition; 
      defaultParent = iconTransform.parent;
    }

    bool _freeMove;
    protected bool FreeMove
    {
      get { return _freeMove; }
      set
      {
        _freeMove = value;
        // While the icon moves freely, the items list's event listener switches to direct routing;
        // otherwise it uses bubble routing.
        TradingCanoeWindowView.I.@_.Items.EventListener.EventRoute = (_freeMove) ? EventRouting.Direct : EventRouting.Bubble;
      }
    }

    private void AnyEventsHandler(uGUIEventListener source)
    {
      switch(source.EventType)
      {
        case UnityEngine.EventSystems.EventTriggerType.BeginDrag:
          var screenPos = WindowService.HintLayer.RectTransform.GetRootCanvas().GetScreenPosition(iconTransform);
          // The offset keeps the grab point under the pointer. For example, pointer (500,300) and
          // icon (480,290) give offset (20,10); a later pointer at (600,300) places the icon at
          // (580,290) before the canvas conversion.
          pointerOffset = source.PointerData.position - (Vector2)screenPos;

          FreeMove = false;
        break;

        case UnityEngine.EventSystems.EventTriggerType.Drag:
          
          var totalDelta = source.PointerData.GetTotalDelta();
          if(!FreeMove)
          {
            // Only the horizontal total counts: a total delta of (-45,5) starts the drag, while
            // (30,200) does not.
            if(BRARIMEXMath.Abs(totalDelta.x) > 40f) StartDrag();
          }else{
            
            var canvas = WindowService.HintLayer.RectTransform.GetRootCanvas();
            var pos = source.PointerData.position - pointerOffset;
            pos = canvas.ScreenToCanvasPosition(pos);
            iconTransform.SetPosition(pos);
          }
        break;

        case UnityEngine.EventSystems.EventTriggerType.EndDrag:
          SetDefaultState();
        break;
      }
    }

    private void StartDrag()
    {
      FreeMove = true;
      // Turning off raycastTarget stops the lifted icon from catching raycasts meant for the
      // elements under it.
      @_.Icon.raycastTarget = false;
      iconTransform.SetParent(WindowService.HintLayer.transform);

      model.draggedItem = Data;

      HideHintHandler();
    }

    private void SetDefaultState()
    {
      FreeMove = false;
      @_.Icon.raycastTarget = true;
      iconTransform.SetParent(defaultParent);
      iconTransform.anchoredPosition = defaultPosition;

      model.draggedItem = null; 
    }

    public override void SetData(GameEntity data)
    {
      // Resetting first keeps a reused item from holding on to a lifted icon or a stale
      // draggedItem.
      SetDefaultState();

      entity = data;
      var count = model.GetAvailableCount(data);
      item = new GameEntityCount(data, count);
      var visible = item.count > 0;
      SetVisible(visible);
      // The base data is applied only for visible items, so hidden ones keep only the entity and
      // count set above.
      if(visible) base.SetData(data);
    }
  }
}
