/*
 * Shows one player's sale offer in the world market: the seller's name, the offered item and its
 * count, and the price with its icon. When the trade is complete or not yet available, an overlay
 * appears with text that gives the reason. OnInitialize must run first, because it binds the named
 * child links that SetData and the selection code read. A pointer click emits a TabEvent carrying
 * this item. The item then reacts to SELECTED and UNSELECTED events on its dispatcher by switching
 * the animator flag and the name tab.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World.Elements
{
    using MVCS;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Elements;
    using Brineria.Game.UI.uGUI.UIComponents;
    using ResourceSystem;
    using BRARIMEX.Utility;
    using UI;
    using Brineria.UI;
    using UI.uGUI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Brineria.ResourceSystem;

    public class PlayerSaleItem : ItemRenderer<SaleItemVO>
    {
        /// <summary>
        /// Filled by UILinks.InitLinks in OnInitialize; each accessor looks up a child by the name
        /// in its string, so renaming a child in the prefab breaks the lookup.
        /// </summary>
        public readonly Links @_ = new Links();
        protected Animator animator;

        /// <summary>
        /// Extends ButtonLinks, whose Label, Icon and Value fields SetData fills, with a nested
        /// price button, three state objects, the name tab and the locked-reason text.
        /// </summary>
        public class Links : ButtonLinks
        {
            public ButtonLinks Price => RequireLinks<ButtonLinks>("price");

            public GameObject SoldOut => this["sold-out"];

            public GameObject OnSale => this["on-sale"];

            public GameObject Active => this["active"];

            public TabLinks NameTab => RequireLinks<TabLinks>("name-tab");

            public IUIText LockedText => RequireCacheByObject<IUIText>("sold-text",  UIFactory.GetTextFunc);
        }

        public class TabLinks : UILinksStore
        {
            public GameObject Unselected => this["unselected"];

            public GameObject Selected => this["selected"];

            /// <summary>
            /// Keeps exactly one of the two child objects active; for example, true turns on
            /// "selected" and turns off "unselected".
            /// </summary>
            public void SetSelection(bool isSelected)
            {
                Selected.SetActive(isSelected);
                Unselected.SetActive(!isSelected);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            UILinks.InitLinks(@_, gameObject);

            // The Animator is optional. When it exists, Rebind resets it to its default pose
            // before any selection state is written.
            animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.Rebind();
            }

            // Input on this item reaches TraceEventsHandler, which derived views such as
            // WorldMarketItemView override.
            EventListener.Trace += TraceEventsHandler;
            UICreationTools.SetupButtonWithColorBurn(gameObject, true);

            // Both subscriptions only switch visuals. Selection itself starts from the ON_SELECTED
            // event that TraceEventsHandler emits.
            Dispatcher.Subscribe(Brineria.Game.UI.uGUI.UIComponents.TabEvent.SELECTED)
                .ToAction(Select);
            Dispatcher.Subscribe(Brineria.Game.UI.uGUI.UIComponents.TabEvent.UNSELECTED)
                .ToAction(Deselect);
        }

        public override void SetData(SaleItemVO data)
        {
            base.SetData(data);
            
            // One overlay covers two cases: a completed trade and a trade whose conditions are not
            // met.
            bool soldOut = Data.isSoldOut || !Data.isAvailable;
            @_.SoldOut.Activate(soldOut);
            if (soldOut)
            {
                var lockedText = TextService.WorldMarket.SoldOut;
                // Precedence of the reason text: the default is SoldOut. An unavailable trade
                // whose blocking condition is an item shows UnlocksAtLevel(MinLevel), and an unmet
                // InventoryCondition among the item's produce-job conditions replaces that with
                // NeedRecipe. Any other blocker shows IsUnavailable. For example, an unavailable
                // item with MinLevel 8 and an unmet InventoryCondition shows NeedRecipe. A trade
                // that is complete and still available shows SoldOut.
                if (!Data.isAvailable)
                {
                    data.playerTrade.IsAvailable(out GameEntity condition);
                    if (condition.AsItem(out var availableItem))
                    {
                        lockedText = TextService.WorldMarket.UnlocksAtLevel(availableItem.MinLevel);
                        var notAvailableConditions = availableItem.ProduceJob?.conditionEntities;
                        if (notAvailableConditions != null)
                        {
                            // The loop does not stop at a match; NeedRecipe is set if at least one
                            // unmet InventoryCondition is found.
                            foreach (var notAvailableCondition in notAvailableConditions)
                            {
                                if (notAvailableCondition.Satisfy(GameService.ActivePlayer) == false
                                    && notAvailableCondition is InventoryCondition)
                                {
                                    lockedText = TextService.WorldMarket.NeedRecipe;
                                }
                            }
                        }
                    }
                    else
                    {
                        lockedText = TextService.WorldMarket.IsUnavailable;
                    }
                }
                // Set only on the sold-out path. Otherwise the text keeps whatever the previous
                // data left, under the deactivated overlay.
                @_.LockedText.SetText(lockedText);
            }

            // Data is read here after base.SetData has stored the new value.
            @_.Label.SetText(Data.playerName);
            @_.Icon.NextOverrideSprite(Data.item.entity.AsObject() as IHaveIcon);
            @_.Value.SetText(TextService.Formatters.xNumber(Data.item.count));
            @_.Price.Value.SetText(TextService.Formatters.Numeric(Data.price.count));
            @_.Price.Icon.NextOverrideSprite(Data.price.entity.AsObject() as IHaveIcon);
        }

        protected virtual void TraceEventsHandler(Brineria.UI.uGUI.uGUIEventListener source)
        {
            Brineria.UI.uGUI.uGUIEventListener.RouteScrollRectEvent(source);

            if (source.EventType == EventTriggerType.PointerClick)
            {
                // The event carries this renderer as the tab, so a listener can tell which sale
                // was clicked.
                Dispatcher.Emit(new TabEvent { tab = this }, TabEvent.ON_SELECTED);
            }
        }

        public void Select()
        {
            SetSelection(true);
        }

        public void Deselect()
        {
            SetSelection(false);
        }

        /// <summary>
        /// Shared by Select and Deselect. The animator "selected" bool is written only when an
        /// Animator was found at initialization.
        /// </summary>
        private void SetSelection(bool isSelected)
        {
            if (animator != null)
            {
                animator.SetBool("selected", isSelected);
            }
            @_.NameTab.SetSelection(isSelected);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            // Clears the two icon overrides that SetData set, so the released view no longer
            // points at those entities' sprites.
            @_.Icon.NextOverrideSprite((IHaveIcon)null);
            @_.Price.Icon.NextOverrideSprite((IHaveIcon)null);
        }
    }
}
