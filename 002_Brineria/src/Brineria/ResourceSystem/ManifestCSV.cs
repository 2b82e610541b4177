/*
 * Writes a manifest as semicolon-separated text: an optional header row, then one row per record
 * in the dictionary's enumeration order. Every row, the header included, ends with a trailing
 * separator after its eight columns. Reading this format throws NotSupportedException.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;
using System.IO;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class ManifestCSV : ManifestCodec
    {
        /// <summary>
        /// Shared instance. useHeader is a mutable field on it, so changing it affects every user
        /// of Default.
        /// </summary>
        public static ManifestCSV Default = new ManifestCSV();

        public const char Separator = ';';

        public bool useHeader = true;

        public ManifestCSV()
            : base()
        {

        }

        /// <summary>
        /// Disposing the StreamWriter also closes the output stream, so the caller cannot use the
        /// stream afterwards. Always returns 0.
        /// </summary>
        public override int Serialize(Manifest manifest, Stream output)
        {
            using (var writer = new StreamWriter(output))
            {
                if (this.useHeader)
                {
                    this.WriteHeader(writer);
                }

                var enumerator = manifest.content.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this.WriteLine(writer, enumerator.Current.Value);
                }
            }

            return 0;
        }

        protected void WriteHeader(TextWriter writer)
        {
            writer.Write("ID");
            writer.Write(Separator);
            writer.Write("URI");
            writer.Write(Separator);
            writer.Write("Type");
            writer.Write(Separator);
            writer.Write("Version");
            writer.Write(Separator);
            writer.Write("Size");
            writer.Write(Separator);
            writer.Write("CRC32");
            writer.Write(Separator);
            writer.Write("References");
            writer.Write(Separator);
            writer.Write("Hash");
            writer.Write(Separator);
            writer.WriteLine();
        }

        /// <summary>
        /// Zero version, size and CRC are written as empty cells, and so is a hash that is not
        /// valid, so a blank cell means unset. References use ',' inside their cell so they do not
        /// clash with the ';' column separator; for example, keys 5 and 9 give "5,9".
        /// </summary>
        protected void WriteLine(TextWriter writer, ManifestResourceInfo info)
        {
            writer.Write(info.key);
            writer.Write(Separator);
            writer.Write(info.uri.AsText(true, true, true));
            writer.Write(Separator);
            // An unnamed type yields an empty cell rather than a null write.
            writer.Write(info.type.name ?? String.Empty);
            writer.Write(Separator);
            {
                if(info.version == 0) { writer.Write(String.Empty); }
                else { writer.Write(info.version); }
            }
            writer.Write(Separator);
            {
                if(info.size == 0) { writer.Write(String.Empty); }
                else { writer.Write(info.size); }
            }
            writer.Write(Separator);
            {
                if(info.crc32 == 0) { writer.Write(String.Empty);} 
                else { writer.Write(info.crc32); }
            }
            writer.Write(Separator);
            writer.Write(info.RefsAsCSV(',')??String.Empty);
            writer.Write(Separator);
            writer.Write(info.hash.IsValid? info.hash.ToString(): String.Empty);
            writer.Write(Separator);
            writer.WriteLine();
        }

        public override int Deserialize(Manifest manifest, Stream input)
        {
            throw new NotSupportedException();
        }
    }
}
