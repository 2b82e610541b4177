/*
 * Base for manifest formats. Subclasses supply Serialize and Deserialize on streams, and the
 * helpers here open a file or wrap a byte array, pass the stream on and return the subclass's
 * result code.
 */
using System.IO;

namespace Brineria.ResourceSystem
{
    public abstract class ManifestCodec : IManifestCodec
    {
        protected ManifestCodec() { }

        public abstract int Serialize(Manifest manifest, Stream output);

        public abstract int Deserialize(Manifest manifest, Stream input);

        public virtual int SerializeToFile(Manifest manifest, string filename)
        {
            // FileMode.Create truncates an existing file before writing.
            using (var file = System.IO.File.Open(filename, FileMode.Create, FileAccess.Write))
            {
                return this.Serialize(manifest, file);
            }
        }

        /// <summary>
        /// Returns null if the file is absent. The Deserialize result code is ignored, so a new
        /// manifest with the default type table is returned whatever it reports.
        /// </summary>
        public Manifest CreateFromFile(string filename)
        {
            if (System.IO.File.Exists(filename) == false)
                return null;

            var m = new Manifest();

            using (var file = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                this.Deserialize(m, file);
            }

            return m;
        }

        public virtual int DeserializeFromBytes(Manifest manifest, byte[] bytes)
        {
            // -11 is returned both for null bytes here and for a missing file in
            // DeserializeFromFile.
            if (bytes == null)
                return -11;

            using (var stream = new MemoryStream(bytes))
            {
                return this.Deserialize(manifest, stream);
            }
        }

        public virtual int DeserializeFromFile(Manifest manifest, string filename)
        {
            if (System.IO.File.Exists(filename) == false)
                return -11;

            using (var file = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                return this.Deserialize(manifest, file);
            }
        }
    }
}
