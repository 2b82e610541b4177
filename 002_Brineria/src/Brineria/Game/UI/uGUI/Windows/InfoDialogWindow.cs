/*
 * Reusable modal dialog with a title, a description and up to three buttons: blue, orange and a
 * close cross. Callers fill it through chained setters, usually Clear, SetOwner, SetTexts,
 * SetButton and then Build. The setters only change stored data, and OnRepaint later copies that
 * data to the screen and shows just the buttons that were set. A click runs that button's handler,
 * if it has one, and then closes the window. The close handler empties the data and the owner
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brineria.Game.Controllers;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;

namespace Brineria.Game.UI.uGUI.Windows {
    public class InfoDialogWindow : uGUIWindow, IBackTouchReceiver {
        public struct ButtonData {
            public Action handler;
            public string label;
            public GameEntityCount resource;
        }

        public struct InfoDialogData {
            public string title;
            public string description;
            public Dictionary<ButtonType, ButtonData> buttons;
        }

        public readonly Links _ = new Links();

        /// <summary>
        /// Maps each ButtonType to its view. It holds only Blue, Orange and Close, so data for any
        /// other type cannot be shown.
        /// </summary>
        protected Dictionary<ButtonType, InfoButtonLinks> buttons = new Dictionary<ButtonType, InfoButtonLinks>();

        /// <summary>
        /// Content for the next repaint. Its button dictionary is created once and is only ever
        /// cleared, never replaced.
        /// </summary>
        protected InfoDialogData data = new InfoDialogData() {
            buttons = new Dictionary<ButtonType, ButtonData>()
        };

        protected object owner;

        protected override void OnInitialize() {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            buttons.Add(ButtonType.Blue, _.BlueButton);
            buttons.Add(ButtonType.Orange, _.OrangeButton);
            buttons.Add(ButtonType.Close, _.xButton);

            // Every click goes through TryExecuteHandler, so a button without a handler still
            // closes the dialog.
            _.BlueButton.SubscribeClick(() => { TryExecuteHandler(ButtonType.Blue); });
            _.OrangeButton.SubscribeClick(() => { TryExecuteHandler(ButtonType.Orange); });
            _.xButton.SubscribeClick(() => { TryExecuteHandler(ButtonType.Close); });

            Events.AddEvent(uGUIObject.EVENT_CLOSE, CloseHandler);
        }

        public bool HasOwner() {
            return owner != null;
        }

        /// <summary>
        /// True only when an owner is set and it is the very same object. A null value returns
        /// false, and so does an equal but distinct object.
        /// </summary>
        public bool HasOwner(object value) {
            return owner != null && ReferenceEquals(owner, value);
        }

        public InfoDialogWindow SetOwner(object value) {
            owner = value;
            return this;
        }

        /// <summary>
        /// Drops the texts, buttons and owner left by the previous user.
        /// </summary>
        public InfoDialogWindow Clear() {
            data.title = null;
            data.description = null;
            data.buttons.Clear();
            owner = null;
            return this;
        }

        public InfoDialogWindow SetTexts(string title, string description) {
            data.title = title;
            data.description = description;
            return this;
        }

        /// <summary>
        /// Adds the button only if that type has none yet. A repeated call for the same type is
        /// ignored, so the first label and handler win. The resource is left at its default.
        /// </summary>
        public InfoDialogWindow SetButton(ButtonType type, string label = null, Action handler = null) {
            if (!data.buttons.ContainsKey(type)) {
                data.buttons.Add(type, new ButtonData() { label = label, handler = handler });
            }

            return this;
        }

        /// <summary>
        /// Unlike the other overload, Dictionary.Add throws ArgumentException if this type already
        /// has a button, so call Clear first when reusing the dialog.
        /// </summary>
        public InfoDialogWindow SetButton(ButtonType type, ButtonData buttonInfo) {
            data.buttons.Add(type, buttonInfo);
            return this;
        }

        /// <summary>
        /// Ends the setter chain by marking the window dirty, so the stored data is applied in the
        /// next OnRepaint.
        /// </summary>
        public InfoDialogWindow Build() {
            SetDirty();
            return this;
        }

        protected override void OnRepaint() {
            base.OnRepaint();
            _.TitleText.SetText(data.title);
            _.DescriptionText.SetText(data.description);

            // Hide all three buttons first, then show only those present in data, so buttons from
            // an earlier use do not linger.
            foreach (var btn in buttons.Values) {
                if (btn != null)
                    btn.GameObject.SetActive(false);
            }

            foreach (var btnType in data.buttons) {
                // Throws KeyNotFoundException if data holds a ButtonType other than Blue, Orange
                // or Close.
                var btnData = buttons[btnType.Key];
                btnData.GameObject.SetActive(true);
                btnData.Label.SetText(btnType.Value.label);

                if (btnData.Resource!=null) {
                    var entity = btnType.Value.resource;
                    // The cost badge is shown only for a resource that is neither empty nor void,
                    // and only in that case is it filled.
                    var enoughResource = !entity.IsEmpty && !entity.IsVoid;
                    btnData.Resource.SetVisible(enoughResource);
                        if(enoughResource) 
                        btnData.Resource.SetData(entity);
                }
            }
        }

        private void TryExecuteHandler(ButtonType type) {
            ButtonData buttonData;
            // The handler runs before the window closes, so it still sees this dialog's data.
            // Close follows whether or not a handler exists.
            if (data.buttons.TryGetValue(type, out buttonData) && buttonData.handler != null)
                buttonData.handler();

            this.Close();
        }

        private void CloseHandler(uGUIObject obj) {
            foreach (var btnLink in buttons.Values) {
                if (btnLink.Resource != null)
                    btnLink.Resource.ReleaseResources();
            }

            // Same reset as Clear, so the dialog starts empty for the next caller.
            data.title = null;
            data.description = null;
            data.buttons.Clear();
            owner = null;
        }

        public void ShowBackground(bool show) {
            var background = _.Background;
            if (background != null) {
                background.SetActive(show);
            }
        }

        /// <summary>
        /// Back acts like the close cross, but only when that button is active. OnRepaint activates
        /// it only if a Close button was set.
        /// </summary>
        public void OnBackTouched() {
            if (_.xButton.GameObject.activeSelf)
                _.xButton.Events.Execute(EventTriggerType.PointerClick);
        }

        public class Links : UILinksStore {
            public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
            public IUIText DescriptionText { get { return RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc); } }
            public InfoButtonLinks BlueButton { get { return RequireLinks<InfoButtonLinks>("blue-button"); } }
            public InfoButtonLinks OrangeButton { get { return RequireLinks<InfoButtonLinks>("orange-button"); } }
            public InfoButtonLinks xButton { get { return RequireLinks<InfoButtonLinks>("x-button"); } }
            public GameObject Background { get { return this["background"]; } }
        }
    }

    public class InfoButtonLinks : AnimatedButton {
        public Brineria.Game.UI.uGUI.Elements.GameEntityCountItemView Resource { get { return RequireView<Brineria.Game.UI.uGUI.Elements.GameEntityCountItemView>("resource"); } }
    }
}
