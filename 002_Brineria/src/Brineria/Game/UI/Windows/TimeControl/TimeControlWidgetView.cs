/*
 * Widget that shows one of two child objects, "active" or "normal", according to a stored flag.
 * Setting the flag only records it; UpdateState applies it to the children.
 */
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.Windows.TimeControl
{
    public class TimeControlWidgetView : View, IView<TimeControlWidgetView.ViewData>, IVisibilitySwitch
    {
        public struct ViewData
        {
            public bool active;
        }

        public class Links : UILinksStore
        {
            public GameObject Active { get { return this["active"]; } }
            public GameObject Normal { get { return this["normal"]; } }
        }

        public readonly Links _ = new Links();

        #region IView and View

        protected ViewData state;

        public ViewData Data
        {
            get { return state; }
            set { state = value; }
        }

        #endregion

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();
        }

        /// <summary>
        /// Only stores the flag. Call UpdateState afterwards to make it visible.
        /// </summary>
        public void SetActiveState(bool active)
        {
            state.active = active;
        }

        public void UpdateState()
        {
            // Exactly one of the two children is shown at a time.
            UnityTools.Activate(_.Active, state.active);
            UnityTools.Activate(_.Normal, !state.active);
        }
    }
}
