using System.Collections.Generic;
using BRARIMEX;

namespace Brineria
{
    /// <summary>
    /// This object tracks the scopes in which it currently holds focus. The list is changed only by
    /// the focus callbacks below, never directly by Focus, Blur or Detach.
    /// </summary>
    public class FocusObject : DisposableObject, IFocusRule, IFocusAware, IFocusReceiver, IFocusTransferReceiver, ICanFocus
    {
        protected FocusScope defaultScope;
        /// <summary>
        /// This is null until the first focus callback. IsFocused and the loops treat null as no
        /// scopes.
        /// </summary>
        protected List<FocusScope> scopes;
        protected bool focusable = true;

        public FocusObject() { }

        /// <summary>
        /// The explicit interface members forward to protected virtuals. Subclasses can then
        /// override the handlers without making them public.
        /// </summary>
        void IFocusAware.WillGetFocus(FocusScope scope) { this.WillGetFocus(scope); }
        void IFocusReceiver.GotFocus(FocusScope scope) { this.GotFocus(scope); }
        void IFocusReceiver.LostFocus(FocusScope scope) { this.LostFocus(scope); }
        void IFocusTransferReceiver.TransferScope(FocusScope activeScope, FocusScope nextScope) { this.TransferScope(activeScope, nextScope); }

        public FocusScope DefaultScope
        {
            get { return defaultScope; }
            set { defaultScope = value; }
        }

        public bool Focusable
        {
            get { return focusable; }
            set { focusable = value; }
        }

        public bool IsFocused
        {
            get { return (scopes != null && scopes.Count > 0); }
        }

        /// <summary>
        /// This returns the live list, not a copy, and null before the object has ever had focus.
        /// </summary>
        public IEnumerable<FocusScope> GetScopes()
        {
            return scopes;
        }

        #region Focus

        public bool HasFocusOfAny()
        {
            if (scopes == null) { return false; }
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (HasFocusOf(scopes[i])) { return true; }
            }

            return false;
        }

        public bool HasFocusOfDefault()
        {
            return HasFocusOf(defaultScope);
        }

        /// <summary>
        /// Determine whether or not this object has focus.
        /// </summary>
        public bool HasFocusOf(FocusScope scope)
        {
            // This is a reference comparison with the scope's active focus. A null scope gives
            // false.
            return (scope != null && scope.ActiveFocus == this);
        }

        /// <summary>
        /// Focus this object.
        /// </summary>
        public bool Focus()
        {
            return Focus(defaultScope, false);
        }

        /// <summary>
        /// Focus this object.
        /// </summary>
        public bool Focus(bool force)
        {
            return Focus(defaultScope, force);
        }

        /// <summary>
        /// Focus this object.
        /// </summary>
        public bool Focus(FocusScope scope, bool force = false)
        {
            return (scope != null && scope.Focus(this, force));
        }

        /// <summary>
        /// Focus this object.
        /// </summary>
        public bool Focus(FocusScope scope, object focusReason)
        {
            return (scope != null && scope.Focus(this, focusReason));
        }

        /// <summary>
        /// Attach this object to a key within the default scope.
        /// </summary>
        public bool Attach(string key)
        {
            return (defaultScope != null && defaultScope.Attach(key, this));
        }

        /// <summary>
        /// Attach this object to a key within the specified scope.
        /// </summary>
        public bool Attach(string key, FocusScope scope)
        {
            return (scope != null && scope.Attach(key, this));
        }

        /// <summary>
        /// Detaches this object to a key within the default scope.
        /// </summary>
        public bool Detach(string key)
        {
            // This removes whatever is attached to key in the default scope, which need not be
            // this object.
            return (defaultScope != null && defaultScope.Detach(key));
        }

        /// <summary>
        /// Detach this object from a default scope.
        /// </summary>
        public bool Detach()
        {
            return (defaultScope != null && defaultScope.Detach(this));
        }

        /// <summary>
        /// Detach this object from the scope it belongs too.
        /// </summary>
        public bool Detach(FocusScope scope)
        {
            return (scope != null && scope.Detach(this));
        }

        /// <summary>
        /// Detach this object from scope that its attached to by the specified key.
        /// </summary>
        public bool Detach(string key, FocusScope scope)
        {
            return (scope != null && scope.Detach(key));
        }

        /// <summary>
        /// Detach this object from all focus scopes that it is currently attached to.
        /// </summary>
        public void DetachAll()
        {
            if (scopes == null) { return; }
            // The loop walks from the end, so if a call removes the current entry from scopes, the
            // entries still to visit do not shift.
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                this.Detach(scopes[i]);
            }
        }

        //--< Blur methods >----------

        /// <summary>
        /// Blur this object.
        /// </summary>
        public bool Blur()
        {
            return Blur(defaultScope, false);
        }

        /// <summary>
        /// Blur this object.
        /// </summary>
        public bool Blur(bool force)
        {
            return Blur(defaultScope, force);
        }

        /// <summary>
        /// Blur this object.
        /// </summary>
        public bool Blur(FocusScope scope, bool force = false)
        {
            if (scope == null) { return false; }

            // Only the active focus blurs the scope. Otherwise this object is simply detached from
            // it, so Blur still removes a non-focused object from the scope.
            if (scope.ActiveFocus == this)
            {
                return scope.Blur(force);
            }

            return scope.Detach(this);
        }

        /// <summary>
        /// Blur this object.
        /// </summary>
        public bool Blur(FocusScope scope, object blurReason)
        {
            if (scope == null) { return false; }

            if (scope.ActiveFocus == this)
            {
                return scope.Blur(blurReason);
            }

            return scope.Detach(this);
        }

        /// <summary>
        /// Blur this object from all focus scopes.
        /// </summary>
        public void BlurAll(object blurReason)
        {
            if (scopes == null) { return; }
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                this.Blur(scopes[i], blurReason);
            }
        }

        /// <summary>
        /// Blur this object from all focus scopes.
        /// </summary>
        public void BlurAll(bool force = false)
        {
            if (scopes == null) { return; }
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                this.Blur(scopes[i], force);
            }
        }

        #endregion Focus

        public virtual bool CanGetFocus(FocusScope scope)
        {
            // By default, focus is refused only through Focusable. Overrides can add per-scope
            // conditions.
            return this.Focusable;
        }

        public virtual bool CanLoseFocus(FocusScope scope, object other)
        {
            return true;
        }

        protected virtual void WillGetFocus(FocusScope scope)
        {

        }

        protected virtual void GotFocus(FocusScope scope)
        {
            if (scopes == null) { scopes = new List<FocusScope>(); }
            // The scope is appended even if it is already in the list.
            scopes.Add(scope);
        }

        protected virtual void LostFocus(FocusScope scope)
        {
            // List.Remove drops only the first matching entry.
            if (scopes != null) { scopes.Remove(scope); }
        }

        protected virtual void TransferScope(FocusScope activeScope, FocusScope nextScope)
        {
            // When activeScope is listed, nextScope takes its place at the same index. Otherwise
            // nextScope is appended. Only a null list skips a null nextScope. An empty list takes
            // it as it is.
            if (scopes == null)
            {
                if (nextScope != null)
                {
                    scopes = new List<FocusScope>() { nextScope };
                }
            }
            else if (scopes.Count < 1)
            {
                scopes.Add(nextScope);
            }
            else
            {
                var index = scopes.IndexOf(activeScope);
                if (index > -1)
                {
                    scopes[index] = nextScope;
                }
                else
                {
                    scopes.Add(nextScope);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing blurs this object from every scope it is listed in, with force, so that no
            // scope holds it as focus afterwards.
            base.Dispose(disposing);
            if (disposing)
            {
                this.BlurAll(true);
            }
        }
    }
}
