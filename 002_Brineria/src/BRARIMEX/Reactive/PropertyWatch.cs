/*
 * Calls an action when a named property changes on a subject object, subscribing to the subject's
 * PropertyChanged event when the subject implements INotifyPropertyChanged. The constructor picks
 * one listener: either a filter that forwards only events whose name equals the watched property,
 * or, when that name is null or empty, the action itself so every event passes. SetSubject moves
 * that same listener from the old subject to the new one. Refresh, SetSubject and autoRefresh push
 * a made-up event for the property through the listener so the action can read the current value.
 * Dispose unsubscribes and drops every reference.
 */
using System;
using System.ComponentModel;

namespace BRARIMEX.Reactive
{
    public sealed class PropertyWatch : TinyDisposableObject
    {
        private object _subject;
        private PropertyChangedEventHandler _action;
        /// <summary>
        /// Holds either OnSubjectPropertyUpdate or _action itself. The same instance is used for +=
        /// and -=, so unsubscribing matches the earlier subscription.
        /// </summary>
        private PropertyChangedEventHandler _onSubjectPropertyUpdate;
        public readonly string property;

        public PropertyWatch(string propertyName, object subject, bool autoRefresh, PropertyChangedEventHandler action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            this._action = action;
            this._subject = subject;
            this.property = propertyName;

            // property must be assigned before this call, because GetSubjectListener reads it to
            // choose between the filter and the raw action.
            this._onSubjectPropertyUpdate = GetSubjectListener();

            INotifyPropertyChanged target = this._subject as INotifyPropertyChanged;
            if (target != null)
            {
                target.PropertyChanged += this._onSubjectPropertyUpdate;
            }

            // Only a non-null subject is needed here, not an INotifyPropertyChanged one, so a
            // plain object still gets one initial call.
            if (autoRefresh && this._subject != null)
            {
                this._onSubjectPropertyUpdate(this._subject, ReactiveDomain.GetProperty(this.property));
            }
        }

        public object Subject
        {
            get { return this._subject; }
            set { SetSubject(value); }
        }

        /// <summary>
        /// Returns false when the same reference is set again. A null or non-notifying subject is
        /// stored and returns true with no refresh, even when refresh is true.
        /// </summary>
        public bool SetSubject(object value, bool refresh = true)
        {
            if (this._subject == value)
            {
                return false;
            }

            INotifyPropertyChanged target = this._subject as INotifyPropertyChanged;
            if (target != null)
            {
                target.PropertyChanged -= this._onSubjectPropertyUpdate;
            }

            this._subject = value;

            target = value as INotifyPropertyChanged;
            if (target == null)
            {
                return true;
            }

            target.PropertyChanged += this._onSubjectPropertyUpdate;
            if (refresh)
            {
                this._onSubjectPropertyUpdate(this._subject, ReactiveDomain.GetProperty(this.property));
            }

            return true;
        }

        public void Refresh()
        {
            if (this._subject == null)
            {
                return;
            }

            this._onSubjectPropertyUpdate(this._subject, ReactiveDomain.GetProperty(this.property));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }

            INotifyPropertyChanged target = this._subject as INotifyPropertyChanged;
            if (target != null)
            {
                target.PropertyChanged -= this._onSubjectPropertyUpdate;
            }

            this._action = null;
            this._subject = null;
            this._onSubjectPropertyUpdate = null;
        }

        private void OnSubjectPropertyUpdate(object x, PropertyChangedEventArgs e)
        {
            // The made-up events come from ReactiveDomain.GetProperty(property), whose name equals
            // property, so Refresh passes this check.
            if (this.property.Equals(e.PropertyName))
            {
                this._action(x, e);
            }
        }

        private PropertyChangedEventHandler GetSubjectListener()
        {
            if (String.IsNullOrEmpty(this.property))
            {
                return this._action;
            }

            return this.OnSubjectPropertyUpdate;
        }
    }
}
