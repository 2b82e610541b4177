/*
 * Renders one sellable inventory entity in the trading grid and lets the player drag its icon.
 * SetData subtracts the units already placed in the window's sale entries from the player's stock
 * and hides the row when none are left. Drag events move the icon under the pointer inside the
 * main window and put it back when the drag ends. The dragged view and its saved parent, position
 * and grab offset are static, so one drag at a time is tracked across all views.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Symbols;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using System;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Elements
{
    public class TradingItemView : EntityCountItemRendererBase<GameEntity>
    {
        /// <summary>
        /// The view whose icon is being dragged, or null. It is shared by all views, so SetData on
        /// any row can end a drag in progress.
        /// </summary>
        public static TradingItemView touch;
        public TradingBoatsUI main;

        public readonly TradingLinker tradeinigLinker = new TradingLinker();
        public PlayerSaleEntry sale = new PlayerSaleEntry();

        public ILiveValue<Vector2> iconPositionRef;

        /// <summary>
        /// Parent and anchored position of the icon before the drag, plus the gap between pointer
        /// and icon. They are saved at BeginDrag and used to put the icon back or to keep the grab
        /// point fixed.
        /// </summary>
        protected static Vector3 initPosition;
        protected static Transform initTrandform;
        protected static Vector2 pointerOffset;

        public Data.ConstructionContextData playerData;

        public GameEntity itemData;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(tradeinigLinker, gameObject);

            // Reads the icon's world position each time it is asked, so the tutorial finger in
            // TradingBoatsUI follows the icon as it moves.
            iconPositionRef = new FunctionValue<Vector2>(() => tradeinigLinker.Icon.TryRectTransform().position);

            EventListener.TrySubscribe(InteractionEventHandler);

            HintEnabled = true;
            // The hint reads itemData through a live value, so it shows whichever entity the
            // latest SetData gave.
            HintManager.Mono.RegisterHint(this, HintManager.GameEntityHint, LiveValue.Create(() => itemData), new HintOptions { yRelativeOffset = 1 });
        }

        public override void SetData(GameEntity data)
        {
            itemData = data;
            entity = data;

            sale.SetItem(data);
            sale.UseMinValues();

            var gameResource = data.AsObject();

            var player = playerData.GetPlayerUI();
            var inventory = player.Inventory;
            // Units still free to sell are the inventory count minus what the window's sale
            // entries already hold for this item. For example, 5 in inventory and 3 placed in
            // slots gives 2, shown as x2.
            int count = inventory.Count(itemData) - main.GetCount(itemData);

            gameObject.SetActive(count > 0);

            tradeinigLinker.Value.Activate(itemData.IsVoid);
            tradeinigLinker.Icon.Activate(!itemData.IsVoid);
            tradeinigLinker.Value.Activate(count > 1);

            tradeinigLinker.Value.SetText("x" + TextService.Formatters.Numeric(count));

            tradeinigLinker.Icon.NextOverrideSprite(gameResource as IHaveIcon);
            main.TutorialRepaint();

            // Any data refresh ends a drag in progress, whichever view owns it, so that icon goes
            // back to its row.
            if (touch != null)
                touch.ReleaseDrag();

            tradeinigLinker.Price.Value.SetText(TextService.Formatters.Numeric(sale.price));
        }

        protected void InteractionEventHandler(uGUIEventListener source)
        {
            OnEventTrace2D(source);

            // This runs after OnEventTrace2D, so BeginDrag and Drag are already handled. Only
            // EndDrag needs work here, and only while a drag is recorded.
            switch (source.EventType)
            {
                case EventTriggerType.EndDrag:
                    {
                        if (touch != null)
                            ReleaseDrag();

                        break;
                    }
            }
        }

        void ReleaseDrag()
        {
            // Clears the shared drag marker and lets the icon catch raycasts again. It then moves
            // the icon back under its saved parent, at the saved position, as the first child.
            touch = null;
            tradeinigLinker.Icon.raycastTarget = true;
            var rt = tradeinigLinker.Icon.TryRectTransform();
            rt.SetParent(initTrandform);
            rt.SetLocalPosition(initPosition);
            rt.SetSiblingIndex(0);
        }

        public GameEntity ItemData { get { return itemData; } }

        private void OnEventTrace2D(uGUIEventListener source)
        {
            var rt = tradeinigLinker.Icon.TryRectTransform();
            switch (source.EventType)
            {
                case EventTriggerType.Drag:
                    // Keeps the grab point under the pointer. With the pointer at (500,300) and
                    // the icon at (480,290) the offset is (20,10), so moving the pointer to
                    // (600,350) puts the icon at (580,340).
                    rt.SetPosition(source.PointerData.position - pointerOffset);
                    break;
                case EventTriggerType.BeginDrag:
                    {
                        touch = this;

                        // With raycasts off the icon no longer blocks the pointer, so whatever
                        // lies under it can receive pointer events.
                        tradeinigLinker.Icon.raycastTarget = false;

                        initPosition = rt.anchoredPosition;
                        initTrandform = rt.parent;

                        pointerOffset = source.PointerData.position - (Vector2)rt.position;

                        // Reparents the icon to the window root while keeping its world position,
                        // so it is no longer bound to its row while dragged.
                        rt.SetParent(main.gameObject.transform, true);

                        HideHintHandler(null);
                        break;
                    }
            }
        }

        /// <summary>
        /// Link set for a row: the button links for icon and count text, plus a nested price group
        /// whose Value shows the sale price.
        /// </summary>
        public class TradingLinker : ButtonLinks
        {
            public ButtonLinks Price { get { return RequireLinks<ButtonLinks>("price"); } }
        }
    }
}
