/*
 * Shows world-space hover icons attached to a transform and switches between hover types either
 * instantly or through a hide-then-show animation. SetHover with no animation hands the type
 * change to the reactive proxy together with OnHoverChanging, which releases the current hovers,
 * and OnHoverChanged, which builds hovers for the new type and notifies HoverObject. With
 * animation, ScheduleNextHover plays the hide motion and stores the pending type.
 * UpdateScheduledHover, run from LateUpdate, completes the swap once no motion is playing.
 * GameEntity hovers use a craft group view from the injected factory, filled with item icons.
 * Pointer events from hovers and the craft view are forwarded through EventTrace.
 */
using System;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using Brineria.UI.uGUI;
using Brineria.MVCS;
using Brineria.Game.Data;
using Brineria.Game.Config;
using Brineria.Game.UI.Views;
using Brineria.Motion;

namespace Brineria.Game.UI
{
    /// <summary>
    /// Controls a UI Hover that spawns right above 3D objects in world space.
    /// </summary>
    public class UIHoverControl : MonoBehaviour, System.ComponentModel.INotifyPropertyChanged, IInjectable
    {
        public const int USE_2D_OBJECT = 1;
        public const int USE_3D_OBJECT = 2;
        public const int USE_OBJECT_TYPE = USE_2D_OBJECT;
        public string Name;

        public static readonly string HoverTypeProperty = "HoverType";
        public static readonly string HoverObjectProperty = "HoverObject";

        protected IFactory<FlyIconSpriteView> flyIconFactory;
        protected IFactory<CraftHoverGroupView> craftHoverFactory;

        /// <summary>
        /// Backs PropertyChanged and SetProperty; HoverType and HoverObject notifications go
        /// through it.
        /// </summary>
        protected BRARIMEX.Reactive.ReactiveProxy reactive;

        protected HoverType activeHoverType;
        /// <summary>
        /// Pending type of an animated switch; null when nothing is scheduled.
        /// </summary>
        protected HoverType? nextHoverType;

        /// <summary>
        /// Entities behind the GameEntity hover, replaced by each SetGameEntityHover call.
        /// </summary>
        protected readonly DynamicArray<GameEntity> items = new DynamicArray<GameEntity>();
        protected readonly DynamicArray<UIWorldObject> hovers = new DynamicArray<UIWorldObject>();
        protected CraftHoverGroupView craftGroupView;

        /// <summary>
        /// Tracks the attach point's position and is handed to the craft view as its 3D position,
        /// so that view follows the transform.
        /// </summary>
        protected readonly TransformPositionLiveValue follow = new TransformPositionLiveValue();

        public event Action<UIHoverControl, uGUIEventListener> EventTrace;

        protected UIHoverControl()
        {
            this.reactive = new BRARIMEX.Reactive.ReactiveProxy(this);
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.reactive.PropertyChanged += value;
            }
            remove
            {
                this.reactive.PropertyChanged -= value;
            }
        }

        #endregion
        #region Injection

        /// <summary>
        /// Must run before a GameEntity hover is built, because OnHoverChanged creates the craft
        /// view from craftHoverFactory.
        /// </summary>
        public void Inject( IContext context )
        {
            context.AutoWire( ref this.flyIconFactory );
            context.AutoWire( ref this.craftHoverFactory );
        }

        #endregion
        #region Properties

        public Transform AttachPoint
        {
            get { return follow.Transform; }
            set { follow.Transform = value; }
        }

        public HoverType HoverType
        {
            get { return this.activeHoverType; }
        }

        public UIWorldObject HoverObject 
        {
            // The first hover, or null when there is none.
            get { return this.hovers.Get( 0, null ); }
        }

        #endregion
        #region Runtime

        public void SetVisible( bool value )
        {
            for( int i = 0; i < this.hovers.size; i++ )
            {
                this.hovers[ i ].SetVisible( value );
            }

            if( this.craftGroupView != null )
            {
                this.craftGroupView.SetVisible( value );
            }
        }

        /// <summary> Attempts to set a new HoverType </summary>
        /// <param name="type"> What hover type should be displayed </param>
        /// <param name="animate"> Should we animate the hover transition? </param>
        /// <returns> True if the hover has changed. </returns>
        public bool SetHover( HoverType type, bool animate )
        {
            // An already active type returns false at once, unless it is requested with animation
            // while a transition is scheduled.
            if( this.activeHoverType == type && ( this.nextHoverType == null || !animate ) )
            {
                return false;
            }

            // Transition
            if( animate )
            {
                ScheduleNextHover( type );
                return true;
            }

            // Teleport
            if( !this.reactive.SetProperty( ref this.activeHoverType, type, HoverTypeProperty, OnHoverChanging, OnHoverChanged ) )
            {
                return false;
            }
            // Cancels any animated switch still pending, so the instant change wins.
            this.nextHoverType = null;

            // The craft view outlives other hover types and is only shown while GameEntity is
            // active.
            if( this.craftGroupView != null )
            {
                this.craftGroupView.SetVisible( this.activeHoverType == HoverType.GameEntity );
            }

            for( int i = 0; i < this.hovers.size; i++ )
            {
                this.hovers[ i ].Transparency = 0.0f;
            }

            return true;
        }

        /// <summary>
        /// Sets a single GameEntity as the reference object for a HoverType.GameEntity object.
        /// </summary>
        /// <param name="item"> Item that represents the object </param>
        /// <param name="animate"> Should we animate the transition? </param>
        public void SetGameEntityHover( GameEntity item, bool animate )
        {
            // When SetHover returns false, no rebuild is coming, so the craft view is refreshed
            // here with the new items; for example, with GameEntity already active and animate
            // false, it shows the new icons at once.
            this.items.Clear();
            this.items.Add( item );
            if( SetHover( HoverType.GameEntity, animate ) )
            {
                return;
            }
            UpdateCraftView();
        }

        /// <summary>
        /// Sets a collection of GameEntities as a multi reference for a HoverType.GameEntity object.
        /// </summary>
        /// <param name="collection"> Collection of items that represents the object </param>
        /// <param name="animate"> Should we animate the transition? </param>
        public void SetGameEntityHover( System.Collections.Generic.IList<GameEntity> collection, bool animate )
        {
            this.items.Clear();
            this.items.AddRange( collection );
            if( SetHover( HoverType.GameEntity, animate ) )
            {
                return;
            }
            UpdateCraftView();
        }

        /// <summary>
        /// Runs only for animated requests; the swap itself happens in UpdateScheduledHover.
        /// </summary>
        protected void ScheduleNextHover( HoverType type )
        {
            // Animate
            if( this.hovers.size > 0 )
            {
                // Asking again for the active type plays the show motion forward, which reverses a
                // fade-out in progress, and drops the pending switch.
                if( this.activeHoverType == type )
                {
                    for( int i = 0; i < this.hovers.size; i++ )
                    {
                        this.hovers[ i ].VisibilityMotion.Continue( true );
                    }
                    this.nextHoverType = null;
                }
                else
                {
                    for( int i = 0; i < this.hovers.size; i++ )
                    {
                        this.hovers[ i ].VisibilityMotion.Continue( false );
                    }
                    this.nextHoverType = type;
                }
            }
            else
            {
                // With no hovers to fade, for example while only the craft view is up, the swap
                // happens on the next LateUpdate.
                this.nextHoverType = type;
            }
        }

        protected void UpdateCraftView()
        {
            // The state list exists only for this using block.
            using( var states = DynamicArray< CraftHoverState >.Get() )
            {
                for( int i = 0; i < this.items.size; i++ )
                {
                    var entity = this.items[ i ];
                    // Non-item entities add no icon, so a list with no items yields an empty
                    // group.
                    if( entity.type != GameEntityType.Item )
                    {
                        continue;
                    }
                    var item = entity.AsItem();
                    states.Add( new CraftHoverState() { icon = item.GetIconPath() } );
                }
                this.craftGroupView.SetData( new CraftHoverGroupState()
                {
                    items = states,
                    position3D = this.follow,
                } );
            }
        }

        protected void OnHoverChanging()
        {
            if( this.hovers.size < 1 )
            {
                return;
            }

            // Left unchanged when there are no hovers, because the early return comes first.
            this.activeHoverType = HoverType.None;
            for( int i = 0; i < this.hovers.size; i++ )
            {
                // Unsubscribes before Release, so pooled instances do not keep forwarding events
                // to this control.
                this.hovers[ i ].EventListener.Trace -= InvokeEventTrace;
            }
            for( int i = 0; i < this.hovers.size; i++ )
            {
                this.hovers[ i ].Release();
            }
            this.hovers.Clear();
        }

        protected void OnHoverChanged()
        {
            // Falls back to this object's own transform so that icons always have a parent.
            if( this.AttachPoint == null )
            {
                this.AttachPoint = this.transform;
            }

            switch( this.activeHoverType )
            {
            case HoverType.None:
                // Has been disabled, and wont raise any events, for now.
                return;

            case HoverType.Money:
            case HoverType.Coins:
            case HoverType.Open:
            case HoverType.Road:
            case HoverType.Contract:
            case HoverType.Clock:
            case HoverType.Advance:
            case HoverType.Wood:
            case HoverType.Ore:
            case HoverType.Oil:
            case HoverType.Corn:
            case HoverType.RuntimeJob:
                {
                    // Each of these types is a single scaled icon from the world icon pool.
                    this.hovers.Add( CreatePrefab( this.activeHoverType, 0 ) );
                }
                break;
            case HoverType.GameEntity:
                {
                    // Created lazily once and reused until UpdateScheduledHover or OnDestroy
                    // disposes it.
                    if( this.craftGroupView == null )
                    {
                        this.craftGroupView = this.craftHoverFactory.Create();
                        this.craftGroupView.eventListener.TrySubscribe( InvokeEventTrace );
                    }

                    UpdateCraftView();
                }
                break;

            case HoverType.Worker:
                break;

            case HoverType.ContractCreator:
                {
                    // This pooled icon is neither scaled nor subscribed to EventTrace, unlike
                    // CreatePrefab icons.
                    this.hovers.Add( WorkerHoverIconPool.Mono.Get() );
                }
                break;
            }

            // The None case returns before this, so switching to None raises no HoverObject
            // notification.
            this.reactive.Notify( this, HoverObjectProperty );
        }

        private UIWorldObject CreatePrefab( HoverType hoverType, int index )
        {
            UIWorldObject instance = WorldIconPool.GetIcon( UIConfig.GetHoverObjectName( hoverType, string.Empty ) );

            // Scaling
            var scaler = BRARIMEX.Utility.UnityTools.RequireComponent<Brineria.Components.ScaleToCamera>( instance );
            // Scales with camera distance, clamped between 0.5 and 1.5 of base size; GameEntity
            // uses a factor of 1.5 and a maximum of 2.
            scaler.factor = 0.6f;
            scaler.baseScale = Vector3.one;
            scaler.minScale = Vector3.one * 0.5f;
            scaler.maxScale = Vector3.one * 1.5f;
            scaler.useMinMaxScale = true;
            scaler.enabled = true;
            if( hoverType == HoverType.GameEntity )
            {
                scaler.factor = 1.5f;
                scaler.maxScale = Vector3.one * 2.0f;
            }

            // Listener
            instance.EventListener.Trace += InvokeEventTrace;

            // Parented at zero local offset, so the icon sits exactly on the attach point.
            instance.transform.parent = this.AttachPoint;
            instance.transform.localPosition = Vector3.zero;
            instance.SetActive( true );
            return instance;
        }

        private void SpawnGameEntity( GameEntity entity, UIWorldObject hover )
        {
            // Only Item entities that have a template in GameData.Items get a sprite.
            if( entity.type != GameEntityType.Item )
            {
                return;
            }
            if( hover == null )
            {
                return;
            }

            ItemEntity template = GameData.Items.GetByID( entity.ID );
            if( template == null )
            {
                return;
            }

            hover.UseSprite( template.GetIconPath(), this.flyIconFactory.Create() );
        }

        protected void UpdateScheduledHover()
        {
            if( this.nextHoverType == null )
            {
                return;
            }

            // Check if one of the hovers is still playing the visibility.
            for( var i = 0; i < this.hovers.size; i++ )
            {
                // Waits for every hide motion to finish before tearing anything down.
                if( this.hovers[ i ].VisibilityMotion.IsPlaying() )
                {
                    return;
                }
            }

            OnHoverChanging();

            if( this.craftGroupView != null )
            {
                // The craft view is rebuilt on the next GameEntity activation, so its items start
                // fresh.
                this.craftGroupView.Dispose();
                this.craftGroupView = null;
            }

            for( var i = 0; i < this.hovers.size; i++ )
            {
                this.hovers[ i ].Release();
            }
            this.hovers.Clear();

            // Apply Swap
            this.activeHoverType = this.nextHoverType.Value;

            OnHoverChanged();

            this.nextHoverType = null;

            for( var i = 0; i < this.hovers.size; i++ )
            {
                var hover = this.hovers[ i ];
                // New hovers start at transparency 1 and then play the show motion, unlike the
                // instant path, which sets 0.
                hover.Transparency = 1.0f;
                hover.SetActive( true );
                hover.VisibilityMotion.Continue( true );
            }
        }

        #endregion
        #region Unity Events

        protected void Awake()
        {
            Domain.App.Activate( this );

            // Setup positional motion
            this.follow.Transform = this.AttachPoint;
        }

        protected void LateUpdate()
        {
            // Polled every frame to finish animated switches.
            UpdateScheduledHover();
        }

        protected void OnDestroy()
        {
            // Only the craft view is disposed here.
            Disposer.Dispose( this.craftGroupView );
            this.craftGroupView = null;
        }

        private void InvokeEventTrace( uGUIEventListener source )
        {
            // Sends this control along with the listener that raised the event.
            if( this.EventTrace != null )
            {
                this.EventTrace( this, source );
            }
        }

        #endregion
    }
}
