using System;
using BRARIMEX;
using BRARIMEX.Utility;
using Brineria.Game.Controllers;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// The talk bubble over a character: its text and a confirm button. Confirm hands the window to
    /// the data's confirm action; any other close (back, the bot) hands it to the reject action.
    /// </summary>
    public class uGUIPeopleDialogWindow : uGUIWindow, IPeopleDialogWindow, IBackTouchReceiver
    {
        public readonly Linker _ = new Linker();

        protected readonly LiveValueProxy<Vector3> follow = new LiveValueProxy<Vector3>();

        public PeopleDialogWindowData Data
        {
            get { return GetLazyViewDataAs<PeopleDialogWindowData>(); }
        }

        public LiveValueProxy<Vector3> Follow
        {
            get { return follow; }
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            _.Confirm.Events.TrySubscribe(EventTriggerType.PointerClick, x =>
            {
                Finish(Data.ConfirmAction);
                this.Close(true);
            });
            this.Events.AddEvent(EVENT_CLOSE, x => Finish(Data.RejectAction));
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            uGUITools.SetText(_.DialogText, Data.DialogText);
            _.Confirm.Label.SetText(Data.ConfirmText);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            Vector3 position;
            if (follow.TryGetValue(out position))
                uGUITools.SetPosition(RectTransform, (Vector2)uGUITools.WorldToCanvasPosition(Canvas, position));
        }

        /// <summary>
        /// Each action runs once: both are cleared before it runs, so the close that follows a
        /// confirm rejects nothing.
        /// </summary>
        private void Finish(Action<IPeopleDialogWindow> action)
        {
            Data.ConfirmAction = Data.RejectAction = null;
            if (action != null)
                action(this);
        }

        public void OnBackTouched()
        {
            this.Close(true);
        }

        public class Linker : UILinksStore
        {
            public Text DialogText => GetComponentByObject<Text>("DIALOG_TEXT");
            public ButtonLinks Confirm => RequireLinks<ButtonLinks>("CONFIRM_BUTTON");
        }
    }
}
