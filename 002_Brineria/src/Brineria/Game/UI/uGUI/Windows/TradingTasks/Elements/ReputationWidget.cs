/*
 * Fills the child image named "bar" to a normalized progress value; Unity clamps fillAmount to the
 * range 0 to 1.
 */
using Brineria.Game.UI.Symbols;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks.Elements
{
    public class ReputationWidget : ButtonLinks
    {
        public Image Bar
        {
            get { return GetComponentByObject<Image>("bar"); }
        }

        public void SetupXpProgress(float normalizedProgress)
        {
            Bar.fillAmount = normalizedProgress;
        }
    }
}
