/*
 * Drives the top player HUD. It writes money, coins, XP and the raw and product storage fill into
 * their widgets whenever any property of the active player changes. The player carried by
 * PlayerEvents.SWITCH is handed to its watch collection. EnabledElements decides which of coins,
 * money and XP are shown, and a HUD-hiding ticket swaps it between nothing and everything but the
 * resource bar. GetDestenationPoint picks the landing widget for flying rewards, ReceiveToStorage
 * plays the matching pulse, and money or coins clicks open the bank on the matching tab.
 */
using Brineria.Game.Events;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Brineria.UI.uGUI;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX;
using UnityEngine;
using BRARIMEX.Reactive;
using UnityEngine.UI;

using Brineria.Game;

using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class PlayerPropertiesHUD : uGUIWindow
    {
        public Links @_ = new Links();

        /// <summary>
        /// Defaults to All; only the Coins, Money and Exp bits are read, by ResolveActiveElements.
        /// </summary>
        protected HudElements EnabledElements = HudElements.All;
        protected WatchCollection playerWatches;

        public void UpdateEnabledElements(HudElements elements )
        {
            // Initialize runs first so the links exist, because ResolveActiveElements does nothing
            // until initialized.
            Initialize();
            EnabledElements = elements;
            ResolveActiveElements();
            this.ToFront( );
        }

        /// <summary>
        /// Plays the pulse of the widget the entity goes to: raw items pulse Resources, product
        /// items pulse Products and XP pulses Exp. Anything else plays nothing.
        /// </summary>
        public void ReceiveToStorage( GameEntity gameEntity )
        {
            ItemEntity itemEntity;
            if ( gameEntity.AsItem( out itemEntity ) )
            {
                if ( itemEntity.StorageID == GameConstants.RAW_STORAGE_TYPE )
                {
                    _.Resources._.Animation.Play();
                }
                else
                if ( itemEntity.StorageID == GameConstants.PRODUCT_STORAGE_TYPE )
                {
                    _.Products._.Animation.Play();
                }
            }

            if ( gameEntity == GameEntity.XP )
            {
                _.Exp._.Anination.Play();
            }
        }

        #region IAutomationUnit implementation

        public override bool IsAutomationAvailable()
        {
            return false;
        }

        #endregion

        #region initialization
        protected override void OnInitialize()
        {
            base.OnInitialize();

            Brineria.UI.UILinks.InitLinks( _ , gameObject );

            // The single watch calls UpdatePlayerValues on any change of the active player's
            // properties.
            playerWatches = new WatchCollection( 2 ) {
                GameService.ActivePlayer.WatchAnyProperty(  ( p, e ) => {
                    UpdatePlayerValues();
                }, true )
            };

            Context.Game.Tie<Player>( PlayerEvents.SWITCH, playerWatches.SwitchSubject );

            // Each resource widget needs its storage type here so its click opens the right
            // inventory storage.
            _.Resources.storageType = GameConstants.RAW_STORAGE_TYPE;
            _.Products.storageType = GameConstants.PRODUCT_STORAGE_TYPE;

            _.Money.SubscribeClick( () => {
                ShowBank( CurrencyType.Money );
            } );

            _.Coins.SubscribeClick( () => {
                ShowBank( CurrencyType.Coins );
            } );

            // While NotVisibleAllHUDs has an active entry, every element is hidden (0 is
            // HudElements.None). Otherwise All without ResourceBar is used, which still shows
            // coins, money and XP, since ResourceBar is never checked.
            LazyDisposables.Add( GameTickets.NotVisibleAllHUDs.HasActiveWatch( ( a, b ) => {
                UpdateEnabledElements( GameTickets.NotVisibleAllHUDs.HasActive()  ? 0 : ( HudElements.All & ~HudElements.ResourceBar ) );
            } ) );
        }

        private void ShowBank( CurrencyType currency )
        {
            // The bank cannot be opened during the primary tutorial.
            if ( GameService.ActivePlayer.Tutorial.IsPrimaryTutorial() )
            {
                return;
            }

            var w = WindowService.BankWindow;
            w.Clenup( );
            w.TabToSelect = currency == CurrencyType.Coins
                                ? BankTabId.Coins
                                : BankTabId.Money;

            w.Open( ).ToFront();
        }

        protected override void OnRepaint()
        {
            ResolveActiveElements();
            UpdatePlayerValues();
        }

        private void ResolveActiveElements()
        {
            if ( false == initialized )
            {
                return;
            }

            //coins
            UpdateElementVisibility( ( IUnityView )_.Coins, HudElements.Coins );
            UpdateElementVisibility( ( IUnityView )_.Money, HudElements.Money );
            UpdateElementVisibility( ( IVisibilitySwitch )_.Exp  , HudElements.Exp   );
        }

        private void UpdateElementVisibility( IUnityView view , HudElements flag )
        {
            // The GameObject test uses Unity's object truth, which is false for a destroyed
            // object.
            if( view != null && view.GameObject ) {
                view.GameObject.TrySetActive( HudElementsExt.HasFlag( EnabledElements, flag ) );
            }
        }

        private void UpdateElementVisibility( IVisibilitySwitch view , HudElements flag )
        {
            if ( view != null ) {
                view.SetVisible( HudElementsExt.HasFlag( EnabledElements , flag ) );
            }
        }

        public void ShowStorageWidget( int storageType )
        {
            // Only the raw and product storage types do anything; other values are ignored.
            switch ( storageType ) {
                case GameConstants.RAW_STORAGE_TYPE: _.Resources.Show( );
                    break;
                case GameConstants.PRODUCT_STORAGE_TYPE: _.Products.Show( );
                    break;
            }
        }

        #endregion


        #region methods

        protected void UpdatePlayerValues()
        {
            var player = GameService.ActivePlayer;

            if ( player == null )
            {
                return;
            }

            //exp
            if ( _.Exp ) {
                _.Exp.XP = player.XP;
                // At max level, NextLevelXP is -1 instead of a next threshold, e.g. with a cap of
                // 50, a level-50 player gets -1.
                _.Exp.NextLevelXP = ( player.Level >= GameSettingsEntity.MaxPlayerLevel ) ? -1 : player.GetNextLevelXP();
                _.Exp.Level = player.Level;
            }

            //coins & money
            _.Money.Label.SetText( player.Money.ToString("N0" ) );
            _.Coins.Label.SetText( player.Coins.ToString( "N0" ) );

            UpdateResourceWidget( _.Resources, GameConstants.RAW_STORAGE_TYPE );
            UpdateResourceWidget( _.Products, GameConstants.PRODUCT_STORAGE_TYPE );
        }

        private void UpdateResourceWidget( HUDResourceWidget widget, int storageType )
        {
            var inv = GameService.ActivePlayer.Inventory;
            var storage = inv.GetStorage( storageType );

            widget.UpdateWidgetData( storage.TotalCount, storage.Capacity );
        }

        /// <summary>
        /// The context HUD goes first and may replace default_ through the ref. Failing that, raw
        /// and product items show and return their storage widget, and coins, money and XP return
        /// their own widget. Everything else, including items of other storages, lands on the
        /// default throw point.
        /// </summary>
        public IFlyResourceDestenation GetDestenationPoint( GameEntity item )
        {
            IFlyResourceDestenation default_ = _.DefaultThrowPoint;

            var contextHud = WindowService.ContextWidgetHUD;
            if ( contextHud.TryShowCollection( item , ref default_ ) )
            {
                return default_;                
            }
           

            switch ( item.type ) {
                case GameEntity.ITEM: {
                    switch (item.AsItem().StorageID ) {
                        case GameConstants.RAW_STORAGE_TYPE: {
                             _.Resources.Show( );
                             return _.Resources;
                        }
                        case GameConstants.PRODUCT_STORAGE_TYPE: {
                            _.Products.Show();
                            return _.Products;
                        }
                    }
                    break;
                }
                case GameEntity.GENERIC: {
                    switch ( item.ID ) {
                        case GameEntity.COINS_ID: {
                            return _.Coins;
                        }

                        case GameEntity.MONEY_ID: {
                            return _.Money;
                        }

                        case GameEntity.XP_ID: {
                            return _.Exp;
                        }
                    }

                    break;
                }
            }

            return default_;
        }

        /// <summary>
        /// A receiver's own destination takes priority; a null receiver or a null answer falls back
        /// to the HUD's choice.
        /// </summary>
        public IFlyResourceDestenation GetDestenationPoint( GameEntity item, IFlyResourcesReceiver receiver )
        {
            IFlyResourceDestenation receiverDestenation = null;
            if ( receiver != null )
            {
                receiverDestenation = receiver.GetDestenationPoint( item );
            }
            return receiverDestenation ?? GetDestenationPoint( item );
        }

        #endregion

        #region Nested Types

        public class Links : UILinksStore
        {

            public DestPointButtonLinks Money { get { return RequireLinks<DestPointButtonLinks>( "MONEY" ); } }
            public CoinsWidget Coins { get { return RequireLinks<CoinsWidget>( "COINS" ); } }
            public uGUIPlayerXP Exp { get { return RequireComponentByObject< uGUIPlayerXP >( "EXP" ); } }

            protected FlyDestenationPoint defaultThrowPoint;

            /// <summary>
            /// Created on first access from the DEFAULT-THROW-POINT rect and cached for later
            /// calls.
            /// </summary>
            public FlyDestenationPoint DefaultThrowPoint {
                get {
                    return defaultThrowPoint?? ( defaultThrowPoint = new FlyDestenationPoint( this["DEFAULT-THROW-POINT"].TryRectTransform() ) );
                }
            }

            public HUDResourceWidget Resources
            {
                get { return RequireView< HUDResourceWidget >( "RESOURCES" ); }
            }

            public HUDResourceWidget Products
            {
                get { return RequireView< HUDResourceWidget >( "PRODUCTS" ); }
            }
        }

        #endregion
    }
}
