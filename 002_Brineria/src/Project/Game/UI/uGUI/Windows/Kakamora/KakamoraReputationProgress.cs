/*
 * Reputation progress widget for the Kakamora window. It reuses the island trader reputation
 * destination and exposes its reputation button and reward view by link name. It announces through
 * the dispatcher when progress reaches its maximum.
 */
using Brineria.MVCS;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.IslandTrader;
using Brineria.Game.UI.Symbols;

using UnityEngine;

using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
    public class KakamoraReputationProgress : IslandTraderUIView.Links.ReputationDestenation
    {
        public ButtonLinks Reputation { get { return RequireLinks<ButtonLinks>("reputation"); } }
        public GameEntityTransferItemView Reward { get { return RequireView<GameEntityTransferItemView>("reward"); } }
        
        public override GameObject Dest { get { return UnityTools.TryGameObject( Icon ); } }
        
        public override void SetProgress(float currentCount, float maxCount)
        {
          base.SetProgress(currentCount,maxCount);
          // This fires on every SetProgress call with a full bar, not only when the bar first
          // fills. For example, 10/10 followed by 12/10 emits CAN_LEVELUP_REPUTATION twice.
          if(currentCount >= maxCount)
            KakamoraViewEvent.CAN_LEVELUP_REPUTATION.Emit(Dispatcher);
        }
    }
}
