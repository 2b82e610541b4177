/*
 * Declares the event templates that event widgets share with the widget list. SHOW and HIDE carry
 * the widget's View, and ASSIST_EVENT_WIDGET carries a ChallengeType that each widget compares
 * with its own type. Each template is required by name from an event scope made for this struct.
 */
namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
    #region Imports

    using Brineria.Game;
    using global::Brineria.Game.UI;
    using global::Brineria.MVCS;

    #endregion

    public struct EventWidgetEvents
    {
        #region Constants and Fields

        private static readonly IEventScope events = global::Brineria.MVCS.EventScopeFactory.OfType(typeof(EventWidgetEvents));

        public static readonly EventTemplate<View> SHOW = (EventTemplate<View>)events.Require("SHOW");

        public static readonly EventTemplate<View> HIDE = (EventTemplate<View>)events.Require("HIDE");

        public static readonly EventTemplate<ChallengeType> ASSIST_EVENT_WIDGET =
            (EventTemplate<ChallengeType>)events.Require("ASSIST_EVENT_WIDGET");

        #endregion
    }
}
