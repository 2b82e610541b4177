/*
 * Shows one requirement slot, which is either an empty placeholder (for a void count) or the
 * normal item display with its hint turned on.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradeRequirementItem : GameEntityCountItemView
    {
        protected StateCollection states = new ViewCollection();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The empty-state object is registered under true and the active-state object under
            // false, which matches the IsVoid flag passed to ActivateState.
            states.SubmitViewState(true, _["empty-state"]);
            states.SubmitViewState(false, _["active-state"]);
        }

        public override void SetData(GameEntityCount data)
        {
            states.ActivateState(data.IsVoid);

            // Void placeholders carry no item, so their hint is turned off.
            HintEnabled = !data.IsVoid;
            base.SetData(data);
        }
    }
}
