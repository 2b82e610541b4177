/*
 * Raises PropertyChanged on behalf of another object: it keeps its own subscriber list but passes
 * the wrapped proxy object as the event sender. An owner that cannot inherit ReactiveObject can
 * hold one of these, route its event through it, and call SetProperty or Notify from its setters.
 * Unlike ReactiveObject there is no mute counter, so every change is announced whenever there are
 * subscribers. Dispose drops both the proxy and the subscribers, after which Notify does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BRARIMEX.Reactive
{
    public sealed class ReactiveProxy : TinyDisposableObject, INotifyPropertyChanged
    {
        private object _proxy;

        private EventList<PropertyChangedEventHandler> _propertyEvents;

        /// <summary>
        /// A null proxy is rejected because it becomes the sender of every event.
        /// </summary>
        public ReactiveProxy(object proxy)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy", "Proxy object cannot be null!");
            }

            this._proxy = proxy;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyEvents += value; }
            remove { this._propertyEvents -= value; }
        }

        public object Proxy
        {
            get { return this._proxy; }
        }

        /// <summary>
        /// Passes String.Empty, which GetProperty maps to its shared empty-name args.
        /// </summary>
        public bool SetProperty<T>(ref T field, T value)
        {
            return SetProperty(ref field, value, String.Empty);
        }

        public bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;

            if (this._propertyEvents == null || this._propertyEvents.Count < 1)
            {
                return true;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this._propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this._proxy, args);
            }

            return true;
        }

        /// <summary>
        /// Both callbacks run only when the value differs; onValueChanging sees the old field and
        /// onValueChanged the new one, and both finish before any subscriber is notified. Example:
        /// with field 3 and value 5, it runs onValueChanging while the field is 3, assigns 5, runs
        /// onValueChanged, then notifies.
        /// </summary>
        public bool SetProperty<T>(ref T field, T value, string propertyName, Action onValueChanging, Action onValueChanged)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            if (onValueChanging != null)
            {
                onValueChanging();
            }

            field = value;

            if (onValueChanged != null)
            {
                onValueChanged();
            }

            if (this._propertyEvents == null || this._propertyEvents.Count < 1)
            {
                return true;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this._propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this._proxy, args);
            }

            return true;
        }

        public void Notify(string propertyName)
        {
            // _proxy is null only after Dispose, so this check stops notifications from a disposed
            // proxy.
            if (this._proxy == null)
            {
                return;
            }

            if (this._propertyEvents == null || this._propertyEvents.Count < 1)
            {
                return;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this._propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this._proxy, args);
            }
        }

        /// <summary>
        /// Works like Notify(string) but with a sender chosen by the caller, for example to report
        /// a change on another object to this proxy's subscribers.
        /// </summary>
        public void Notify(object proxy, string propertyName)
        {
            if (proxy == null)
            {
                return;
            }

            if (this._propertyEvents == null || this._propertyEvents.Count < 1)
            {
                return;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this._propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(proxy, args);
            }
        }

        /// <summary>
        /// Removes the subscribers but keeps the list, so later subscriptions reuse it; Dispose
        /// drops the list instead.
        /// </summary>
        public void ClearEvents()
        {
            if (this._propertyEvents != null)
            {
                this._propertyEvents.Clear();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this._proxy = null;

            if (this._propertyEvents != null)
            {
                this._propertyEvents.Clear();
                this._propertyEvents = null;
            }
        }
    }
}
