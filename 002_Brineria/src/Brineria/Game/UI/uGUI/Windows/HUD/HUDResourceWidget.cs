/*
 * Shows one storage's fill on the HUD as a "count/capacity" label and a slider. Show pops the
 * widget into view for four seconds. A click focuses the storage building and opens the inventory
 * window on that storage. The widget is also a landing target for flying resources and pulses its
 * receive animation on arrival. The owning HUD sets storageType and feeds the values.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;
using Brineria.Game;
using UnityEngine.UI;
using Promises;
using Project.Game.UI.uGUI.Windows.HUD;

namespace Brineria.Game.UI.uGUI.Windows.HUD
{
    public class HUDResourceWidget : Brineria.Game.UI.View<HUDResourceWidget.Links>, IFlyResourceDestenation
    {
        protected IPromise current;
        public int storageType;
        public int receiver;

        /// <summary>
        /// Fill is the plain ratio, e.g. 30 of 120 gives 0.25. A capacity of 0 makes the float
        /// division yield Infinity or NaN instead of throwing.
        /// </summary>
        public void UpdateWidgetData( int currentValue , int capacity )
        {
            _.Value.SetText( currentValue + "/" + capacity );
            _.Slider.fillAmount = ( float )currentValue / ( float )capacity;
        }

        #region initialization

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _.Animator.TryInitialize();
            DestenationPoint = LiveValue.Create( BRARIMEX.Utility.UnityTools.CenterPoint( DestenationTransform ) );
            FinishCallback = count => {
                _.Animation.Play();
            };
            _.SubscribeClick( OpenRelatedStorage );
        }

        private void OpenRelatedStorage()
        {
            TaskService.AssistBuildingFocus( BuildingManager.GetStorage( storageType ), false );
            var w = WindowService.InventoryWindow;
            w.Data.StorageType = storageType;
            w.ToFront().Focus();
        }

        #endregion

        #region methods

        /// <summary>
        /// If current still holds a Deferred timer, that timer is cleared without setting the show
        /// flag again. A fresh four-second timer then starts, so repeated calls keep the widget up
        /// until four seconds after the last one.
        /// </summary>
        public void Show()
        {
            var deferred = current as Deferred;

            if ( deferred != null )
            {
                deferred.Clear( );
            }
            else
            {
                _.Animator.TrySetBool( "show" , true ); 
            }

            current = PromiseHelpers.Delay( 4f ); 
            current.Done( OnHidePromice );
        }

        private void OnHidePromice()
        {
            // Resetting current makes the next Show set the animator's show flag again.
            current = null;
            _.Animator.TrySetBool( "show" , false );
        }

        #endregion

        public new void SetVisible( bool isVisible, bool v)
        {
            gameObject.SetActive( isVisible );
        }

        #region Nested Types

        public class Links : AnimatedButton
        {
            public ImageQuick Slider
            {
                get { return this.GetComponentByObject<ImageQuick>( "SLIDER" ); }
            }

            public ReceiveItemHudAnimation Animation
            {
                get { return RequireComponent<ReceiveItemHudAnimation>(); }
            }

            public UnityEngine.Animator Animator 
            {
                get { return RequireComponentByObject< UnityEngine.Animator > ( "animator" ); }
            }
        }
        #endregion

        public Action< int > FinishCallback { get; private set; }
        public ILiveValue< Vector3 > DestenationPoint { get; private set; }

        public RectTransform DestenationTransform
        {
            get { return  BRARIMEX.Utility.UnityTools.TryRectTransform( _.Icon ); }
        }
    }
}
