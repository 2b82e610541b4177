/*
 * A pooled, clickable pickup shown in the world UI. SetContent attaches an icon for the drop from
 * WorldIconPool and listens to that icon's UI events. The pickup collects itself on click, on
 * hover when UIConfig allows it, after idleTime seconds in Update, or when the automation system
 * resolves it. Collect raises Collected, then either releases at once or runs a tween chosen by
 * collectType, whose coroutine ends in Release. Release returns the object to its pool.
 * OnPoolReturn and OnPoolAcquire clear the icons, listener and content and restart the idle timer,
 * so each reuse starts from the same state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Brineria.Automation;
using Brineria.Automation.Behaviors;
using Brineria.Components;
using Brineria.MVCS;
using Brineria.Motion;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using Brineria.Game.Config;
using Brineria.Game.UI.Views;

namespace Brineria.Game.UI
{
    public class UICollectible : UIPoolObject, IAutomationUnit, IAutomationBehavior, IInjectable
    {
      public event Action<UICollectible> Collected;

      public const int USE_2D_OBJECT = 0x01;
      public const int USE_3D_OBJECT = 0x02;

      public const int USE_OBJECT_TYPE = USE_2D_OBJECT;

      /// <summary>
      /// collectType sets how an animated Collect moves the icon. idleTime is how many seconds
      /// Update waits before collecting on its own.
      /// </summary>
      public CollectType collectType = CollectType.FlyToHUD;
      public float idleTime = 0.3f;
      public readonly RoutineProxy tweenRoutine = new RoutineProxy();

      /// <summary>
      /// time counts seconds since acquisition and stops increasing at idleTime. clicked guards
      /// against a second collection.
      /// </summary>
      protected float time;
      protected bool clicked;
      protected ValueTween<Vector3> posTween;
      protected uGUIEventListener eventTrace;
      protected bool processUIEvents = true;

      protected IFactory<FlyIconSpriteView> flyIconFactory;

      public UIWorldObject  valueIcon;
      public UIWorldObject  itemIcon3D;
      public DropContent  content;
      public BRARIMEX.Collections.Pool pool;

      public bool ProcessUIEvents
      {
        get { return processUIEvents; }
        // Only a real change has any effect. Turning it back on passes the current listener
        // through OnEventTrace, so a pointer already over the icon can trigger collection right
        // away.
        set
        {
          if(! Property.Set(ref this.processUIEvents, value))
            return;
          if(value && eventTrace)
            this.OnEventTrace(this.eventTrace);
        }
      }

      /// <summary>
      /// Supplies flyIconFactory, which SetContent needs whenever the drop's entity carries an
      /// icon.
      /// </summary>
      public void Inject(IContext context)
      {
        this.AutoWire(context, ref flyIconFactory);
      }

      protected override void Awake()
      {
        base.Awake();
        Domain.App.Activate(this);
      }

      /// <summary>
      /// value.Type must be Money, Coins, XP, Item or Material; any other type throws. If
      /// WorldIconPool has no icon for the derived name, no icon and no listener are attached.
      /// </summary>
      public void SetContent(DropContent value, String stringParam)
      {
        this.content = value;

        switch(value.Type)
        {
          case DropType.Money:
          case DropType.Coins:
          case DropType.XP:
          case DropType.Item:
          case DropType.Material:
            var name = UIConfig.GetDropObjectName(value.Type, stringParam);
            this.valueIcon = WorldIconPool.GetIcon(name);
            if(this.valueIcon == null)
              break;

            var valueTransform = this.valueIcon.transform;
            valueTransform.parent = this.transform;
            valueTransform.localPosition = Vector3.zero;
            this.eventTrace = this.valueIcon.EventListener;
            this.valueIcon.SetActive(true);
            // Names the object after the drop: Type Coins with Count 5 gives "[Coins 5]".
            this.name = "[" + value.Type + " " + value.Count + "]";
            
            GameEntity entity = value.AsGameEntity();
            var holder = entity.AsObject() as IHaveIcon;
            
            if (holder != null)
                this.valueIcon.UseSprite(holder.GetIconPath(), this.flyIconFactory.Create());

            this.valueIcon.Alpha = 1f;
            break;

          default:
            throw new ArgumentOutOfRangeException("value", value.Type.ToString());
        }

        // Subscribes OnEventTrace. OnPoolReturn removes this handler, so a reused pickup is not
        // subscribed twice.
        if(this.eventTrace != null)
          this.eventTrace.Trace += this.OnEventTrace;
      }

      public void SetContent(DropContent value)
      {
        this.SetContent(value, string.Empty);
      }

      /// <summary>
      /// The unit is removed from automation and clicked is set before Collected is raised. This
      /// keeps automation, Update and UI events from starting a second collection. With animate
      /// false the object is released immediately.
      /// </summary>
      public void Collect(bool animate)
      {
        AutomationSystem.RemoveUnit(this);
       
        this.clicked = true;

        this.InvokeCollect();

        // A 3D icon gets the rise-and-fade tween. In the animated branch, a non-default content
        // type replaces that work with the tween chosen by collectType.
        if (this.itemIcon3D)
          this.tweenRoutine.Work = this.ValueCollectTween(this.itemIcon3D);

        if (animate)
        {
          if (this.content.Type != default(DropType))
          {
              switch(this.collectType)
              {
                case CollectType.RiseUp:
                  this.tweenRoutine.Work = this.ValueCollectTween(this.valueIcon);
                  break;
                case CollectType.FlyToStorage:
                  this.tweenRoutine.Work = this.FlyToStorage(this.valueIcon);
                  break;
                case CollectType.FlyToHUD:
                  this.tweenRoutine.Work = this.FlyToHUD(this.valueIcon);
                  break;
                default:
                  throw new ArgumentOutOfRangeException();
              }
          }

          if(this.tweenRoutine.Work != null)
            this.tweenRoutine.Replay(true);

          Services.Get<SoundManager>().PlaySound("Money1");
        }
        else
        {
          this.Release();
        }
      }

      public override void SetVisible(bool visible)
      {
        base.SetVisible(visible);
        if (this.valueIcon != null)
          this.valueIcon.SetVisible(visible);
      }

      public override void Release()
      {
        // Unity's overloaded equality makes this true for a destroyed object, so releasing after
        // destruction does nothing.
        if(this == null)
          return;
        
        // Without a pool, OnPoolReturn is called directly so the object is still cleaned up.
        if(this.pool != null)
          this.pool.ReturnObject(this);
        else this.OnPoolReturn();
      }

      /// <summary>
      /// Counts up to idleTime, then collects with animation. Collect runs only when Property.Set
      /// reports that clicked changed, so a pickup already collected by click or automation is not
      /// collected again.
      /// </summary>
      protected virtual void Update()
      {
        if(this.time < this.idleTime)
          this.time += Time.deltaTime;

        if (this.time < this.idleTime)
          return;

        if(Property.Set(ref this.clicked, true))
          this.Collect(true);
      }

      protected void Reset()
      {
        this.time = 0;
        this.clicked = false;
      }

      public void InvokeCollect()
      {
        var handler = this.Collected;
        if(handler != null)
          handler(this);
      }

      /// <summary>
      /// Deactivates the pickup and releases both icons. It also unsubscribes from the listener and
      /// drops the content, so the next SetContent starts empty.
      /// </summary>
      protected override void OnPoolReturn()
      {
        base.OnPoolReturn();
        this.SetActive(false);


        if (valueIcon)
        {
          valueIcon.Release();
          valueIcon.SetActive(false);
          valueIcon = null;
        }
        if (itemIcon3D)
        {
          itemIcon3D.Release();
          itemIcon3D.SetActive(false);
          itemIcon3D = null;
        }

        if(this.eventTrace)
        {
          this.eventTrace.Trace -= this.OnEventTrace;
          this.eventTrace = null;
        }

        this.content = null;
      }

      /// <summary>
      /// Restarts the idle countdown and re-arms collection for the new pooled life.
      /// </summary>
      protected override void OnPoolAcquire()
      {
        base.OnPoolAcquire();
        Reset();
      }

      /// <summary>
      /// A click collects unless the pickup is already collected. Other events collect when the
      /// pointer is over the icon and UIConfig.collectOnHover is set. When the pointer is not over
      /// the icon, the event goes to UIGenericEvents instead.
      /// </summary>
      private void OnEventTrace(uGUIEventListener source)
      {
        if (!processUIEvents)
          return;
        switch(source.GetEventType())
        {
          case UIEventType.Click:
            if (!clicked)
              Collect(true);
            break;

          default:
            if (source.IsOver)
            {
              if(ConfigService.UIConfig.collectOnHover && ! clicked)
                Collect(true);
            }
            else
              UIGenericEvents.ProcessEvent(source);
            break;
        }
      }

      private IEnumerator FlyToStorage(UIWorldObject value)
      {
        yield return value.FlyToBuilding(BuildingManager.GetProductStorage());
        this.Release();
      }

      /// <summary>
      /// Requires content to be a GameEntityTransfer, because the cast throws otherwise. The icon's
      /// ScaleToCamera is turned off through TryEnable(false) before the flight.
      /// </summary>
      private IEnumerator FlyToHUD(UIWorldObject value)
      {
        this.valueIcon.GetComponentQuick<ScaleToCamera>().TryEnable(false);

        yield return value.FlyToHUD(((GameEntityTransfer)this.content).item.entity);
        this.Release();
      }
      
      /// <summary>
      /// A null icon releases at once. Otherwise the pickup rises 25 units in local y along an
      /// ease-in-out curve while the icon fades; at tween factor 0.5 alpha is 0.5. The loop stops
      /// if the transform is gone and releases once the tween finishes.
      /// </summary>
      private IEnumerator ValueCollectTween(UIWorldObject value)
      {
        if(value == null)
        {
          this.Release();
          yield break;
        }

        // The tween is created once and reused across pooled lives.
        if (this.posTween == null)
          this.posTween = new VectorTween();
        this.posTween.Animation = AnimationCurve.EaseInOut(0, 0, 1, 1);

        var pos = this.transform.localPosition;

        this.posTween.From = pos;
        this.posTween.To = pos + new Vector3(0, 25, 0);

        bool isPlaying = true;
        this.posTween.Restart();
        while(isPlaying)
        {
          if(this.transform == null)
            yield break;
          isPlaying = this.posTween.Advance(Time.deltaTime);
          this.transform.localPosition = this.posTween.Now;
          value.Alpha = Tween.Lerp(1, 0, this.posTween.Factor);
          yield return null;
        }
        this.Release();
      }

      /// <summary>
      /// Makes the pickup a unit the automation system can resolve. Collect removes it again.
      /// </summary>
      public void RegisterAutomation()
      {
        AutomationSystem.SubmitUnit(this, -1488);
      }

      public IUnitAction Resolve(IAutomationActor actor)
      {
        this.Collect(true);
        return UnitAction.Success;
      }

      public IAutomationBehavior Behavior
      {
        get { return this; }
      }

      bool IAutomationUnit.IsAvailable
      {
        get 
        {
          // Available only while the GameObject exists and is active in the hierarchy.
          if (this.gameObject == null)
            return false;
          return this.gameObject.activeInHierarchy;  
        }
      }

      bool IAutomationBehavior.IsAvailable
      {
        get
        {
          // Depends on the current value icon being active and enabled.
          return this.valueIcon.isActiveAndEnabled;
        }
      }
    }
}
