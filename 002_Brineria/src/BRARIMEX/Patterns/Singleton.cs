using System;

namespace BRARIMEX.Patterns
{

    /// <summary>
    /// Return single instnace for T type or inherited type
    /// </summary>
    /// <typeparam name="T">Type to be singleton</typeparam>
    public abstract class Singleton<T>
    {
        protected static T instnace;
        protected static Func<T> factory;

        protected Singleton()
        { }

        /// <summary>
        /// Use Singleton.Factory or default ctor to create instance
        /// </summary>
        public static T Instance
        {
            // Lazily created and not thread-safe. Concurrent first reads may create more than one
            // instance.
            get
            {
                // A factory that returns null makes every read try to create again.
                if (!HasValue) instnace = CreateObject(); return instnace;
            }
        }

        /// <summary>
        /// Is has or not been initialized yet
        /// </summary>
        public static bool HasValue
        {
            get
            {
                return instnace != null;
            }
        }

        /// <summary>
        /// Factory to create instnace
        /// </summary>
        public static Func<T> Factory
        {
            get
            {
                return factory;
            }
            set
            {
                factory = value;
            }
        }

        /// <summary>
        /// Uses the factory when one is set, else the parameterless constructor, which throws if T
        /// has none.
        /// </summary>
        protected static T CreateObject()
        {
            return factory != null ? factory() : Activator.CreateInstance<T>();
        }

    }

}
