using System;

namespace BRARIMEX.Patterns
{

    /// <summary>
    /// return single instnace for T type or inherited type;
    /// </summary>
    /// <typeparam name="T">Type to be singleton</typeparam>
    public abstract class MonoState<T> : MonoState, IHaveMonoState<T>
    {

        protected static T monoObject;

        protected abstract T CreateObject();

        protected MonoState()
        {
        }

        T IHaveMonoState<T>.Mono
        {
            get { return (T)(object)this; }
        }

        public static T MonoObject
        {
            get
            {
                //  if already initialized
                if (monoObject != null) return monoObject;

                //  has no access to base object
                if (!typeof(IHaveMonoState<T>).IsAssignableFrom(typeof(T)))
                    throw new Exception(string.Format(
                        "Cant resolve mono-state by default: type {0} does not implement {1} interface!", typeof(T), typeof(IHaveMonoState<T>)));

                //  use base instance or create new
                IHaveMonoState<T> mono = Singleton<T>.HasValue ? (Singleton<T>.Instance as IHaveMonoState<T>) : (Activator.CreateInstance<T>() as IHaveMonoState<T>);
                if (mono == null) throw new Exception(string.Format("Unknown exception while object initialization!")); else return monoObject = mono.Mono;
            }
            set
            {
                monoObject = value;
            }
        }

        /// <summary>
        /// Return or create Mono object from source *type U. <para>*type U - source type for Mono object.</para>
        /// </summary>
        public static T GetOrCreate<U>()
            where U : IHaveMonoState<T>, T, new()
        {
            if (monoObject != null) return monoObject;
            // For a class U, default is null, so a new U is built. For a struct U, default is used
            // as it is.
            U source = default(U);
            return monoObject = (source != null ? source : new U()).Mono;
        }

        public static implicit operator T(MonoState<T> monoState)
        {
            // Calls CreateObject only when no shared object exists yet.
            if (monoState == null) throw new ArgumentNullException("monoState"); return monoObject == null ? (monoObject = monoState.CreateObject()) : monoObject;
        }

        /// <summary>
        /// Return auto-cast from value result.
        /// </summary>
        /// <param name="value">Value of mono object.</param>
        public static explicit operator MonoState<T>(T value)
        {
            T obj = value;
            // Also replaces the shared object, as a side effect of the conversion.
            MonoObject = obj;
            return new ValueMonoState<T>(obj);
        }

    }

    public abstract class MonoState
    {

        protected MonoState()
        {
        }

        protected sealed class ValueMonoState<T> : MonoState<T>
        {

            private readonly T _sourceValue;

            public ValueMonoState(T sourceValue)
            {
                _sourceValue = sourceValue;
            }

            protected override T CreateObject()
            {
                return _sourceValue;
            }
        }

        protected sealed class FactoryMonoState<T> : MonoState<T>
        {

            private readonly Func<T> _factory;

            public FactoryMonoState(Func<T> factory)
            {
                _factory = factory;
            }

            protected override T CreateObject()
            {
                return _factory.Invoke();
            }
        }

    }

}
