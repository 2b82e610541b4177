using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
namespace Brineria
{
    /// <summary>
    /// It provides strategies to wrap <see cref="UnityEngine.PlayerPrefs"/>.
    /// It also provides a way to access the value as a property.
    /// </summary>
    public abstract class PlayerPrefs<T>
    {
        /// <summary>
        /// The key to index value in the <see cref="PlayerPrefs"/>.
        /// </summary>
        public readonly string key;

        /// <summary>
        /// It checks whether the underlying data has the key, 
        /// and gets the corresponding value if exist.
        /// </summary>
        public abstract T GetValue(T defaultValue = default(T));

        /// <summary>
        /// It saves the prefs to the underlying data even it will change data as necessary.
        /// </summary>
        protected abstract void SetPrefsValue(T value);

        /// <summary>
        /// It evaluates whether two values are equal.
        /// That is one strategy to optimize the need to sets PrefsValue.
        /// (Reduce the comparison to setting or writing to underlying data.)
        /// </summary>
        protected abstract bool AreEqual(T x, T y);

        /// <summary>
        /// Will invoke <see cref="PlayerPrefs.Save"/> after setting value if this
        /// field is true.
        /// </summary>
        public bool autosave = true;

        /// <summary>
        /// Nothing is read or written here; the key is only touched when a value is read or set.
        /// </summary>
        protected PlayerPrefs(string key)
        {
            this.key = key;
        }

        public T Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                // Unlike SetValue, this setter always writes and never compares with the stored
                // value first.
                SetPrefsValue(value);
                if (autosave)
                {
                    UnityEngine.PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// Only checks whether the key exists, so a stored value equal to the default still counts
        /// as present.
        /// </summary>
        public virtual bool HasValue
        {
            get
            {
                return UnityEngine.PlayerPrefs.HasKey(key);
            }
        }

        /// <summary>
        /// Returns false, with no write and no Save, only when the key already exists and holds an
        /// equal value. When the key is missing it always writes, even a default value, so a stored
        /// 0 can be told apart from a missing key.
        /// </summary>
        public bool SetValue(T value)
        {
            if (UnityEngine.PlayerPrefs.HasKey(key))
            {
                var value_old = GetValue();
                if (AreEqual(value_old, value))
                {
                    return false;
                }
            }
            SetPrefsValue(value);
            if (autosave)
            {
                UnityEngine.PlayerPrefs.Save();
            }
            return true;
        }

        public void Delete()
        {
            UnityEngine.PlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Reads the stored value again on every conversion; a null wrapper yields default(T)
        /// instead of throwing.
        /// </summary>
        public static implicit operator T(PlayerPrefs<T> instnace)
        {
            return instnace != null ? instnace.Value : default(T);
        }
    }

    /// <summary>
    /// It provides a strategy to get and set the corresponding value of asset in the underlying data as <see cref="int"/>.
    /// </summary>
    public class PlayerPrefsInt32 : PlayerPrefs<int>
    {
        public PlayerPrefsInt32(string key) : base(key)
        { }

        public override int GetValue(int defaultValue = 0)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        }

        protected override void SetPrefsValue(int value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value);
        }

        protected override bool AreEqual(int x, int y)
        {
            return x == y;
        }
        #region Custom Feature
        /// <summary>
        /// Each conversion from a key builds a new wrapper with autosave on and no cached state.
        /// </summary>
        public static implicit operator PlayerPrefsInt32(string key)
        {
            return new PlayerPrefsInt32(key);
        }
        #endregion
    }

    /// <summary>
    /// It provides a strategy to get and set the corresponding value of asset in the underlying data 
    /// as <see cref="long"/>.
    /// </summary>
    public class PlayerPrefsInt64 : PlayerPrefs<long>
    {
        public PlayerPrefsInt64(string key) : base(key)
        { }

        /// <summary>
        /// The long is kept as text because Unity PlayerPrefs has no 64-bit integer setter. A
        /// missing, empty or unparsable entry all fall back to defaultValue.
        /// </summary>
        public override long GetValue(long defaultValue = 0)
        {
            if (!UnityEngine.PlayerPrefs.HasKey(key)) { return defaultValue; }
            var value_text = UnityEngine.PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(value_text)) { return defaultValue; }
            long value;
            if (long.TryParse(value_text, out value))
            {
                return value;
            }
            return defaultValue;
        }

        protected override void SetPrefsValue(long value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value.ToString());
        }

        protected override bool AreEqual(long x, long y)
        {
            return x == y;
        }

        #region Custom Feature
        public static implicit operator PlayerPrefsInt64(string key)
        {
            return new PlayerPrefsInt64(key);
        }
        #endregion
    }

    /// <summary>
    /// It provides a strategy to get and set the corresponding value of asset in the underlying data
    /// as <see cref="string"/>.
    /// </summary>
    public class PlayerPrefsString : PlayerPrefs<string>
    {
        public PlayerPrefsString(string key) : base(key)
        { }

        public override string GetValue(string defaultValue = null)
        {
            return UnityEngine.PlayerPrefs.GetString(key, defaultValue);
        }

        protected override void SetPrefsValue(string value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value);
        }

        protected override bool AreEqual(string x, string y)
        {
            return string.Equals(x, y);
        }

        #region Custom Feature
        public static implicit operator PlayerPrefsString(string key)
        {
            return new PlayerPrefsString(key);
        }
        #endregion
    }

    /// <summary>
    /// It provides a strategy to get and set the corresponding value of asset in the underlying data
    /// as list and compress it to <see cref="string"/> to save.
    /// </summary>
    public class PlayerPrefsList<T> : PlayerPrefs<System.Collections.Generic.IList<T>>
    {
        /// <summary>
        /// Element text must not contain this character, or it reads back as several elements.
        /// </summary>
        protected const char Separator = ';'; // Separator between elements.
        protected bool initialized;
        protected readonly DynamicArray<T> cache;
        protected readonly TextPiece.TryConvert<T> convert;

        /// <summary>
        /// Will cache the result from get value if this is true.
        /// It will bring the best performance for queries.
        /// But you should be realize that you may not getting latest changes from underlying data.
        /// </summary>
        public bool useCache = true;

        public PlayerPrefsList(string key, TextPiece.TryConvert<T> convert) : base(key)
        {
            this.convert = convert;
            cache = new DynamicArray<T>();
        }

        /// <summary>
        /// The returned list is the internal cache itself. Callers see later changes through it,
        /// and while useCache holds, changes made to the prefs elsewhere are not seen after the
        /// first load.
        /// </summary>
        public override System.Collections.Generic.IList<T> GetValue(System.Collections.Generic.IList<T> defaultValue = null)
        {
            if (useCache && initialized)
            {
                return cache;
            }
            // A missing key leaves the cache uninitialized, so the next call reads the prefs
            // again.
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            // Cleared first so that reading again replaces the old elements instead of appending
            // to them.
            cache.Clear();
            ((TextPiece)UnityEngine.PlayerPrefs.GetString(key)).ParseCSV(Separator, convert, cache);
            initialized = true;
            return cache;
        }

        protected override void SetPrefsValue(System.Collections.Generic.IList<T> value)
        {
            // The cache is filled before writing, so the next GetValue returns it without parsing.
            if (!ReferenceEquals(value, cache))
            {
                cache.Clear();
                cache.AddRange(value);
            }
            initialized = true;
            // An empty list removes the key instead of storing an empty string. GetValue still
            // returns the empty cache while useCache holds.
            if (cache.size <= 0)
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
                return;
            }
            using (var writer = BRARIMEX.IO.MemoryWriter.Get())
            {
                // The first element has no leading separator, so n elements give n-1 separators:
                // [3, 7, 9] is stored as "3;7;9".
                writer.Write(cache.array[0]);
                for (int i = 1; i < cache.size; i++)
                {
                    writer.Write(Separator);
                    writer.Write(cache.array[i]);
                }
                UnityEngine.PlayerPrefs.SetString(key, writer.ToString());
            }
        }

        /// <summary>
        /// Lists are never compared, so SetValue always rewrites and saves them.
        /// </summary>
        protected override bool AreEqual(System.Collections.Generic.IList<T> x, System.Collections.Generic.IList<T> y)
        {
            return false;
        }
    }

    /// <summary>
    /// It provides a strategy to get and set the corresponding value of asset in the underlying data
    /// as set and compress it to <see cref="string"/> to save.
    /// </summary>
    public class PlayerPrefsSet<T> : PlayerPrefs<System.Collections.Generic.HashSet<T>>
    {
        protected const char Separator = ';'; // Separator between elements.
        protected bool initialized;
        protected readonly System.Collections.Generic.HashSet<T> cache;
        protected readonly TextPiece.TryConvert<T> convert;

        /// <summary>
        /// Will cache the result from get value if this is true.
        /// It will bring the best performance for queries.
        /// But you should be realize that you may not getting latest changes from underlying data.
        /// </summary>
        public bool useCache = true;

        public PlayerPrefsSet(string key, TextPiece.TryConvert<T> convert) : base(key)
        {
            this.convert = convert;
            cache = new System.Collections.Generic.HashSet<T>();
        }

        public override System.Collections.Generic.HashSet<T> GetValue(System.Collections.Generic.HashSet<T> defaultValue = null)
        {
            if (useCache && initialized)
            {
                return cache;
            }
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                // With no stored key and no default given, the internal set is returned instead of
                // null.
                return defaultValue ?? cache;
            }
            cache.Clear();
            var text = UnityEngine.PlayerPrefs.GetString(key);
            ((TextPiece)text).ParseCSV(Separator, convert, cache);
            initialized = true;
            return cache;
        }

        /// <summary>
        /// Called with a HashSet on a PlayerPrefsSet, this overload is chosen over the base
        /// SetValue because C# prefers applicable methods of the more derived type. It neither
        /// compares nor calls Save, even when autosave is on.
        /// </summary>
        public void SetValue(System.Collections.Generic.ICollection<T> collection)
        {
            if (!ReferenceEquals(collection, cache))
            {
                cache.Clear();
                cache.UnionWith(collection);
            }
            initialized = true;
            if (cache.Count <= 0)
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
                return;
            }
            using (var writer = BRARIMEX.IO.MemoryWriter.Get())
            using (var list = DynamicArray<T>.Get())
            {
                // Copied to get indexed access. The saved order is the set's enumeration order,
                // which HashSet does not define.
                list.AddRange(cache);
                writer.Write(list.array[0]);
                for (int i = 1; i < list.size; i++)
                {
                    writer.Write(Separator);
                    writer.Write(list.array[i]);
                }
                UnityEngine.PlayerPrefs.SetString(key, writer.ToString());
            }
        }

        protected override void SetPrefsValue(System.Collections.Generic.HashSet<T> value)
        {
            // The base Value setter calls Save after this when autosave is on.
            SetValue(value);
        }

        protected override bool AreEqual(System.Collections.Generic.HashSet<T> x, System.Collections.Generic.HashSet<T> y)
        {
            // Ignores order and duplicates.
            return x.SetEquals(y);
        }
    }

    public class PlayerPrefsListInt32 : PlayerPrefsList<int>
    {
        public PlayerPrefsListInt32(string key) : base(key, TextPiece.TryInt32)
        { }
    }

    public class PlayerPrefsSetInt32 : PlayerPrefsSet<int>
    {
        public PlayerPrefsSetInt32(string key) : base(key, TextPiece.TryInt32)
        { }
    }
}
