using Brineria.Automation;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.Automation
{
    public class ConcreteButtonClick : UnitActionBase
    {
        public GameObject button;

        protected override int DoExecute(IAutomationActor actor)
        {
            RectTransform rectTransform = button.TryRectTransform();
            if (rectTransform == null)
            {
                return Fail;
            }

            Rect screenRect = rectTransform.GetScreenRect();
            var screenPoint = screenRect.center;
#if UNITY_EDITOR
            Debug.Log(rectTransform + "\n" + screenPoint);
#endif
            Promise.Catch(Promise.Tap(MouseAutomation.ClickAsync(screenPoint), Success), Failure);
            return 0;
        }
        public ConcreteButtonClick UseButton(GameObject value)
        {
            button = value;
            return this;
        }
    }
}
