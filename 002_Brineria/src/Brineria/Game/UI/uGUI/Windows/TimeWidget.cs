/*
 * Countdown widget that runs only while open. Each LateUpdate works out how much local time is
 * left before the city's time of day changes, scales it by the sun's time speed and sends it to
 * its view.
 */
using Brineria.Game.UI.uGUI.Controllers;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class TimeWidget : UIMediator<TimeWidgetView>
    {
        protected bool updateTime;

        protected override void OnOpened()
        {
            base.OnOpened();
            updateTime = true;
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            updateTime = false;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Does nothing before initialization or while closed.
            if (!initialized || !updateTime)
            {
                return;
            }

            PlayerCity playerCity = GameService.ActivePlayer.City;

            float timeLasts = 0;
            
            var timeOfDay = playerCity.LocalTimeOfDay;

            // Day ends at 23 and night ends at 5, wrapping past 24. For example, day at 10 leaves
            // 13; night at 23.5 leaves 0.5 + 5 = 5.5; night at 2 leaves 3. Any other value leaves
            // 0.
            switch (timeOfDay)
            {
                case TimeOfDay.Day: 
                    timeLasts = 23f - playerCity.LocalTime;
                    break;
                case TimeOfDay.Night:
                    if (playerCity.LocalTime > 23f)
                        timeLasts = (24 - playerCity.LocalTime) + 5f;
                    else
                        timeLasts = 5f - playerCity.LocalTime;
                    break;
            }

            SunComponent sunComponent = SunComponent.Instance;

            // Dividing by the sun's speed turns the remaining local time into the shown timer
            // value.
            view.UpdateData(timeLasts / sunComponent.timeSpeed, timeOfDay);
        }
    }
}
