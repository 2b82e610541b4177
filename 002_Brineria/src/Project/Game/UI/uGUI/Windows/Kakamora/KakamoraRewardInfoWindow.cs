/*
 * Mediator for the Kakamora reward info window. On initialization it fetches the shared
 * KakamoraViewModel from the game context and ties the view's CLOSE event to closing. On each open
 * it refreshes the model, copies the behavior's reward collection into a pooled GameEntity array
 * for the view, and keeps the hide-all-HUDs ticket active until the window closes.
 */
using UnityEngine;

using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.Controllers;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
    public class KakamoraRewardInfoWindow : UIMediator<KakamoraRewardInfoWindowView>, IBackTouchReceiver
    {
        protected KakamoraViewModel model;
        protected Brineria.Tickets.Ticket.Lazy notVisisbleHud = GameTickets.NotVisibleAllHUDs.GetLazy();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            model = Context.Game.Get<KakamoraViewModel>();
        
            view.Dispatcher.Tie(UIEvents.CLOSE, (IView e) => CloseHandler());
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // The model is invalidated before any reward is read, so the window shows the current
            // collection rather than what it held at the last open.
            model.Invalidate();
            var collection = model.Behavior.GetRewardCollection();
            // The array comes from a pool and is returned right after SetData, so the view gets it
            // only for the duration of that call.
            var items = DynamicArray<GameEntity>.Lazy.Get();
            collection.Items.Map(items, item => (GameEntity) item);
            view.SetData(model.additionalRewards,items,collection.Award.Item);
            view.ResetScrollPosition();
            DynamicArray<GameEntity>.Lazy.Return(ref items);
            
            notVisisbleHud.IsActive = true;
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            notVisisbleHud.IsActive = false;
        }

        void CloseHandler()
        { 
          this.Close(true);
        }

        public void OnBackTouched()
        {
          CloseHandler();
        }
    }
}
