using System;
using BRARIMEX;
using UnityEngine;

namespace Brineria
{
    public class FocusRemote : FocusObject, IFocusProxy
    {
        protected object focusElement;
        protected Action<FocusScope> onGotFocus;
        protected Action<FocusScope> onWillGetFocus;
        protected Action<FocusScope> onLostFocus;
        protected Func<FocusScope, bool> onCanGetFocus;
        protected Func<FocusScope, object, bool> onCanLoseFocus;

        /// <summary>
        /// Unlike FocusProxy, a null remote is accepted; ToString then falls back to the base text.
        /// </summary>
        public FocusRemote(object remote)
        {
            focusElement = remote;
        }

        public object FocusElement { get { return focusElement; } }
        public Action<FocusScope> OnWillGetFocus {
            get { return onWillGetFocus; } set { onWillGetFocus = value; }
        }
        public Action<FocusScope> OnGotFocus {
            get { return onGotFocus; } set { onGotFocus = value; }
        }
        public Action<FocusScope> OnLostFocus {
            get { return onLostFocus; } set { onLostFocus = value; }
        }

        public Func<FocusScope, bool> OnCanGetFocus {
            get { return onCanGetFocus; } set { onCanGetFocus = value; }
        }
        public Func<FocusScope, object, bool> OnCanLoseFocus {
            get { return onCanLoseFocus; } set { onCanLoseFocus = value; }
        }



        public override bool CanGetFocus(FocusScope scope)
        {
            if (!base.CanGetFocus(scope)) { return false; }
            // An unassigned predicate allows the change, so a fresh FocusRemote accepts focus
            // whenever the base does.
            if (onCanGetFocus == null) { return true; }
            return onCanGetFocus(scope);
        }

        public override bool CanLoseFocus(FocusScope scope, object other)
        {
            if (!base.CanLoseFocus(scope, other)) { return false; }
            if (onCanLoseFocus == null) { return true; }
            return onCanLoseFocus(scope, other);
        }

        protected override void WillGetFocus(FocusScope scope)
        {
            base.WillGetFocus(scope);
            if (onWillGetFocus != null) { onWillGetFocus(scope); }
        }

        protected override void GotFocus(FocusScope scope)
        {
            base.GotFocus(scope);
            if (onGotFocus != null) { onGotFocus(scope); }
        }

        protected override void LostFocus(FocusScope scope)
        {
            base.LostFocus(scope);
            if (onLostFocus != null) { onLostFocus(scope); }
        }



        /// <summary>
        /// Shows the remote's own text, so FocusScope.ToString, which prints its active object,
        /// names the real element.
        /// </summary>
        public override string ToString()
        {
            return (focusElement != null)
                ? focusElement.ToString()
                : base.ToString();
        }
    }
}
