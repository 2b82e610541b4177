/*
 * View for the countdown widget. It writes a label for the current time of day and a formatted
 * time-left text.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class TimeWidgetView : View<TimeWidgetView.Links>
    {
        public class Links : uGUIElement.ElementLinker
        {
            public IUIText TimerText { get { return RequireCacheByObject<IUIText>("timer-text", UIFactory.GetTextFunc); } }
            public IUIText TimeInfoLabel { get { return RequireCacheByObject<IUIText>("time-info-label", UIFactory.GetTextFunc); } }
        }

        public void UpdateData(float timeLasts, TimeOfDay timeOfDay)
        {
            _.TimeInfoLabel.SetText(TextService.TimerWidget.TimeTilNextTimeOfDay(timeOfDay));
            // The remaining time is truncated to an int before formatting, so 5.9 is shown as 5.
            _.TimerText.SetText(TextService.Formatters.GetTimeLeft((int)timeLasts, true));
        }
    }
}
