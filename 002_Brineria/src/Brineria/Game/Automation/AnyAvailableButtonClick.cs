using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.Game;
using Brineria.Automation;

namespace Brineria.Game.Automation
{
    public class AnyAvailableButtonClick : UnitActionBase
    {
        public bool onlyActive = true;
        public bool onlyVisible = true;

        public IEnumerable<GameObject> buttons;

        protected override int CheckExecution(IAutomationActor actor)
        {
            int result = base.CheckExecution(actor);
            if (result < 0)
            {
                return result;
            }
            if (buttons == null)
            {
                return -2;
            }
            var next = GetNextButton();
            if (next == null)
            {
                return (int)Status.DoNothing;
            }
            return 0;
        }

        public GameObject GetNextButton()
        {
            if (buttons == null)
            {
                return null;
            }

            foreach (GameObject instance in buttons)
            {
                if (onlyActive && !instance.GetActive())
                {
                    continue;
                }
                if (onlyVisible)
                {
                    var group = instance.TryTransform().GetComponentInParent(typeof(CanvasGroup), false) as CanvasGroup;
                    if (group != null && group.alpha <= 0)
                    {
                        continue;
                    }
                    var render = instance.GetComponentQuick(typeof(CanvasRenderer)) as CanvasRenderer;
                    if (render != null && render.GetAlpha() <= 0)
                    {
                        continue;
                    }
                }

                return instance;
            }

            return null;
        }

        protected override int DoExecute(IAutomationActor actor)
        {
            RectTransform rectTransform = GetNextButton().TryRectTransform();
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

        public AnyAvailableButtonClick UseButtons(IEnumerable<GameObject> value)
        {
            buttons = value;
            return this;
        }
    }
}
