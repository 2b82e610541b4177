/*
 * Shows a pet's proficiency level as text and a bar for experience within the current level. At
 * max level the bar is set full and the value text shows the max-level string.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Project.Game.UI.uGUI.Elements;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class ProficiencyProgressBar : FilledProgressBar
    {
        public void UpdateData(Proficiency proficiency)
        {
            var level = proficiency.Level;
            Label.SetText(TextService.Formatters.Numeric(level));

            var canBuffGrows = level < proficiency.MaxLevel;

            if (canBuffGrows)
            {
                SetProfficeincyProgress(proficiency);
            }
            else
            {
                SetMaxLevelProgress();
            }
        }

        private void SetProfficeincyProgress(Proficiency prof)
        {
            // Both values are offsets within the current level; for example, 30 and 120 are passed
            // as the progress and its maximum.
            var xp = prof.OffsetXP;
            var nextxp = prof.GetNextLevelOffsetXP();

            SetProgress(xp, nextxp);
        }

        private void SetMaxLevelProgress()
        {
            SetNormalizedProgress(1.0f);
            Value.SetText(TextService.ReputationLevelup.MaxLevel);
        }
    }
}
