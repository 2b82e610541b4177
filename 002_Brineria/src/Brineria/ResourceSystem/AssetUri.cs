/*
 * Holds asset paths and the small helpers around them. ObjectOrArray and ValueOrArray keep zero,
 * one or many items: a single item stays inline and a DynamicArray is created once a second item
 * arrives. Both can be walked with foreach through a reset copy. AssetUri splits a path into
 * directory, filename and extension, and AssetUrl adds scheme, host and fragment; both rebuild
 * text with WriteTo. Several comparers make these structs usable as dictionary keys, and they
 * differ in how they fold case and slashes. ScriptableConfig.Require reads PathAttribute entries
 * through TypeMeta, tries Resources.Load on each path, falls back to CreateInstance and caches the
 * result per type.
 */
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using System;

namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Keeps zero, one or many references in one boxed field, so a single item costs no array. The
    /// struct is copied by value, so work on a field or variable rather than on a temporary copy,
    /// or additions are lost.
    /// </summary>
    public struct ObjectOrArray<T> where T : class
    {
        /// <summary>
        /// Null when empty, the item itself when there is one, or a DynamicArray&lt;object&gt; once
        /// a second item arrives. After that, Remove and Clear empty the array but keep it, so
        /// IsArray stays true.
        /// </summary>
        public object buffer;
        /// <summary>
        /// Enumeration cursor: -1 after Reset means before the first item, and it advances by one
        /// per MoveNext.
        /// </summary>
        int _index;
        public T now;

        /// <summary>
        /// Reports the storage form, not the count: an array emptied by Clear still reports true
        /// while Count is 0.
        /// </summary>
        public bool IsArray => this.buffer is DynamicArray<object>;
        public bool IsEmpty
        {
            get
            {
                if (this.buffer == null)
                    return true;
                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                return multi != null && multi.size == 0;
            }
        }
        public bool HasAny
        {
            get
            {
                if (this.buffer == null)
                    return false;
                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                return multi == null || multi.size != 0;
            }
        }
        public int Count
        {
            get
            {
                if (this.buffer == null)
                    return 0;
                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                return multi != null ? multi.size : 1;
            }
        }

        /// <summary>
        /// Out-of-range or negative indexes return null instead of throwing. Index 0 reads the
        /// inline item when no array exists, and any higher index needs the array form.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < 0)
                    return null;
                if (this.buffer == null)
                    return null;

                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                switch (index)
                {
                    case 0:
                        if (multi != null)
                        {
                            return multi.size > index ? multi.array[index] as T : null;
                        }
                        else
                        {
                            return this.buffer as T;
                        }
                    default:
                        if (multi == null)
                            return null;

                        return multi.size > index ? multi.array[index] as T : null;
                }
            }
        }

        public bool Exist(T instance)
        {
            if (instance == null)
                return false;
            if (this.buffer == null)
                return false;

            DynamicArray<object> multi = this.buffer as DynamicArray<object>;
            if (multi != null)
            {
                return multi.IndexOfReference(instance) >= 0;
            }

            return this.buffer == instance;
        }

        /// <summary>
        /// Growth path: null to single, then single to a two-slot array holding old and new, then
        /// Add on that array. Submitting null into an empty holder leaves it empty.
        /// </summary>
        public void Submit(T instance)
        {
            if (this.buffer == null)
            {
                this.buffer = instance;
            }
            else
            {
                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                if (multi != null)
                {
                    multi.Add(instance);
                }
                else
                {
                    this.buffer = new DynamicArray<object>(2) { this.buffer, instance };
                }
            }
        }

        /// <summary>
        /// Returns false when the instance is already the inline item; when both are null this also
        /// keeps null out of an empty holder. In array form the result of AddUniqueObject is passed
        /// through unchanged.
        /// </summary>
        public bool SubmitUnique(T instance)
        {
            if (this.buffer == instance)
                return false;
            if (this.buffer == null)
            {
                this.buffer = instance;
            }
            else
            {
                DynamicArray<object> multi = this.buffer as DynamicArray<object>;
                if (multi != null)
                {
                    return multi.AddUniqueObject(instance);
                }
                else
                {
                    this.buffer = new DynamicArray<object>(2) { this.buffer, instance };
                }
            }
            return true;
        }

        /// <summary>
        /// Removing the only inline item sets the field back to null. In array form the item is
        /// removed from the array, which stays allocated even when it drops to zero items.
        /// </summary>
        public bool Remove(T instance)
        {
            if (instance == null)
                return false;
            if (this.buffer == null)
                return false;

            DynamicArray<object> array = this.buffer as DynamicArray<object>;
            if (array != null)
            {
                return array.RemoveObject(instance);
            }

            if (this.buffer != instance)
                return false;

            this.buffer = null;
            return true;
        }

        public void CopyTo(DynamicArray<object> other)
        {
            if (this.buffer == null)
                return;

            DynamicArray<object> array = this.buffer as DynamicArray<object>;
            if (array != null)
            {
                other.AddRange(array);
            }
            else
            {
                other.Add(this.buffer);
            }
        }

        /// <summary>
        /// The array form is emptied in place rather than dropped, so its storage is reused by
        /// later Submit calls.
        /// </summary>
        public void Clear()
        {
            if (this.buffer == null)
                return;

            DynamicArray<object> array = this.buffer as DynamicArray<object>;
            if (array != null)
            {
                array.Clear();
            }
            else
            {
                this.buffer = null;
            }
        }

        /// <summary>
        /// Needs Reset (or GetEnumerator) first: a default struct has _index 0, so the first
        /// MoveNext would start at index 1 and skip the first item. For a single inline item,
        /// ++_index goes from -1 to 0 to yield it, and the next call reaches 1 and stops.
        /// </summary>
        public bool MoveNext()
        {
            this.now = null;
            if (this.buffer == null)
                return false;

            DynamicArray<object> array = this.buffer as DynamicArray<object>;
            if (array != null)
            {
                if (++this._index >= array.size)
                    return false;

                this.now = array.array[this._index] as T;
            }
            else
            {
                if (++this._index > 0)
                    return false;

                this.now = this.buffer as T;
            }
            return true;
        }

        public void Reset()
        {
            this._index = -1;
            this.now = null;
        }

        public object Current => this.now;

        /// <summary>
        /// foreach works on a reset copy, so the holder's own cursor is untouched. The copy shares
        /// the same DynamicArray when one exists, so changes to that array are seen during the
        /// walk.
        /// </summary>
        public ObjectOrArray<T> GetEnumerator()
        {
            var enumerator = this;
            enumerator.Reset();
            return enumerator;
        }
    }

    /// <summary>
    /// Value-type counterpart of ObjectOrArray. The first value sits in primary without any
    /// allocation, and later values go to a DynamicArray&lt;T&gt; created on the second Submit.
    /// </summary>
    public struct ValueOrArray<T> where T : struct
    {
        /// <summary>
        /// Tells a stored default(T) apart from an empty slot. Removing the primary clears this
        /// flag while buffer may still hold values, so primary is not always the first value ever
        /// added.
        /// </summary>
        bool hasPrimary;
        public T primary;
        public DynamicArray<T> buffer;

        int _index;
        public T now;

        public bool IsArray => this.buffer != null;
        public bool IsEmpty
        {
            get
            {
                return this.hasPrimary == false && (this.buffer == null || this.buffer.size <= 0);
            }
        }
        public bool HasAny
        {
            get
            {
                return this.hasPrimary || this.buffer != null && this.buffer.size > 0;
            }
        }
        public int Count
        {
            get
            {
                int count = 0;
                if (this.hasPrimary)
                    ++count;
                if (this.buffer != null)
                    count += this.buffer.size;
                return count;
            }
        }
        /// <summary>
        /// Returns null when no value exists at the index. When primary is present, higher indexes
        /// shift down by one into buffer, so index 1 reads buffer[0]; without it, index 1 reads
        /// buffer[1].
        /// </summary>
        public T? this[int index]
        {
            get
            {
                if (index < 0)
                    return null;
                switch (index)
                {
                    case 0:
                        if (this.hasPrimary)
                            return this.primary;
                        if (this.buffer != null && this.buffer.size > 0)
                            return this.buffer.array[0];
                        return null;
                    default:
                        if (this.hasPrimary)
                            index--;
                        if (this.buffer == null || this.buffer.size <= index)
                            return null;
                        return this.buffer.array[index];
                }
            }
        }

        /// <summary>
        /// Uses AnyEqualityComparer&lt;T&gt;.Default; SubmitUnique relies on this overload, so
        /// uniqueness follows that comparer.
        /// </summary>
        public bool Exist(T value)
        {
            if (this.hasPrimary && AnyEqualityComparer<T>.Default.Equals(value, this.primary))
                return true;
            return this.buffer != null && this.buffer.Contains(value, AnyEqualityComparer<T>.Default);

        }

        public bool Exist(T value, System.Collections.Generic.IEqualityComparer<T> equality)
        {
            if (this.hasPrimary && equality.Equals(value, this.primary))
                return true;
            return this.buffer != null && this.buffer.Contains(value, equality);
        }

        /// <summary>
        /// Refills primary whenever it is empty, even if buffer has values. Example: Submit a, b, c
        /// gives primary a and buffer [b, c]; Remove a, then Submit d, and the order becomes d, b,
        /// c.
        /// </summary>
        public void Submit(T value)
        {
            if (this.hasPrimary == false)
            {
                this.primary = value;
                this.hasPrimary = true;
            }
            else
            {
                if (this.buffer == null)
                    this.buffer = new DynamicArray<T>();

                this.buffer.Add(value);

            }
        }

        public bool SubmitUnique(T value)
        {
            if (Exist(value))
                return false;
            Submit(value);
            return true;
        }

        /// <summary>
        /// Takes an explicit comparer and checks primary before buffer; only one match is removed
        /// per call.
        /// </summary>
        public bool Remove(T value, System.Collections.Generic.IEqualityComparer<T> equality)
        {
            if (this.hasPrimary && equality.Equals(value, this.primary))
            {
                this.hasPrimary = false;
                this.primary = default(T);
                return true;
            }

            return this.buffer != null && this.buffer.Remove(value, equality);
        }

        /// <summary>
        /// Keeps the buffer instance and only empties it, so a later second Submit reuses that
        /// storage.
        /// </summary>
        public void Clear()
        {
            this.hasPrimary = false;
            this.primary = default(T);
            if (this.buffer != null)
            {
                this.buffer.Clear();
            }
        }

        public void CopyTo(DynamicArray<T> other)
        {
            if (this.hasPrimary)
            {
                other.Add(this.primary);
            }
            if (this.buffer != null)
            {
                other.AddRange(this.buffer);
            }
        }

        /// <summary>
        /// Index 0 yields primary, or buffer[0] when there is no primary. Later indexes subtract
        /// one when primary exists. Example: primary p and buffer [x, y] yield p, x, y, and the
        /// fourth call finds i = 2 and returns false.
        /// </summary>
        public bool MoveNext()
        {
            switch (++this._index)
            {
                case 0:
                    if(this.hasPrimary)
                    {
                        this.now = primary;
                        return true;
                    }
                    if (this.buffer != null && this.buffer.size > this._index)
                    {
                        this.now = this.buffer.array[this._index];
                        return true;
                    }
                    break;
                default:
                    int i = this._index;
                    if (this.hasPrimary)
                        --i;
                    if (this.buffer != null && this.buffer.size > i)
                    {
                        this.now = this.buffer.array[i];
                        return true;
                    }
                    break;
            }

            this.now = default(T);
            return false;
        }

        public void Reset()
        {
            this._index = -1;
            this.now = default(T);
        }

        public T Current => this.now;

        public ValueOrArray<T> GetEnumerator()
        {
            var enumerator = this;
            enumerator.Reset();
            return enumerator;
        }
    }

    /// <summary>
    /// Path-style comparer: per part it ignores ASCII case and treats '\\' as '/', so "Ui\\Icons"
    /// matches "ui/icons". Null and empty parts are unequal here, yet both add nothing to the hash.
    /// </summary>
    public class AssetUriAsPathEquality : System.Collections.Generic.IEqualityComparer<AssetUri>
    {
        static readonly char[] ascii;

        public static readonly AssetUriAsPathEquality Default;

        AssetUriAsPathEquality()
        {

        }

        /// <summary>
        /// Default is created before the table is filled, but its constructor never reads the
        /// table, so the order is harmless. The table copies the first 128 entries of ASCII.Lower
        /// and then maps backslash to slash.
        /// </summary>
        static AssetUriAsPathEquality()
        {
            Default = new AssetUriAsPathEquality();
            ascii = new char[128];
            Array.Copy(ASCII.Lower, 0, ascii, 0, 128);
            ascii['\\'] = '/';
        }

        public bool Equals(AssetUri x, AssetUri y)
        {
            if (!PathEquals(x.directory, y.directory))
                return false;
            if (!PathEquals(x.filename, y.filename))
                return false;
            if (!PathEquals(x.extension, y.extension))
                return false;
            return true;
        }

        /// <summary>
        /// Hashes each part from its last character to its first, as hash*31 XOR folded char. '/'
        /// and '.' are mixed in only after a non-empty earlier part, matching how the parts would
        /// join into one path.
        /// </summary>
        public int GetHashCode(AssetUri x)
        {
            int hash = 0;
            bool tryDirectory = !string.IsNullOrEmpty(x.directory);
            bool tryFile = !string.IsNullOrEmpty(x.filename);
            bool tryExtension = !string.IsNullOrEmpty(x.extension);

            if (tryDirectory)
            {
                for (int i = x.directory.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.directory[i]);
            }
            if (tryFile)
            {
                if (tryDirectory)
                    hash = (hash * 31) ^ '/';
                for (int i = x.filename.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.filename[i]);
            }
            if (tryExtension)
            {
                if (tryFile || tryDirectory)
                    hash = (hash * 31) ^ '.';
                for (int i = x.extension.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.extension[i]);
            }
            return hash;
        }

        /// <summary>
        /// Characters outside the 128-entry table pass through unchanged, so non-ASCII letters are
        /// compared case-sensitively.
        /// </summary>
        static char Fold(char c) => c < ascii.Length ? ascii[c] : c;

        /// <summary>
        /// Same-reference strings, including two nulls, match at once. A null against an empty
        /// string fails. Otherwise the strings must have equal length and match character by
        /// character after folding.
        /// </summary>
        static bool PathEquals(string x, string y)
        {
            if (System.Object.ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            if (x.Length != y.Length)
                return false;
            for (int i = 0, l = x.Length; i < l; i++)
            {
                if (Fold(x[i]) != Fold(y[i]))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Compares the three parts with OrdinalIgnoreCase and does not treat the two slash forms as
    /// equal, unlike AssetUriAsPathEquality.
    /// </summary>
    public class AssetUriEquality : System.Collections.Generic.IEqualityComparer<AssetUri>
    {
        public static readonly AssetUriEquality Default = new AssetUriEquality();

        public bool Equals(AssetUri x, AssetUri y)
        {
            if (!string.Equals(x.directory, y.directory, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.filename, y.filename, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.extension, y.extension, StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        /// <summary>
        /// Null parts are skipped, and no separators are mixed in between parts, unlike the path
        /// comparer.
        /// </summary>
        public int GetHashCode(AssetUri x)
        {
            int hash = 0;
            if (x.directory != null)
            {
                for (int i = x.directory.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.directory[i]);
            }
            if (x.filename != null)
            {
                for (int i = x.filename.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.filename[i]);
            }
            if (x.extension != null)
            {
                for (int i = x.extension.Length - 1; i >= 0; i--)
                    hash = (hash * 31) ^ Fold(x.extension[i]);
            }
            return hash;
        }

        /// <summary>
        /// ASCII characters map through ASCII.Lower and the rest through char.ToUpperInvariant, so
        /// "é" and "É" fold to the same value, in line with OrdinalIgnoreCase matching them.
        /// </summary>
        internal static char Fold(char c) => c < 128 ? ASCII.Lower[c] : char.ToUpperInvariant(c);
    }

    public class AssetUrlEquality : System.Collections.Generic.IEqualityComparer<AssetUrl>
    {
        /// <summary>
        /// Scratch array that GetHashCode fills on every call; it is static, so all calls share the
        /// one instance.
        /// </summary>
        static readonly string[] buffer = new string[6];

        public static readonly AssetUrlEquality Default = new AssetUrlEquality();

        public bool Equals(AssetUrl x, AssetUrl y)
        {
            if (!string.Equals(x.scheme, y.scheme, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.host, y.host, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.directory, y.directory, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.filename, y.filename, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.extension, y.extension, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!string.Equals(x.fragment, y.fragment, StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        /// <summary>
        /// Hashes scheme, host, directory, filename, extension and fragment in that order, skipping
        /// nulls. Each string is read back to front and folded with AssetUriEquality.Fold, in line
        /// with the case-insensitive Equals.
        /// </summary>
        public int GetHashCode(AssetUrl x)
        {
            buffer[0] = x.scheme;
            buffer[1] = x.host;
            buffer[2] = x.directory;
            buffer[3] = x.filename;
            buffer[4] = x.extension;
            buffer[5] = x.fragment;

            int hash = 0;
            for (int i = 0; i < 6; i++)
            {
                string source = buffer[i];
                if (source == null)
                    continue;
                for (int j = source.Length - 1; j >= 0; j--)
                    hash = hash * 31 ^ AssetUriEquality.Fold(source[j]);
            }
            return hash;
        }
    }

    /// <summary>
    /// A CacheUri matches only when its uri matches by path rules (case and slash folding), its
    /// hash field is equal by Equals and its crc is equal.
    /// </summary>
    public class CacheUriEquality : System.Collections.Generic.IEqualityComparer<CacheUri>
    {
        public static readonly CacheUriEquality Default = new CacheUriEquality();

        public bool Equals(CacheUri x, CacheUri y)
        {
            if (!AssetUriAsPathEquality.Default.Equals(x.uri, y.uri))
                return false;
            if (!x.hash.Equals(y.hash))
                return false;
            if (x.crc != y.crc)
                return false;
            return true;
        }

        /// <summary>
        /// Mixes in uint under unchecked so the multiplications wrap rather than throw, then casts
        /// the result back to int.
        /// </summary>
        public int GetHashCode(CacheUri x)
        {
            unchecked
            {
                uint hash = (uint) AssetUriAsPathEquality.Default.GetHashCode(x.uri);
                hash = hash * 31 ^ (uint) x.hash.GetHashCode();
                hash = hash * 31 ^ x.crc;
                return (int)hash;
            }
        }
    }

    /// <summary>
    /// Orders null entries before all others and treats two nulls as equal; two non-null entries
    /// are ordered by x.ComparePriority(y).
    /// </summary>
    public sealed class ResourcePriorityComparer : System.Collections.Generic.IComparer<IResourcePriority>
    {
        public static readonly ResourcePriorityComparer Default = new ResourcePriorityComparer();
        public int Compare(IResourcePriority x, IResourcePriority y)
        {
            if (x == null)
            {
                return y != null ? -1 : 0;
            }
            if (y == null)
                return 1;

            return x.ComparePriority(y);
        }
    }

    /// <summary>
    /// AllowMultiple lets one class list several candidate paths. ScriptableConfig.Require tries
    /// them in the order TypeMeta.Attributes gives.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PathAttribute : System.Attribute
    {
        public readonly string path;

        public PathAttribute(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so repeated calls pile up duplicates.
        /// </summary>
        public static void GetPaths(System.Type type, System.Collections.Generic.IList<string> paths)
        {
            TypeMeta meta = TypeMeta.Require(type);
            object[] attributes = meta.Attributes;
            for (int i = 0, i_reuse=attributes.Length; i < i_reuse; i++)
            {
                PathAttribute attrib = attributes[i] as PathAttribute;
                if(attrib != null)
                {
                    paths.Add(attrib.path);
                }
            }
        }
    }

    public class ScriptableConfig : UnityEngine.ScriptableObject
    {
        static readonly System.Collections.Generic.Dictionary<System.Type, ScriptableConfig> cache = new System.Collections.Generic.Dictionary<System.Type, ScriptableConfig>();

        public static T Require<T>() where T : ScriptableConfig => (T) ScriptableConfig.Require(typeof(T));

        /// <summary>
        /// Lookup order: the cache, then paths declared on the generic argument of a direct
        /// ScriptableConfig&lt;&gt; base, then paths on the type itself. If none loads, it creates
        /// an instance for the first path seen, and failing that a plain CreateInstance. Whatever
        /// results is cached, even a fresh in-memory instance.
        /// </summary>
        public static ScriptableConfig Require(System.Type type)
        {
            string path = null;

            // If no config file cached for the provided type...
            ScriptableConfig config;
            // The Unity bool check treats a destroyed cached object as missing, so it is rebuilt.
            // config still holds that destroyed object, and Unity's == null overload keeps the
            // loops below running.
            if (ScriptableConfig.cache.TryGetValue(type, out config) && config)
                return config;

            // Check the provided type's parent types. They might provide a path to a generic version of the config. This is convoluted, but works.
            // - We need to check the constructed generic type's arguments for attribute data, due to arguments of the base type are processed by
            //   C# before the derived generic type is defined. I guess there's no real-way to pass the type param to the lookup chain.
            // - The base ScriptableConfig<> has no "value" of it's own, or any real use aside from being a data-carrier.
            Type baseType = type.BaseType;
            // Only the immediate base type is checked, so a ScriptableConfig<> two or more levels
            // up is not searched for paths.
            if (baseType != typeof(object))
            {
                if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(ScriptableConfig<>))
                {
                    TypeMeta baseDataMeta = TypeMeta.Require(baseType.GetGenericArguments()[0]);
                    object[] dataAttribs = baseDataMeta.Attributes;
                    for (int i = 0, i_reuse = dataAttribs.Length; i < i_reuse && config == null; i++)
                    {
                        PathAttribute attrib = dataAttribs[i] as PathAttribute;
                        if (attrib == null)
                            continue;

                        if (path == null)
                            path = attrib.path; // Preserve the first path we hit (in case we don't find something already loaded).

                        // Update config by attempting to load the defined file at each location.
                        config = ScriptableConfig.Load(attrib.path);
                    }
                }
            }

            // Check the data type's attributes for paths to placed assets, which should override the path on the wrapped type...
            TypeMeta typeMeta = TypeMeta.Require(type);
            object[] attributes = typeMeta.Attributes;
            // The loop stops as soon as a config loads, so these paths are only tried when the
            // generic argument's paths produced nothing.
            for (int i = 0, i_reuse = attributes.Length; i < i_reuse && config == null; i++)
            {
                PathAttribute attrib = attributes[i] as PathAttribute;
                if (attrib == null)
                    continue;

                if (path == null)
                    path = attrib.path; // Preserve the first path we hit (in case we don't)

                // Update config by attempting to load the defined file at each location.
                config = ScriptableConfig.Load(attrib.path);
            }

            // If Resources.Load failed, create a config for the first path found...
            if (!config && path != null)
            {
                config = ScriptableConfig.Create(path, type, false);
            }

            // If everything fails to create using the defined paths, then just construct and return a default instance...
            if (!config)
            {
                config = UnityEngine.ScriptableObject.CreateInstance(type) as ScriptableConfig;
            }

            // Cache for future access...
            ScriptableConfig.cache[type] = config;
            return config;
        }

        /// <summary>
        /// Returns the first path that loads. A null list counts as empty and yields null.
        /// </summary>
        public static ScriptableConfig Load(System.Collections.Generic.IList<string> paths)
        {
            for (int i = 0, l = paths?.Count ?? 0; i < l; i++)
            {
                ScriptableConfig config = ScriptableConfig.Load(paths[i]);
                if (config != null)
                    return config;
            }
            return null;
        }

        /// <summary>
        /// Only paths with a "resources/" segment can load. The last such segment, found
        /// case-insensitively, is cut off, so "Assets/Game/Resources/Configs/Audio" becomes
        /// "Configs/Audio" for Resources.Load. Paths without the segment, or ending right after it,
        /// return null.
        /// </summary>
        public static ScriptableConfig Load(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            int resIndex = path.LastIndexOf("resources/", StringComparison.OrdinalIgnoreCase);
            if (resIndex >= 0)
            {
                string resPath = path.Substring(resIndex + "resources/".Length);
                if (!string.IsNullOrEmpty(resPath))
                {
                    ScriptableConfig config = UnityEngine.Resources.Load(resPath, typeof(ScriptableConfig)) as ScriptableConfig;
                    if (config)
                        return config;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new instance with CreateInstance. The `as` cast yields null when type is not a
        /// ScriptableConfig, and that case is logged and returns null.
        /// </summary>
        public static ScriptableConfig Create(string path, System.Type type, bool overwrite)
        {
            ScriptableConfig config = UnityEngine.ScriptableObject.CreateInstance(type) as ScriptableConfig;
            if (config == null)
            {
                UnityEngine.Debug.LogError("Unable to create configuration file of type: " + type);
                return null;
            }

            return config;
        }

        /// <summary>
        /// Runs the OnSaving hook that subclasses override; this base class performs no other step.
        /// </summary>
        public void Save()
        {
            this.OnSaving();
        }

        protected virtual void OnSaving()
        {
        }
    }

    /// <summary>
    /// Its data field is what Require looks through: PathAttribute entries on T are read when a
    /// config class derives directly from ScriptableConfig&lt;T&gt;.
    /// </summary>
    public class ScriptableConfig<T> : ScriptableConfig
    {
        public T data;
    }

    /// <summary>
    /// A path split into three parts, with no separators stored: directory without a trailing
    /// slash, filename, and extension without its dot, as WriteTo rejoins them. Equality is ordinal
    /// and case-sensitive; the comparers above offer looser rules.
    /// </summary>
    public struct AssetUri : System.IEquatable<AssetUri>
    {
        public static readonly AssetUri Empty = new AssetUri();
        static readonly char[] nameDenySymbols = new char[] { '/', '\\', '.' };
        static readonly char[] extensionDenySymbols = new char[] { '/', '\\' };

        public string directory;
        public string filename;
        public string extension;

        static Func<AssetUri, string> bsu;
        public static readonly Func<AssetUri, string> ErrorOfASCII = (x) => "URI contains non-ASCII characters! " + x.AsText();

        public AssetUri(string directory, string filename = null, string extension = null)
        {
            this.directory = directory;
            this.filename = filename;
            this.extension = extension;
        }

        public AssetUri(FilePathInfo info)
        {
            this.directory = info.directory.AsText();
            this.filename = info.file.AsText();
            this.extension = info.extension.AsText();
        }

        /// <summary>
        /// Null or empty text gives a URI with all parts null, the same as Empty. Other text is
        /// split by FilePathInfo into the three parts.
        /// </summary>
        public static AssetUri Parse(string path)
        {
            AssetUri uri = new AssetUri();
            if (path == null || path.Length == 0)
                return uri;

            FilePathInfo info = new FilePathInfo(path);
            uri.directory = info.directory.AsText();
            uri.filename = info.file.AsText();
            uri.extension = info.extension.AsText();
            return uri;
        }

        public static AssetUri ParseOrEmpty(string path) => string.IsNullOrEmpty(path) ? AssetUri.Empty : AssetUri.Parse(path);

        /// <summary>
        /// True when each part is null or empty, so Empty and a URI of three empty strings both
        /// count as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.directory != null && this.directory.Length > 0)
                    return false;
                if (this.filename != null && this.filename.Length > 0)
                    return false;
                if (this.extension != null && this.extension.Length > 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// A filename alone makes it valid. Without one, it must be a bare directory: ("assets",
        /// null, null) is valid, ("assets", "", "png") is not, and (null, null, null) is not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // If there is a file...
                if (this.filename != null && this.filename.Length > 0)
                    return true;
                // Otherwise...
                if (this.directory == null || this.directory.Length == 0)
                    return false;
                if (this.extension != null && this.extension.Length > 0)
                    return false;
                return true;
            }
        }

        public bool HasDirectory() => this.directory != null && this.directory.Length > 0;
        public bool HasFilename() => this.filename != null && this.filename.Length > 0;
        public bool HasExtension() => this.extension != null && this.extension.Length > 0;
        public bool IsASCII => ASCII.IsASCII(this.directory) && ASCII.IsASCII(this.filename) && ASCII.IsASCII(this.extension);

        public string AsText(bool tryDirectory = true, bool tryFile = true, bool tryExtension = true) => FileUtility.GetPath(tryDirectory ? this.directory : null, tryFile ? this.filename : null, tryExtension ? this.extension : null);

        /// <summary>
        /// Joins the parts as directory/filename.extension, so ("assets/ui", "icon", "png") writes
        /// "assets/ui/icon.png".
        /// </summary>
        public void WriteTo(ITextWriter writer, bool tryDirectory = true, bool tryFile = true, bool tryExtension = true)
        {
            // tryDirectory now records whether any directory text was written; the '/' before the
            // filename depends on that.
            if (tryDirectory)
                tryDirectory = (writer.Write(this.directory) > 0);
            tryFile &= this.filename != null && this.filename.Length > 0;
            if (tryFile)
            {
                if (tryDirectory)
                    writer.Write('/');
                writer.Write(this.filename);
            }
            // The extension gets its dot even when no filename or directory was written, so (null,
            // null, "png") writes ".png".
            tryExtension &= this.extension != null && this.extension.Length > 0;
            if (tryExtension)
            {
                writer.Write('.');
                writer.Write(this.extension);
            }
        }

        public bool StartsWith(AssetUri value) => this.StartsWith(value, System.StringComparison.Ordinal);

        public bool StartsWith(ArrayRange<char> value, System.StringComparison comparison)
        {
            using (MemoryWriter path = MemoryWriter.Get())
            {
                this.WriteTo(path);
                return TextUtils.StartsWith((ArrayRange<char>)path, value, comparison);
            }
        }

        public bool StartsWith(string value, System.StringComparison comparison)
        {
            using (MemoryWriter path = MemoryWriter.Get())
            {
                using (MemoryWriter rhs = MemoryWriter.Get())
                {
                    this.WriteTo(path);
                    rhs.Write(value);
                    return TextUtils.StartsWith((ArrayRange<char>)path, (ArrayRange<char>)rhs, comparison);
                }
            }
        }

        /// <summary>
        /// Compares the rendered text, not path segments, so "assets/uikit/x" starts with
        /// "assets/ui". Both texts are built in pooled MemoryWriter buffers released by the using
        /// blocks.
        /// </summary>
        public bool StartsWith(AssetUri value, System.StringComparison comparison)
        {
            using (MemoryWriter path = MemoryWriter.Get())
            {
                using (MemoryWriter rhs = MemoryWriter.Get())
                {
                    this.WriteTo(path);
                    value.WriteTo(rhs);
                    return TextUtils.StartsWith((ArrayRange<char>)path, (ArrayRange<char>)rhs, comparison);
                }
            }
        }

        /// <summary>
        /// Uses ordinal string equality per part, so "A" differs from "a" and null differs from "".
        /// </summary>
        public bool Equals(AssetUri x) => this.directory == x.directory && this.filename == x.filename && this.extension == x.extension;

        /// <summary>
        /// A null argument counts as equal when this URI is empty; other non-AssetUri objects never
        /// match.
        /// </summary>
        public override bool Equals(object x) => x == null ? this.IsEmpty : (x is AssetUri && this.Equals((AssetUri)x));

        /// <summary>
        /// Mixes each non-null part's own hash with multiplier 397. Equal parts give equal hashes,
        /// which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            if (this.directory != null)
                hash = (hash * 397) ^ this.directory.GetHashCode();
            if (this.filename != null)
                hash = (hash * 397) ^ this.filename.GetHashCode();
            if (this.extension != null)
                hash = (hash * 397) ^ this.extension.GetHashCode();
            return hash;
        }

        public override string ToString() => this.AsText() ?? string.Empty;

        public bool Validate()
        {
            if (this.IsEmpty)
                return true;

            return true;
        }

        static bool IsLastSymbol(string text, char c)
        {
            if (text == null || text.Length == 0)
                return false;
            return ResourceUtility.PathASCII[(int)text[text.Length - 1]] == c;
        }

        public static bool operator ==(AssetUri x, AssetUri y) => x.Equals(y);

        public static bool operator !=(AssetUri x, AssetUri y) => !x.Equals(y);

        public static implicit operator string(AssetUri x) => x.AsText();

        /// <summary>
        /// Puts x's directory in front of y's and keeps y's filename and extension. With
        /// x.directory "base" and y ("sub", "f", "txt"), the result is
        /// FileUtility.PathCombine("base", "sub") with "f" and "txt".
        /// </summary>
        public static AssetUri operator +(AssetUri x, AssetUri y)
        {
            y.directory = FileUtility.PathCombine(x.directory, y.directory);
            return y;
        }
    }

    public struct AssetUrl
    {
        public string scheme;
        public string host;
        public string directory;
        public string filename;
        public string extension;
        public string fragment;

        /// <summary>
        /// The scheme is first looked up through AssetUrlScheme.GetScheme, then falls back to the
        /// lower-cased text. A non-default port is kept in host as "host:port". The path is split
        /// from Uri.AbsolutePath.
        /// </summary>
        public AssetUrl(System.Uri uri)
        {
            if (!AssetUrlScheme.GetScheme(uri.Scheme, out this.scheme))
            {
                this.scheme = uri.Scheme.ToLower();
            }
            this.host = uri.Host;
            this.fragment = uri.Fragment;

            if (!uri.IsDefaultPort)
            {
                this.host = this.host + ":" + uri.Port;
            }

            string accessPath = uri.AbsolutePath;
            FilePathInfo info = new FilePathInfo(accessPath);

            this.directory = info.directory.AsText();
            this.filename = info.file.AsText();
            this.extension = info.extension.AsText();
        }

        public AssetUrl(AssetUrl other)
        {
            this.scheme = other.scheme;
            this.host = other.host;
            this.directory = other.directory;
            this.filename = other.filename;
            this.extension = other.extension;
            this.fragment = other.fragment;
        }

        public AssetUrl(string scheme, string host, string directory = null, string filename = null, string extension = null, string fragment = null)
        {
            this.scheme = scheme;
            this.host = host;
            this.directory = directory;
            this.filename = filename;
            this.extension = extension;
            this.fragment = fragment;
        }

        static readonly char[] directoryChars = new char[] { '/', '\\' };

        public static AssetUrl Parse(TextPiece value)
        {
            AssetUrl url = new AssetUrl();
            if (value.IsEmpty)
                return url;

            int index = value.IndexOf("://");
            if (index >= 0)
            {
                TextPiece schemeText = value.Take(index);
                if (!AssetUrlScheme.GetScheme(schemeText, out url.scheme))
                {
                    url.scheme = schemeText.AsLowerCase();
                }
                value = value.Skip(index + 3);

                // The first '/' or '\\' after the scheme ends the host and is dropped. With no
                // separator left, the rest is all host and parsing stops with no path parts.
                index = value.IndexOfAny(directoryChars, 0);
                if (index >= 0)
                {
                    TextPiece hostText = value.Take(index);
                    url.host = hostText.ToString();
                    value = value.Skip(index + 1);
                }
                else
                {
                    url.host = value.ToString();
                    return url;
                }
            }

            // The last separator divides directory from name, so "a/b/c.png" gives directory "a/b"
            // and leaves "c.png" for the dot split below.
            index = value.LastIndexOfAny(directoryChars);
            if (index >= 0)
            {
                TextPiece directoryText = value.Take(index);
                url.directory = directoryText.ToString();
                value = value.Skip(index + 1);
            }

            // The first dot splits name from extension, so "c.tar.gz" gives filename "c" and
            // extension "tar.gz". Text with no dot is all filename and sets no extension.
            index = value.IndexOf('.');
            if (index >= 0)
            {
                TextPiece fileText = value.Take(index);
                TextPiece extensionText = value.Skip(index + 1);
                url.filename = fileText.ToString();
                url.extension = extensionText.ToString();
            }
            else
            {
                url.filename = value.ToString();
            }

            return url;
        }

        /// <summary>
        /// Copies the three path parts and leaves fragment null.
        /// </summary>
        public static AssetUrl ByUri(AssetUri uri, string scheme = null, string host = null) => new AssetUrl(scheme, host, uri.directory, uri.filename, uri.extension);

        /// <summary>
        /// The scheme is not checked, so a URL holding only a scheme still counts as empty.
        /// operator + with a string relies on this and then returns the string alone.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.host != null && this.host.Length > 0)
                    return false;
                if (this.directory != null && this.directory.Length > 0)
                    return false;
                if (this.filename != null && this.filename.Length > 0)
                    return false;
                if (this.extension != null && this.extension.Length > 0)
                    return false;
                if (this.fragment != null && this.fragment.Length > 0)
                    return false;
                return true;
            }
        }

        public AssetUrl BaseUrl => new AssetUrl(this.scheme, this.host);
        public bool HasExtension() => this.extension != null && this.extension.Length > 0;
        public bool HasDirectory() => this.directory != null && this.directory.Length > 0;

        public AssetUri AsUri() => new AssetUri(this.directory, this.filename, this.extension);

        /// <summary>
        /// Renders through WriteTo into a pooled MemoryWriter that the using block releases after
        /// the text is taken.
        /// </summary>
        public string AsText(bool tryScheme = true, bool tryHost = true, bool tryDirectory = true, bool tryFile = true, bool tryExtension = true, bool tryFragment = true)
        {
            using (MemoryWriter buffer = MemoryWriter.Get())
            {
                this.WriteTo(buffer, tryScheme, tryHost, tryDirectory, tryFile, tryExtension, tryFragment);
                return buffer.AsText();
            }
        }

        public void WriteTo(ITextWriter buffer, bool tryScheme = true, bool tryHost = true, bool tryDirectory = true, bool tryFile = true, bool tryExtension = true, bool tryFragment = true)
        {
            if (tryScheme && !string.IsNullOrEmpty(this.scheme))
            {
                buffer.Write(this.scheme);
                buffer.Write("://");
            }
            // tryHost now means some host text was written, which decides the '/' before the
            // directory or filename.
            if (tryHost)
                tryHost = buffer.Write(this.host) > 0;
            tryDirectory &= !string.IsNullOrEmpty(this.directory);
            if (tryDirectory)
            {
                if (tryHost)
                    buffer.Write('/');
                buffer.Write(this.directory);
            }

            tryFile &= !string.IsNullOrEmpty(this.filename);
            if (tryFile)
            {
                if (tryDirectory || tryHost)
                    buffer.Write('/');
                buffer.Write(this.filename);
            }

            tryExtension &= !string.IsNullOrEmpty(this.extension);
            if (tryExtension)
            {
                buffer.Write('.');
                buffer.Write(this.extension);
            }

            tryFragment &= !string.IsNullOrEmpty(this.fragment);
            if (tryFragment)
            {
                buffer.Write('#');
                buffer.Write(this.fragment);
            }
        }

        public override string ToString() => this.AsText();

        static bool IsFirstSymbol(string text, char c)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            return ResourceUtility.PathASCII[(int)text[0]] == c;
        }

        static bool IsLastSymbol(string text, char c)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            return ResourceUtility.PathASCII[(int)text[text.Length - 1]] == c;
        }

        /// <summary>
        /// Directories are combined, but filename and extension are always replaced by y's, even
        /// when y's are null.
        /// </summary>
        public static AssetUrl operator +(AssetUrl x, AssetUri y)
        {
            x.directory = FileUtility.PathCombine(x.directory, y.directory);
            x.filename = y.filename;
            x.extension = y.extension;
            return x;
        }

        public static string operator +(AssetUrl x, string y)
        {
            if (x.IsEmpty)
                return y;
            if (y == null || y.Length < 1)
                return x.AsText();

            using (MemoryWriter buffer = MemoryWriter.Get())
            {
                x.WriteTo(buffer);
                buffer.Write('/');
                buffer.Write(y);

                return buffer.AsText();
            }
        }
    }
}
