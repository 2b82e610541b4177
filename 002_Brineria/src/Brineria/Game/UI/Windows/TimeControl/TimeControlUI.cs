/*
 * Window that connects a time-of-day control view to game events. On initialize it creates the
 * view model, finds the view on the same object, sends the view's close event to a local handler
 * and forwards buy-shift requests to the game context. Time-of-day shift events and per-minute sun
 * events are then pushed straight into the view. Each repaint refreshes the view model and copies
 * its time, sun time and cost into the view.
 */
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.Windows.TimeControl
{
    public class TimeControlUI : Brineria.UI.uGUI.uGUIWindow
    {
        protected TimeControlView view;
        protected TimeControlViewModel viewModel;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            viewModel = new TimeControlViewModel();

            view = UnityTools.RequireComponent<TimeControlView>(gameObject);
            view.Dispatcher.Subscribe(UIEvents.CLOSE).To(CloseHandler);
            view.Dispatcher.Subscribe(TimeOfDayEvent.BUY_SHIFT).To(Context.Game);

            Context.Game.Tie(TimeOfDayEvent.SHIFT, (e) => {
                view.SetTimeOfDay(e.timeOfDay);
            });

            Context.Game.Tie(SunTimeEvent.EVERY_MINUTE, (SunTimeEvent e) => {
                view.SetTimeOfSun(e.time);
            });
        }
        
        private void CloseHandler()
        {
            // Close requests are ignored while the primary tutorial is running, so the window
            // stays open.
            if (!GameService.IsPrimaryTutorial())
            {
                UIExtensions.Close(this);
            }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            viewModel.Update();

            view.SetTimeOfDay(viewModel.timeOfDay);
            view.SetTimeOfSun(viewModel.timeOfSun);
            view.SetCost(viewModel.cost);
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);

            // Losing focus closes the window.
            this.Close(true);
        }
    }
}
