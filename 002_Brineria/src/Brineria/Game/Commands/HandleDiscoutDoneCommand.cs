/*
 * When a discount ends, only the LuckyAmulet type acts: it queues an entry that shows the rewards
 * splash with one lucky amulet. When the splash closes, the queue entry completes and the bank
 * window opens on the coins tab. Any other discount type is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Brineria.Collections;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Commands
{
    public class HandleDiscoutDoneCommand : EventCommand<PlayerDiscount>
    {
        static HandleDiscoutDoneCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(HandleDiscoutDoneCommand), () => new HandleDiscoutDoneCommand());
        }

	    public override void Execute(IEvent evt, PlayerDiscount discount)
        {
            switch (discount.Type)
            {
                case DiscountType.LuckyAmulet:
                    var obj = new GameQueueObject();
                    obj.Priority = 0;
                    obj.Context = WindowService.InfoBannerWindow;
                    // This body runs when the queue reaches the entry, not when it is enqueued.
                    obj.Func = x => {
                        // The pooled reward list is disposed at the end of the using block, right
                        // after the splash is set up.
                        using (DynamicArray<GameEntityCount> reward = DynamicArray<GameEntityCount>.Lazy.Get())
                        {
                            RewardsSplash window = WindowService.RewardsSplash;
                            reward.Add(new GameEntityCount(GameConstants.LUCKY_AMULET, 1));
                            window.SetRewardsState(reward)
                                 .SetLabels(GameLang.LUCKY_AMULET_TITLE, GameLang.LUCKY_AMULET_ITEM_FOUND)
                                 .Open(true)
                                 .ToFront();
                            // The close handler first completes the queue entry and then opens the
                            // bank.
                            window.Events.AddEvent(Brineria.UI.uGUI.uGUIObject.EVENT_CLOSE, d => {
                                x.Complete();
                                WindowService.OpenBankWindow(CurrencyType.Coins);
                            }, EventList.Extra.YOLO);
                        }
                    };
                    Brineria.UI.WindowSystem.Mono.Queue.Enqueue(obj);
                    break;
            }
        }
    }
}
