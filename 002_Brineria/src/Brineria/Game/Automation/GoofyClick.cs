using Brineria.Automation;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.Automation
{
    public class GoofyClick : UnitActionBase
    {
        protected override void Warmup(IAutomationActor actor)
        {
            if (buffer != null)
            {
                buffer.Clear();
            }
            if (root == null)
            {
                return;
            }
            if (buffer == null)
            {
                buffer = new List<object>();
            }
            root.transform.GetComponentsInChildren(typeof(IPointerClickHandler), true, buffer);
        }

        protected override int CheckExecution(IAutomationActor actor)
        {
            int result = base.CheckExecution(actor);
            if (result < 0)
            {
                return result;
            }
            if (root == null)
            {
                return Fail;
            }
            if (buffer.IsNullOrEmpty())
            {
                return (int)Status.DoNothing;
            }
            var candidate = buffer.Find(ActiveRectPredicate);
            if (candidate == null)
            {
                return (int)Status.Retry;
            }
            return 0;
        }

        protected override int DoExecute(IAutomationActor actor)
        {
            var candidate = buffer.GetRandom(ActiveRectPredicate);
            RectTransform rectTransform = (candidate as Component).TryRectTransform();
            if (rectTransform == null)
            {
                return Fail;
            }
            Rect screenRect = rectTransform.GetScreenRect();
            var screenPoint = screenRect.center;
#if UNITY_EDITOR
            Debug.Log(rectTransform + "\n" + screenPoint);
#endif
            Promises.PromiseHelpers.Tap(MouseAutomation.ClickAsync(screenPoint), Success)
                   .Fail(Failure);
            return 0;
        }

        private static bool ActiveRectPredicate(object o)
        {
            Component component = o as Component;
            if (component == null)
            {
                return false;
            }
            if (!component.TryGameObject().GetActive())
            {
                return false;
            }
            var transform = component.TryRectTransform();
            if (transform != null)
            {
                return true;
            }

            return false;
        }

        public GoofyClick UseRoot(GameObject value)
        {
            root = value;
            return this;
        }

        protected List<object> buffer;
        public GameObject root;
    }
}
