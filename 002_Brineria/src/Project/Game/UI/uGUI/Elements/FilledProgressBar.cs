/*
 * Progress bar links that write a current-of-max caption to Value and fill the progress-fill Image
 * by their ratio.
 */
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.Game;
using UnityEngine;
using UnityEngine.UI;
namespace Project.Game.UI.uGUI.Elements
{
    public class FilledProgressBar : ButtonLinks
    {
        public Image ProgressFill { get { return RequireComponentByObject<Image>("progress-fill"); } }

        public virtual void SetProgress(float current, float max)
        {
            Value.SetText(TextService.Formatters.NPerM(current, max));
            // For example, current 3 and max 4 give a fill of 0.75.
            SetNormalizedProgress(current / max);
        }

        public void SetNormalizedProgress(float value)
        {
            ProgressFill.fillAmount = value;
        }
    }
}
