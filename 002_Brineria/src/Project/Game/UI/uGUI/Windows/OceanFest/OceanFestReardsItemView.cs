/*
 * Probable reward item that, after the base setup, writes the reward count formatted as a number
 * into the value text.
 */
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;

namespace Project.Game.UI.uGUI.Windows.OceanFest
{
    public class OceanFestReardsItemView : ProbableRewardItemItemView
    {
        public override void SetData(ProbableRewardItem data)
        {
            base.SetData(data);
            @_.Value.SetText(TextService.Formatters.Numeric(data.Reward.count));
        }
    }
}
