/*
 * Keeps every UI window in a dictionary keyed by its integer ID and answers lookups by ID, name,
 * type, predicate or generic type by scanning the values. A process-wide instance is built lazily
 * by Mono. A nested WindowCache remembers the results of generic-type lookups so that repeated
 * queries skip the scan. Remove and Clear evict from the cache first and then from the dictionary.
 * Most lookups return the first match in dictionary enumeration order, or null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.UI
{
    public class WindowRegistry
    {
        /// <summary>
        /// Backing field for Mono; it stays null until that property is first read.
        /// </summary>
        static WindowRegistry _mono;


        //

        protected LazyDictionaryAccess<int, IUIWindow> windows;

        /// <summary>
        /// Holds a reference back to this registry, and falls back to its scans on a miss.
        /// </summary>
        protected WindowCache cache;


        //

        public WindowRegistry()
        {
            this.windows = new Dictionary<int, IUIWindow>();

            this.cache = new WindowCache(this);
        }


        //

        public static WindowRegistry Mono
        {
            // The ?? assignment builds the instance on the first read and returns the same one on
            // every later read.
            get { return _mono ?? (_mono = new WindowRegistry()); }
        }


        //

        public Dictionary<int, IUIWindow> Windows
        {
            get { return this.windows; }
        }

        public WindowCache Cache
        {
            get { return this.cache; }
        }


        //

        public bool Add(IUIWindow window)
        {
            // A window whose ID is already present is refused and the first one stays; a null
            // window fails here when ID is read.
            if (this.windows.dictionary.ContainsKey(window.ID)) return false;

            this.windows.dictionary.Add(window.ID, window);

            return true;
        }

        public bool Remove(IUIWindow window)
        {
            // The cache entry goes first, keyed by the window's runtime type; the return value
            // comes only from the dictionary removal, so a window unknown by ID gives false.
            this.cache.Remove(window);

            return this.windows.dictionary.Remove(window.ID);
        }

        public void Clear()
        {
            this.cache.Clear();

            this.windows.dictionary.Clear();
        }


        //

        public IUIWindow GetWindow(int identity)
        {
            // TryGetValue leaves window null on a miss, so an unknown ID returns null instead of
            // throwing.
            this.windows.dictionary.TryGetValue(identity, out IUIWindow window);

            return window;
        }

        public IUIWindow GetWindow(string name)
        {
            // Null or empty names throw; matching ignores case under ordinal rules, so "Inventory"
            // finds a window named "INVENTORY".
            if (String.IsNullOrEmpty(name)) throw new ArgumentException("Name is an empty string!", nameof(name));

            foreach (var window in this.windows.values)
                if (String.Equals(name, window.Name, StringComparison.OrdinalIgnoreCase)) return window;

            return null;
        }

        public IUIWindow GetWindow(Type type)
        {
            // The test runs from the argument toward the window's type, so it finds a window whose
            // type is the given type or derives from it.
            foreach (var window in this.windows.values)
                if (type.IsAssignableFrom(window.GetType())) return window;

            return null;
        }

        /// <summary>
        /// match is called on each window until it returns true; an empty registry returns null
        /// without ever calling it.
        /// </summary>
        public IUIWindow GetWindow(Predicate<IUIWindow> match)
        {
            foreach (var window in this.windows.values)
                if (match(window)) return window;

            return null;
        }

        public T GetWindow<T>() where T: class, IUIWindow
        {
            // Returns the first window whose runtime type is T or derives from or implements it.
            foreach (var value in this.windows.values)
                if (value is T window) return window;
            
            return null;
        }

        public T GetWindow<T>(int identity) where T: class, IUIWindow
        {
            if (!this.windows.dictionary.TryGetValue(identity, out var window)) return null;
            // Unlike the other lookups, a window that exists but is not a T throws instead of
            // returning null; a missing ID still returns null.
            if (window is T concrete) return concrete;
            
            throw new InvalidCastException($"Window [ID: {identity} Type: {window.GetType()}] does not derive type: {typeof(T)}.");
        }

        public T GetWindow<T>(string name) where T: class, IUIWindow
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentException("Name is an empty string!", nameof(name));

            foreach (var value in this.windows.values)
            {
                // Null entries are skipped, and the name test is case-sensitive ordinal, unlike
                // GetWindow(string); a window with the same name but another type is passed over
                // and the scan continues.
                if (value == null) continue;

                if (!String.Equals(name, value.Name)) continue;
                    
                if (value is T window) return window;
            }

            return null;
        }


        //

        public Dictionary<int, IUIWindow>.ValueCollection GetWindows()
        {
            return this.windows.values;
        }

        public List<IUIWindow> GetWindows(IList<Type> types)
        {
            // A null or empty type list yields a new empty list rather than null.
            if (types == null || types.Count <= 0) return new List<IUIWindow>();

            // Capacity equals the type count because each type adds at most one window.
            var results = new List<IUIWindow>(types.Count);
            
            this.GetWindows(types, results);

            return results;
        }
        
        public List<IUIWindow> GetWindows(Predicate<IUIWindow> match)
        {
            var results = new List<IUIWindow>();
            
            this.GetWindows(match, results);

            return results;
        }

        /// <summary>
        /// Appends to results without clearing it, so callers can gather several queries into one
        /// list.
        /// </summary>
        public void GetWindows(Predicate<IUIWindow> match, IList<IUIWindow> results)
        {
            if (match == null) throw new ArgumentNullException(nameof(match));
            if (results == null) throw new ArgumentNullException(nameof(results));
            
            foreach (var window in this.windows.values)
                if (match(window)) results.Add(window);
        }
        
        public void GetWindows(IList<Type> types, IList<IUIWindow> results)
        {
            if (types == null || types.Count <= 0) return;

            for (int i = 0, count = types.Count; i < count; i++)
            {
                // Each type takes the first window assignable to it, so one window matching two
                // types is added twice, and a type with no window adds nothing.
                var window = this.GetWindow(types[i]);
                
                if (window != null) results.Add(window);
            }
        }
        
        public int Count(Predicate<IUIWindow> match = null)
        {
            // With no predicate, the dictionary count is returned without a scan.
            if (match == null) return this.windows.dictionary.Count;

            var count = 0;

            foreach (var window in this.windows.values)
                if (match(window)) count++;

            return count;
        }


        //

        public bool Exists(IUIWindow window)
        {
            // Compares by value, scanning the entries instead of using the ID key.
            return this.windows.dictionary.ContainsValue(window);
        }

        public bool Exists(Predicate<IUIWindow> match)
        {
            if (match == null) throw new ArgumentNullException(nameof(match));
            
            foreach (var window in this.windows.values)
                if (match(window)) return true;

            return false;
        }

        public bool AnyVisible(WindowType windowType, bool isVisible = true)
        {
            // True as soon as one window of the given type has Visible equal to isVisible; passing
            // false asks whether any window of that type is hidden.
            foreach (var window in this.windows.values)
                if (window.WindowType == windowType && window.Visible == isVisible) return true;

            return false;
        }

        /// <summary>
        /// Obsolete with the error flag set, so any call to it fails to compile.
        /// </summary>
        [Obsolete("", true)]
        public bool OpenAsUnique(IUIWindow window, bool force = false)
        {
            if (window == null) return false;

            var windowType = window.WindowType;

            // Without force, an already visible window of the same type blocks the open and the
            // method returns false.
            if (!force && this.AnyVisible(windowType)) return false;

            // Every window of the same type is hidden, including the argument if it is registered,
            // before the argument is shown.
            var activeWindows = this.GetWindows(x => x.WindowType == windowType);

            foreach (var activeWindow in activeWindows)
                activeWindow.Visible = false;

            window.Visible = true;

            return true;
        }


        //

        public class WindowCache
        {
            /// <summary>
            /// Owning registry, scanned when a requested type is not cached.
            /// </summary>
            protected WindowRegistry registry;

            /// <summary>
            /// Maps a requested type to the window found for it; only GetWindow&lt;T&gt; fills it.
            /// </summary>
            protected Dictionary<Type, IUIWindow> byType;


            //

            public WindowCache(WindowRegistry registry)
            {
                this.registry = registry;

                this.byType = new Dictionary<Type, IUIWindow>(TypeEquality.Mono);
            }


            //

            public T GetWindow<T>() where T: class, IUIWindow
            {
                // A hit returns the stored window cast to T; the first lookup for a type scans the
                // registry and stores the result.
                if (this.byType.TryGetValue(typeof(T), out IUIWindow window)) return (window as T);

                var registryWindow = this.registry.GetWindow<T>();

                // Misses are not stored, so a type with no window is scanned again on every call
                // until such a window is added.
                if (registryWindow != null) this.byType[typeof(T)] = registryWindow;

                return registryWindow;
            }


            //

            public void Remove(IUIWindow window)
            {
                if (window == null) return;

                // If an entry sits under the window's type, the key of the stored window's type is
                // dropped too, then the key of the window's own type.
                if (this.byType.TryGetValue(window.GetType(), out IUIWindow concrete)) this.byType.Remove(concrete.GetType());

                this.byType.Remove(window.GetType());
            }

            public void Clear()
            {
                this.byType.Clear();
            }


            //

            class TypeEquality: EqualityComparer<Type>
            {
                public static readonly TypeEquality Mono = new TypeEquality();

                public override bool Equals(Type x, Type y)
                {
                    // Equality is one-way: x equals y when y is x or derives from or implements
                    // it.
                    return x.IsAssignableFrom(y);
                }

                public override int GetHashCode(Type obj)
                {
                    return obj.GetHashCode();
                }
            }
        }
    }
}
