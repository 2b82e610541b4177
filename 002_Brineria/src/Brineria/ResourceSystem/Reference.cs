/*
 * Subscriber side of the resource system: a Reference watches one active resource, copies its
 * status on each notification and calls OnReferenceUpdate so that subclasses can react. Persistent
 * offers success, error and always callbacks, and Promise also detaches after its first update.
 * Factory methods build references that do nothing or that run a single callback. As an
 * IEnumerator, MoveNext stays true while the status is Void, so a loop such as a Unity coroutine
 * keeps going until the resource settles.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Brineria.ResourceSystem
{
    public abstract class Reference :
        Resource,
        IEnumerator,
        IReference<IResourceInfo>,
        IReference
    {
        protected abstract void OnReferenceUpdate();


        /// <summary>
        /// Runs the Persistent callbacks and then unsubscribes from the active resource, so later
        /// changes no longer reach it.
        /// </summary>
        public class Promise : Persistent
        {
            protected override void OnReferenceUpdate()
            {
                base.OnReferenceUpdate();
                if (active != null)
                {
                    active.Unsubscribe(this);
                    active = null;
                }
            }
        }


        public class Persistent : Reference
        {
            /// <summary>
            /// When set, the callbacks are cleared after the first Success or Error, so they fire
            /// only once. Void and Dispose updates leave them in place.
            /// </summary>
            public bool once;

            public Action<Reference> success;
            public Action<Reference> error;
            public Action<Reference> always;

            /// <summary>
            /// A Void update calls only always, and Dispose calls nothing. The Dispose status
            /// arrives only from Reference.Dispose, because Notify turns a disposed source into
            /// Error.
            /// </summary>
            protected override void OnReferenceUpdate()
            {
                switch (status)
                {
                    case ResourceStatus.Void:
                        if (always != null) always.Invoke(this);
                        return;

                    case ResourceStatus.Success:
                        if (success != null) success.Invoke(this);
                        if (always != null) always.Invoke(this);
                        break;

                    case ResourceStatus.Error:
                        if (error != null) error.Invoke(this);
                        if (always != null) always.Invoke(this);
                        break;

                    case ResourceStatus.Dispose:
                        return;
                }

                if (once)
                    success = error = always = null;
            }


            protected override void Dispose(bool dispose)
            {
                base.Dispose(dispose);
                success = error = always = null;
            }
        }

        /// <summary>
        /// Placeholder subscriber that ignores notifications. Its ToString gives the name it was
        /// given, or a label built from the identity hash.
        /// </summary>
        private sealed class DummyReference : IReference<IResourceInfo>, IReference
        {
            private readonly string _name;

            public DummyReference(string name = null) { _name = name; }


            public void Notify(IResourceInfo source)
            {

            }


            public override string ToString()
            {
                return _name ?? "Dummy #" + RuntimeHelpers.GetHashCode(this);
            }
        }


        private sealed class EmptyReference : Reference
        {
            protected override void OnReferenceUpdate()
            {

            }
        }

        private sealed class Anonymous : Reference
        {
            private readonly Action<Reference> _always;


            public Anonymous(Action<Reference> always) { _always = always; }


            protected override void OnReferenceUpdate() { _always(this); }
        }


        protected IResourceInfo active;
        protected ResourceStatus status;


        protected Reference()
        {

        }

        /// <summary>
        /// Returns true while the status is Void, so iteration continues until a result or an error
        /// arrives.
        /// </summary>
        bool IEnumerator.MoveNext() { return status == ResourceStatus.Void; }


        void IEnumerator.Reset()
        {

        }


        object IEnumerator.Current { get { return null; } }


        public static Reference Create(Action<Reference> always)
        {
            return
                always == null ? (Reference)new EmptyReference() :
                new Anonymous(always);
        }


        public static Reference CreateEmpty()
        {
            return new EmptyReference();
        }


        public static IReference CreateDummy(string name = null)
        {
            return new DummyReference(name);
        }


        public ResourceStatus Status { get { return status; } }


        public IResourceInfo Active
        {
            get { return active; }
            set { SetActive(value); }
        }


        public override object AsObject() { return active?.AsObject(); }


        /// <summary>
        /// A disposed source reaches the subclass as Error, and the reference is dropped without
        /// calling Unsubscribe.
        /// </summary>
        public void Notify(IResourceInfo source)
        {
            status = source.Status;

            switch (status)
            {
                case ResourceStatus.Dispose:
                    status = ResourceStatus.Error;
                    active = null;
                    break;
            }

            OnReferenceUpdate();
        }


        /// <summary>
        /// Unsubscribes from the previous resource and resets the status to Void. A null value
        /// triggers an update at once. A non-null value is subscribed, and Subscribe notifies
        /// immediately, which runs OnReferenceUpdate with the new status. Returns false only when
        /// the value is unchanged.
        /// </summary>
        public bool SetActive(IResourceInfo value)
        {
            if (active == value) return false;

            if (active != null)
            {
                status = ResourceStatus.Void;
                active.Unsubscribe(this);
                active = null;
            }

            if (value == null)
            {
                OnReferenceUpdate();
                return true;
            }

            active = value;
            active.Subscribe(this);
            return true;
        }


        /// <summary>
        /// Does nothing when no resource is active. Otherwise the subclass sees a Dispose status
        /// after the reference detaches.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            if (active == null) return;

            status = ResourceStatus.Dispose;
            active.Unsubscribe(this);
            active = null;


            OnReferenceUpdate();
        }
    }
}
