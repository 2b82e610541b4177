/*
 * Shows a quest hint in the task hint window. The hint appears only while no visible window
 * outside a fixed allow-list is open, or always during the primary tutorial. The hint text is a
 * localized format string whose first placeholder receives the number of remaining steps.
 */
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Commands
{
    public class ShowQuestHintCommand : EventCommand<ShowQuestHintEvent>
    {
        public static EventID UPDATE_HINT_RESTRICTIONS = "UPDATE_HINT_RESTRICTIONS";
        protected static DynamicArray<IUIWindow> allowedWindow = null;

        protected static DynamicArray<IUIWindow> AllowedWindows
        {
            get
            {
                // The allow-list is built on the first read and reused afterwards, so it holds the
                // window instances that existed at that time.
                return allowedWindow
                    ?? (allowedWindow = new DynamicArray<IUIWindow>()
                    {
                        WindowService.HUDWindow,
                        WindowService.PlayerPropertiesHUD,
                        WindowService.ContractWindow,
                        WindowService.DialogUI,
                        WindowService.TaskHintUI,
                        WindowService.ContextWidgetHUD
                    });
            }
        }

        static ShowQuestHintCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(ShowQuestHintCommand), () => new ShowQuestHintCommand());
        }

        public override void Execute(IEvent evt, ShowQuestHintEvent data)
        {
            if (IsAllowedToVisible() == false)
                return;

            WindowService.TaskHintUI.Open(true);
            // Example: maxStep 5 and step 2 put 3 into the {0} placeholder.
            WindowService.TaskHintUI.ShowMessage(string.Format(Lang.GetText(data.data.Hint), data.maxStep - data.step));
        }

        public static bool IsAllowedToVisible()
        {
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                return true;

            using (var e = WindowRegistry.Mono.Windows.Values.GetEnumerator())
                while (e.MoveNext())
                {
                    var window = e.Current;
                    if (window == null)
                        continue;

                    // Hidden windows and null entries never block the hint; with no visible
                    // windows at all, the method returns true.
                    if (window.Visible == false)
                        continue;

                    if (AllowedWindows.Contains(window) == false)
                        return false;
                }

            return true;
        }
    }
}
