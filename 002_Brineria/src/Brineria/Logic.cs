/*
 * Binds a logic object to one subject at a time. Assigning Subject unsubscribes from the old
 * subject before the field changes and subscribes to the new one afterwards, and disposal
 * unsubscribes and drops the subject. Logic<T> casts the stored object to T and forwards to typed
 * hooks. LogicBox holds a list of logics and disposes each one when it is itself disposed.
 */
using System;

namespace Brineria
{
    public abstract class Logic : BRARIMEX.DisposableObject, ILogic
    {
        #region Fields
        
        
        private object _subject;
        
        
        #endregion
        
        
        public object Subject
        {
            get { return _subject; }
            set
            {
                // The comparison is by reference, so assigning the same instance again runs no
                // hooks.
                if (_subject == value) return;
                // OnValueChanging runs while _subject still holds the old value, which lets it
                // unsubscribe from that value; the field is assigned only inside the
                // OnValueChanged argument.
                OnValueChanging(value);
                OnValueChanged(_subject = value);
            }
        }
        
        
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, nothing is unsubscribed and the subject is kept.
            if (!disposing) return;
            if (_subject != null) Unsubsctibe(_subject);
            _subject = null;
        }
        
        
        
        protected virtual void OnValueChanged(object value)
        {
            if (value != null) Subscribe(value);
        }

        protected virtual void OnValueChanging(object value)
        {
            if (_subject != null) Unsubsctibe(_subject);
        }
        
        
        
        protected abstract void Subscribe(object obj);
        protected abstract void Unsubsctibe(object obj);
    }
    
    public abstract class Logic<T> : Logic, ILogic<T>
    {
        public new T Subject
        {
            // Casts on every read, so an object of another type stored through the base property
            // makes this getter throw.
            get { return (T)base.Subject; }
            set { base.Subject = value; }
        }
        
        
        
        protected sealed override void Subscribe(object obj)
        {
            Subscribe((T)obj);
        }
        
        protected sealed override void Unsubsctibe(object obj)
        {
            Unsubsctibe((T)obj);
        }
        
        
        
        protected new abstract void Subscribe(T obj);
        protected new abstract void Unsubsctibe(T obj);
    }
    
    
    
    public class LogicBox : BRARIMEX.DisposableObject, System.Collections.Generic.IEnumerable<ILogic>
    {
        public LogicBox()
        {
            Logics = new System.Collections.Generic.List<ILogic>();
        }
        
        public LogicBox(params ILogic[] logics)
        {
            Logics = new System.Collections.Generic.List<ILogic>(logics);
        }


#region Interfaces

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

#endregion

        public System.Collections.Generic.IList<ILogic> Logics { get; private set; }



        public void Add(ILogic logic)
        {
            Logics.Add(logic);
        }

        
        public System.Collections.Generic.IEnumerator<ILogic> GetEnumerator()
        {
            return Logics.GetEnumerator();
        }
        
        
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            // Each logic is disposed through TryDispose, and the list itself is kept.
            foreach (var current in Logics)
            {
                current.TryDispose();
            }
        }
    }
}
