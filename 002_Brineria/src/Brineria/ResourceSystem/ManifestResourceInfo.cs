/*
 * Holds the per-resource data a manifest stores. ManifestFileInfo carries the URI, key, type,
 * version, size, CRC and hash, and ManifestResourceInfo adds the keys of the resources it
 * references. ToString builds its text through the virtual WriteText, so the derived record
 * appends its references after the base fields.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
    public abstract class ManifestFileInfo
    {
        /// <summary>
        /// Key the owning manifest files this record under.
        /// </summary>
        public uint key;
        public AssetUri uri;
        public NameKey32 type;
        public uint version;
        public uint size;
        public uint crc32;
        public UnityHash128 hash;

        protected ManifestFileInfo()
        {}

        /// <summary>
        /// Checks to see if the uri is equal to the resource uri
        /// </summary>
        /// <param name="resourceUri">The uri you want to compare it against</param>
        /// <returns>true if equal</returns>
        public bool IsSelfRef(AssetUri resourceUri)
        {
            return uri.Equals(resourceUri);
        }

        public void Print()
        {
            UnityEngine.Debug.Log(this.ToString());
        }

        public override string ToString()
        {
            BRARIMEX.IO.TextArrayWriter writer = BRARIMEX.IO.TextArrayWriter.Create();
            this.WriteText(this, writer);
            return writer.AsText(true);
        }

        protected virtual void WriteText(ManifestFileInfo info, BRARIMEX.IO.TextArrayWriter writer)
        {
            writer.Write('\'');
            writer.Write(info.uri.AsText(true, true, true));
            writer.Write('\'');

            writer.Write(" version=");
            writer.Write(info.version);

            writer.Write(" crc32=");
            writer.Write(info.crc32);
            
            writer.Write(" size=");
            writer.Write(info.size);

            writer.Write(" hash=");
            writer.Write(this.hash.ToString());
        }
    }

    public class ManifestResourceInfo : ManifestFileInfo
    {
        /// <summary>
        /// Keys of referenced resources. The list stays null until the first SubmitRef, and the
        /// manifest treats null as having no references.
        /// </summary>
        public DynamicArray<uint> refs;
        public ManifestResourceInfo() : base() {}
        public ManifestResourceInfo(AssetUri uri, int key) { this.uri = uri; this.key = (uint)key; }
        public ManifestResourceInfo(AssetUri uri, uint key) { this.uri = uri; this.key = key; }

        /// <summary>
        /// The first reference creates the list and returns true. Later ones go through AddUnique,
        /// so a key already present is not added a second time.
        /// </summary>
        public bool SubmitRef(uint refKey)
        {
            if (this.refs != null)
            {
                return this.refs.AddUnique(refKey, BRARIMEX.UInt32Comparer.Default);
            }
            else
            {
                this.refs = new DynamicArray<uint>() { refKey };
            }

            return true;
        }

        /// <summary>
        /// Returns false when no reference was ever submitted; otherwise it returns the list's
        /// removal result.
        /// </summary>
        public bool RemoveRef(uint refKey)
        {
            if (this.refs == null)
            {
                return false;
            }

            return this.refs.Remove(refKey, BRARIMEX.UInt32Comparer.Default);
        }

        /// <summary>
        /// Returns null when there are no references, including after every reference has been
        /// removed. Example: keys 5 and 9 with the default separator give "5;9", which matches the
        /// ';' the XML reader splits on.
        /// </summary>
        public string RefsAsCSV(char separator=';')
        {
            if (this.refs == null)
                return null;

            var count = this.refs.size;
            if (count < 1)
                return null;

            var writer = TextArrayWriter.Create();
            var array = this.refs.array;
            // The first key is written before the loop so separators appear only between keys.
            writer.Write(array[0]);
            
            for (int n = 1; n < count; n++)
            {
                writer.Write(separator);
                writer.Write(array[n]);
            }

            return writer.AsText(true);
        }

        protected override void WriteText(ManifestFileInfo info, BRARIMEX.IO.TextArrayWriter writer)
        {
            base.WriteText(info, writer);
            writer.Write(" refs='");
            // Nothing is written between the quotes when there are no references.
            writer.Write(RefsAsCSV());
            writer.Write('\'');
        }
    }
}
