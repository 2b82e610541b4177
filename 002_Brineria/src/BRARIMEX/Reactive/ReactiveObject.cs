/*
 * Base class that raises PropertyChanged for its own property setters and can suppress those
 * events for a scope. Subclass setters call SetProperty, which assigns the field and, when the
 * value changed, notifies each subscriber in propertyEvents unless the mute counter is above zero.
 * MuteReactiveEvents returns a pooled token that increments the counter and decrements it on
 * Dispose. Mutes therefore nest, and events resume only after every token is disposed. Changes
 * made while muted are not announced later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BRARIMEX.Collections;

namespace BRARIMEX.Reactive
{
    public class ReactiveObject : TinyNotifyDisposableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Disposable token tied to one ReactiveObject at a time. While _instance is set, the token
        /// holds one unit of its owner's _mute count.
        /// </summary>
        private sealed class PropertyEventsMute : IDisposable
        {
            private ReactiveObject _instance;

            private static readonly DynamicArray<PropertyEventsMute> pool = new DynamicArray<PropertyEventsMute>();
            private static readonly Func<object, PropertyEventsMute> factory = x => new PropertyEventsMute(x as ReactiveObject);

            private PropertyEventsMute(ReactiveObject instnace)
            {
                this._instance = instnace;
                // Runs only when the pool had no token, so a fresh token is counted once here and
                // Get skips its own increment.
                this._instance._mute++;
            }

            public static PropertyEventsMute Get(ReactiveObject instnace)
            {
                // A pooled token is given its new owner here; only a fresh token runs the
                // constructor.
                PropertyEventsMute mute = pool.PopObject(factory, instnace);
                if (mute._instance == null)
                {
                    mute._instance = instnace;
                    mute._instance._mute++;
                }

                return mute;
            }

            public void Dispose()
            {
                // A second Dispose finds _instance null and does nothing, so the count is never
                // decremented twice and the token is pooled once.
                if (this._instance == null)
                {
                    return;
                }

                this._instance._mute--;
                this._instance = null;

                // The token goes back to the shared pool only after its owner is cleared, which is
                // what Get checks to recognise a recycled token.
                pool.Add(this);
            }

            ~PropertyEventsMute()
            {
                // Covers a token that was dropped without Dispose, so the owner's mute count still
                // goes back down.
                if (this._instance == null)
                {
                    return;
                }

                this._instance._mute--;
                this._instance = null;
            }
        }

        /// <summary>
        /// Counts live mute tokens; any value above zero blocks all four notifying methods.
        /// </summary>
        private uint _mute;
        protected EventList<PropertyChangedEventHandler> propertyEvents;

        public ReactiveObject()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyEvents += value; }
            remove { this.propertyEvents -= value; }
        }

        public bool HasReactiveMute
        {
            get { return this._mute != 0u; }
        }

        public IDisposable MuteReactiveEvents()
        {
            return PropertyEventsMute.Get(this);
        }

        /// <summary>
        /// Returns true whenever the value changed, even when no event went out because of muting
        /// or a lack of subscribers. This overload sends the empty property name, which
        /// INotifyPropertyChanged listeners take to mean that all properties changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;

            // The field is already written, so a muted setter still updates state; only the
            // notification is dropped.
            if (this._mute > 0u)
            {
                return true;
            }

            if (this.propertyEvents == null || this.propertyEvents.Count < 1)
            {
                return true;
            }

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this.propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this, ReactiveDomain.EmptyProperty);
            }

            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;

            if (this._mute > 0u)
            {
                return true;
            }

            if (this.propertyEvents == null || this.propertyEvents.Count < 1)
            {
                return true;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this.propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this, args);
            }

            return true;
        }

        /// <summary>
        /// Raises an event without assigning a field, for example for a computed property whose
        /// inputs changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._mute > 0u)
            {
                return;
            }

            if (this.propertyEvents == null || this.propertyEvents.Count < 1)
            {
                return;
            }

            PropertyChangedEventArgs args = ReactiveDomain.GetProperty(propertyName);

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this.propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this, args);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs property)
        {
            if (this._mute > 0u)
            {
                return;
            }

            if (this.propertyEvents == null || this.propertyEvents.Count < 1)
            {
                return;
            }

            EventList<PropertyChangedEventHandler>.InvokeEnumerator enumerator = this.propertyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.current(this, property);
            }
        }

        /// <summary>
        /// After this runs, SetProperty still assigns fields but finds no subscriber list and
        /// raises nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }

            if (this.propertyEvents == null)
            {
                return;
            }

            this.propertyEvents.Clear();
            this.propertyEvents = null;
        }
    }
}
