/*
 * Keeps an in-memory table of resource records, each filed under a 32-bit key taken from the hash
 * of its asset URI's path, and answers lookups and dependency queries over that table. Every
 * URI-based call first turns the URI into a key through GetKey, so two URIs that hash alike share
 * one record. GetOrCreate and SubmitRef build records and their reference lists. The
 * GetDirectReferences and GetRecursiveReferences overloads turn stored reference keys back into
 * records. A set of keys reported as missing is kept beside the table, and Clear empties it along
 * with the table.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class Manifest : IManifest
    {
        /// <summary>
        /// Records by URI key; a record made by GetOrCreate carries the same key it is filed under.
        /// </summary>
        public readonly Dictionary<uint, ManifestResourceInfo> content;

        /// <summary>
        /// Path-based hash and equality: the hash gives every key, and the equality tells whether a
        /// stored URI really matches a lookup.
        /// </summary>
        public readonly IEqualityComparer<AssetUri> uriEquality;

        protected readonly IManifestTypes<NameKey32> types;
        /// <summary>
        /// Keys passed to PrintNotExist. The set is created on the first report, and Clear empties
        /// it rather than dropping it.
        /// </summary>
        private HashSet<uint> _errorCache = null;

        public Manifest()
            : this(ManifestTypesByName.Default)
        {
            
        }
        public Manifest(IManifestTypes<NameKey32> types)
        {
            this.types = types;
            this.uriEquality = AssetUriAsPathEquality.Default;
            this.content = new Dictionary<uint, ManifestResourceInfo>(UInt32Comparer.Default);
        }

        public IManifestTypes<NameKey32> Types
        {
            get { return this.types; }
        }

        public int Count
        {
            get { return content.Count; }
        }

        public uint GetKey(AssetUri x)
        {
            // Reinterprets the path hash as unsigned, so the same path always yields the same key
            // whatever its casing of storage.
            return (uint)uriEquality.GetHashCode(x);
        }

        /// <summary>
        /// Returns null when no record has this URI's key. A different URI that hashes to the same
        /// key returns that other record.
        /// </summary>
        public ManifestResourceInfo Get(AssetUri x)
        {
            ManifestResourceInfo resource;
            uint key = GetKey(x);
            content.TryGetValue(key, out resource);

            return resource;
        }

        public bool Get(uint x, out ManifestResourceInfo resource)
        {
            return content.TryGetValue(x, out resource);
        }

        /// <summary>
        /// Same lookup as the URI Get above, but presence is reported through the result, and
        /// resource is null when it returns false.
        /// </summary>
        public bool Get(AssetUri x, out ManifestResourceInfo resource)
        {
            var key = GetKey(x);
            if (content.TryGetValue(key, out resource) == false)
                return false;

            return true;
        }

        public bool Contains(AssetUri x)
        {
            return content.ContainsKey(GetKey(x));
        }

        /// <summary>
        /// An existing record is returned without comparing URIs, so a colliding URI gets the
        /// record made for the first one. Otherwise a new record carrying this URI and key is
        /// added.
        /// </summary>
        public ManifestResourceInfo GetOrCreate(AssetUri x)
        {
            ManifestResourceInfo resource;
            var key = GetKey(x);
            if (content.TryGetValue(key, out resource))
                return resource;

            resource = new ManifestResourceInfo(x, key);
            content[key] = resource;

            return resource;
        }

        public bool GetDirectReferences(AssetUri uri, ICollection<ManifestResourceInfo> buffer)
        {
            var parent = this.Get(uri);
            if (parent == null)
                return false;

            return this.GetDirectReferences(parent, buffer);
        }

        /// <summary>
        /// Adds each referenced key that still has a record and silently skips keys without one.
        /// Returns false only when the record has no reference list; it returns true even when
        /// nothing was added, and it does not clear buffer.
        /// </summary>
        public bool GetDirectReferences(ManifestResourceInfo resource, ICollection<ManifestResourceInfo> buffer)
        {
            var refs = resource.refs;
            if (refs == null)
                return false;

            ManifestResourceInfo child;
            for (int n = 0; n < refs.size; n++)
            {
                if(this.Get(refs.array[n], out child))
                    buffer.Add(child);
            }

            return true;
        }

        public bool GetRecursiveReferences(AssetUri uri, ICollection<ManifestResourceInfo> buffer)
        {
            var parent = this.Get(uri);
            if (parent == null)
                return false;

            // Keys already emitted, borrowed from a pool and handed back once the walk ends; it
            // keeps each record in the buffer once, even with shared or cyclic references.
            var unique = HashSetPool<uint>.Lazy.Get();
            this.GetDirectReferences(parent, buffer, unique);
            HashSetPool<uint>.Lazy.Return(ref unique);
            return true;
        }

        /// <summary>
        /// Depth-first walk that adds each child before that child's own references. The root's key
        /// never enters unique, so in a cycle the root itself can appear in the buffer. A call at
        /// level L collects depth L+1; a call at level 51 returns before adding anything, so the
        /// deepest records collected are at depth 51.
        /// </summary>
        protected void GetDirectReferences(ManifestResourceInfo resource, ICollection<ManifestResourceInfo> buffer, HashSet<uint> unique, int level=0)
        {
            var refs = resource.refs;
            if (refs == null)
                return;

            ManifestResourceInfo child;
            for (int n = 0; n < refs.size; n++)
            {
                // The check sits inside the loop, so it only cuts off calls whose record has at
                // least one reference.
                if (level > 50)
                {
                    return;
                }

                var childKey = refs.array[n];
                if (this.Get(childKey, out child) == false)
                    continue;

                // Checked after the record lookup, so a dangling key is never put into unique.
                if (unique.Add(childKey) == false)
                    continue;

                buffer.Add(child);

                this.GetDirectReferences(child, buffer, unique, level + 1);
            }
        }

        public bool SubmitRef(AssetUri resourceUri, AssetUri referenceUri)
        {
            // A self-reference is refused with false before any record is created.
            var resourceRef = (resourceUri.Equals(referenceUri) == false);
            if (resourceRef == false) return false;

            // The referring resource gets a record if it has none. The referenced URI only
            // contributes its key; no record is made for it.
            var parentInfo = this.GetOrCreate(resourceUri);

            var refKey = this.GetKey(referenceUri);

            return parentInfo.SubmitRef(refKey);
        }

        public bool RemoveRef(AssetUri resourceUri, AssetUri referenceUri)
        {
            var resourceRef = (resourceUri.Equals(referenceUri) == false);
            if (resourceRef == false) return false;

            ManifestResourceInfo resourceInfo;
            // Unlike SubmitRef, a missing record is not created; the call just returns false.
            if (this.Get(resourceUri, out resourceInfo) == false) return false;

            var refKey = this.GetKey(referenceUri);

            return resourceInfo.RemoveRef(refKey);
        }

        public bool Delete(uint x)
        {
            return content.Remove(x);
        }

        public bool Delete(AssetUri x)
        {
            var key = this.GetKey(x);

            return content.Remove(key);
        }

        public void Clear()
        {
            content.Clear();
            if (_errorCache != null)
            {
                _errorCache.Clear();
            }
        }

        /// <summary>
        /// Overwrites every record's hash with one built from its version number, replacing any
        /// hash read earlier.
        /// </summary>
        public void WriteVersionAsHash()
        {
            foreach (var kv in content)
            {
                var resource = kv.Value;
                resource.hash = new UnityHash128(resource.version);
            }
        }

        /// <summary>
        /// Calls to this method are compiled away unless UNITY_EDITOR, DEBUG or DEBUG_RESOURCE is
        /// defined where it is called.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.Conditional("DEBUG_RESOURCE")]
        public void PrintNotExist(AssetUri uri)
        {
            // An empty manifest records nothing, so lookups made before anything is loaded leave
            // the cache untouched.
            if (content.Count < 1)
                return;

            if (_errorCache == null)
            {
                _errorCache = new HashSet<uint>(BRARIMEX.UInt32Comparer.Default);
            }

            var key = GetKey(uri);
            // Each key is recorded once; repeated reports of the same URI leave the set unchanged.
            if (_errorCache.Add(key)) {}
        }

        protected void WriteText(ManifestFileInfo info, BRARIMEX.IO.TextArrayWriter writer)
        {
            // Writes a blank line, then one record per line indented by three spaces, in
            // dictionary order; an empty manifest writes nothing.
            if (this.content.Count > 0)
            {
                writer.WriteLine();

                var enumerator = this.content.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    writer.Write("   ");
                    writer.Write(enumerator.Current.Value.ToString());
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// True only when a record exists under this URI's key but was stored for a different path.
        /// </summary>
        private bool HasCollision(AssetUri x)
        {
            ManifestResourceInfo y;
            var key = GetKey(x);
            if (content.TryGetValue(key, out y) == false)
                return false;

            return (uriEquality.Equals(x, y.uri) == false);
        }

        /// <summary>
        /// The indexer throws if no record has this URI's key, so this is for use after
        /// HasCollision returned true.
        /// </summary>
        private string GetCollisionInfo(AssetUri x)
        {
            var key = GetKey(x);
            var y = content[key];
            return GetCollisionInfo(x, y.uri);
        }

        private string GetCollisionInfo(AssetUri x, AssetUri y)
        {
            return "URI collision: " + (string)x + " has same key as " + (string)y;
        }
    }
}
