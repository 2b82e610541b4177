/*
 * Changes the player sale row into a world-market offer cell. It can stand for an empty (void)
 * slot, and it shows the item's localized name in place of the seller's name. The private _isVoid
 * flag records the last data's void state. IsInteractable combines that flag with the sold-out and
 * availability flags, and the result decides the colour-burn effects, clicks and the resource
 * burst source. A click on an interactable cell emits WorldMarketEvent.SALE_ITEM_SELECTED.
 */
using BRARIMEX.Utility;
using Brineria.Game.Trades;

namespace Brineria.Game.UI.uGUI.Windows.Trading.World.Elements
{
    using UI;
    using Brineria.UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Brineria.Game.UI.uGUI;
    using Brineria.Game.UI.uGUI.Controllers;
    using Brineria.Game.UI.uGUI.Elements;
    using Brineria.MVCS;
    using Brineria.UI;

    public class WorldMarketItemView : PlayerSaleItem
    {
        protected override void OnInitialize()
        {
            base.OnInitialize();

            HintEnabled = true;
            // The hint reads Data each time it is shown, so it follows the current entry and not
            // the entry present at initialization.
            HintManager.Mono.RegisterHint(this, HintManager.GameEntityHint, BRARIMEX.LiveValue.Create(() =>
            {
                var value = Data;
                return value.item.entity;
            }), new HintOptions {yRelativeOffset = 1.0f});
        }

        public override void SetData(SaleItemVO data)
        {
            // For a void entry, base.SetData is skipped and Data keeps the previous value; _isVoid
            // records the void state.
            @_.Active.Activate(!data.isVoid);
            _isVoid = data.isVoid;

            if (!data.isVoid)
            {
                base.SetData(data);
                // Replaces the seller's name that base.SetData wrote with the item's localized
                // name.
                @_.Label.SetText(Data.item.entity.Localize());
            }

            // Both effect components must exist on this object. GetComponent returns null when a
            // component is missing.
            gameObject.GetComponent<uGUIMaterialColorBurnEffect>().enabled = IsInteractable;
            gameObject.GetComponent<Motion.uGUIColorBurnMotion>().enabled = IsInteractable;
        }

        public void ShowResourceAnimations()
        {
            var flyingResources = WindowService.FlyResources;
            // Skipped while the cell is inactive. Resources fly from the centre of the item icon
            // to the HUD point for that entity.
            if (isActiveAndEnabled)
            {
                var value = Data;
                var market = value.item;
                var resIconPosition = @_.Icon.TryRectTransform().CenterPoint();
                var destenationPoint = WindowService.PlayerPropertiesHUD.GetDestenationPoint(market.entity);
                flyingResources.Burst(market, resIconPosition, destenationPoint, 0.15f, 2.0f);
            }
        }

        protected override void TraceEventsHandler(Brineria.UI.uGUI.uGUIEventListener source)
        {
            // Drags go on to the enclosing scroll rect over any offer, clickable or not.
            Brineria.UI.uGUI.uGUIEventListener.RouteScrollRectEvent(source);

            // The check comes after scroll routing, so scrolling still works on locked cells while
            // clicks on them are ignored.
            if (IsInteractable == false)
                return;

            if (source.EventType == EventTriggerType.PointerClick)
            {
                var value = Data;
                WorldMarketEvent.SALE_ITEM_SELECTED.Emit(value, Dispatcher);
            }
        }

        private bool _isVoid;

        /// <summary>
        /// _isVoid is tested first. For a void entry, Data is the earlier value that SetData did
        /// not replace, and the short-circuit keeps that stale value out of the result.
        /// </summary>
        private bool IsInteractable => !_isVoid && Data.isVoid == false && !Data.isSoldOut && Data.isAvailable;
    }
}
