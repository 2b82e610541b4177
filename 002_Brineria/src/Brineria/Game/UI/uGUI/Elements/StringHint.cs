/*
 * A hint element that shows a title and a description. Awake starts initialization, which requires
 * a TitleDescriptionHintView on the same object, and UpdateHint passes the text of a live
 * StringHintData value to that view.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class StringHint : uGUIElement, IVisibilitySwitch, IHint
    {
        protected TitleDescriptionHintView view;

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            view = gameObject.RequireComponent<TitleDescriptionHintView>();
            view.Initialize();
        }

        Canvas IHint.Canvas { get { return Canvas; } }
        RectTransform IHint.RectTransform { get { return RectTransform; } }

        public void UpdateHint(object data)
        {
            // Data that is not an ILiveValue of StringHintData leaves the hint unchanged.
            var liveValueEntity = data as ILiveValue<StringHintData>;
            if (liveValueEntity == null)
                return;

            var entity = liveValueEntity.Value;

            var title = entity.title;
            var desc = entity.description;

            view.UpdateData(title, desc);
        }
    }
}
