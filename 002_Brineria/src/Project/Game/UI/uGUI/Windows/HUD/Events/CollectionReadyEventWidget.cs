/*
 * Shows a HUD widget for a completed item collection that can still be exchanged and is not a
 * Kakamora collection, and hides it when none qualifies. CollectionEvent READY and EXCHANGE rerun
 * ResolveState. ResolveState picks a collection through GetValidCollection and then calls Show or
 * Hide. Show fills the label and award icon and emits SHOW if the widget is not Active. A click
 * emits ShowCollectionEvent with the stored collection's ID.
 */
namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
    #region

    using Brineria;
    using Brineria.Game;
    using Brineria.Game.Commands;
    using Brineria.Game.Trades;
    using Brineria.Game.UI;
    using Brineria.Game.UI.Symbols;
    using Brineria.MVCS;
    using Brineria.ResourceSystem;
    using Brineria.UI;
    using BRARIMEX.Collections;
    using BRARIMEX.Utility;
    using UnityEngine;

    #endregion

    public class CollectionReadyEventWidget : View<AnimatedButton>, IStaticRenderer,
        IVisibilitySwitch, IEventWidget
    {
        /// <summary>
        /// Holds the collection picked by the last ResolveState, and is null after Hide.
        /// </summary>
        protected ItemCollectionEntity collection;

        public CollectionReadyEventWidget()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Context.Game.Tie(CollectionEvent.READY, ResolveState);
            Context.Game.Tie(CollectionEvent.EXCHANGE, ResolveState);
            @_.SubscribeClick(WidgetClickHandler);
        }

        public void ResolveState()
        {
            collection = GetValidCollection();

            if (collection == null)
            {
                Hide();
                return;
            }

            Show();
        }

        private ItemCollectionEntity GetValidCollection()
        {
            var curPlayer = GameService.ActivePlayer;

            // The pooled set goes back to the pool on both exits, whether or not a match is found.
            var completed = HashSetPool<int>.Lazy.Get();
            CollectionItemTools.GetFullCollections(curPlayer, completed);

            foreach (int i in completed)
            {
                // Completed entries are IDs, which are resolved to collection data here before
                // being checked.
                var check = GameData.Collections.GetByID(i);
                if (IsValidCollection(check))
                {
                    HashSetPool<int>.Lazy.Return(completed);
                    return check;
                }
            }

            HashSetPool<int>.Lazy.Return(completed);
            return null;
        }

        private bool IsValidCollection(ItemCollectionEntity check)
        {
            var curPlayer = GameService.ActivePlayer;

            var collection = curPlayer.Collections.GetCollection(check);
            // A collection already exchanged MaxExchangeCount times is rejected. For example, with
            // a max of 1 and a count of 1 it fails, while a missing player record passes.
            if ((collection != null) && (collection.count >= check.MaxExchangeCount))
                return false;

            // Kakamora collections are left out of this widget.
            if (KakamoraChallengeTools.Mono.IsKakamoraCollection(check))
            {
                return false;
            }

            return true;
        }

        public void RenderStatic()
        {
            @_.Value.SetText(TextService.CollectionUIs.Collect);
            // The label is set only while a collection is held, and otherwise it keeps its
            // previous text.
            if (collection != null)
                @_.Label.SetText(collection.Localize());
        }

        private void WidgetClickHandler()
        {
            Context.Game.Emit(new ShowCollectionEvent(collection.ID));
        }

        private void Show()
        {
            @_.Label.SetText(collection.Localize());
            // The award item's object is cast with as, so an item that is not an IHaveIcon passes
            // null to NextOverrideSprite.
            GameResources.NextOverrideSprite(@_.Icon, collection.Award.Item.AsObject() as IHaveIcon);
            if (!Active)
            {
                EventWidgetEvents.SHOW.Emit(this, Dispatcher);
            }
        }

        private void Hide()
        {
            // Clearing the field makes RenderStatic leave the label alone until a collection is
            // picked again.
            collection = null;
            GameResources.ClearSprite(@_.Icon);
            EventWidgetEvents.HIDE.Emit(this, Dispatcher);
        }
    }
}
