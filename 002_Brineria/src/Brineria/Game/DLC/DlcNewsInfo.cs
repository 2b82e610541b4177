/*
 * Serializable record naming a news file and its timestamp.
 */
using System.Globalization;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.DLC
{
    public class DlcNewsInfo : IDeserializable, ISerializeable
    {
        public static string pathPatch = "news_new";

        public string filename;

        public uint unixTime;

        /// <summary>
        /// Marked obsolete as an error, so any reference to culture fails to compile.
        /// </summary>
        [System.Obsolete("not implemented yet", true)]
        public CultureInfo culture;

        public void Serialize (IPackWriteOnly info, ISerializationContext context)
        {
            info[(PackKey)"filename"] = filename;
            // unixTime is stored under the key version; Serialize and Deserialize must use the
            // same key.
            info[(PackKey)"version"] = unixTime;
        }

        public void Deserialize (IPackReadOnly info, ISerializationContext context)
        {
            info.Ref((PackKey)"filename", ref filename);
            info.Ref((PackKey)"version", ref unixTime);
        }
    }
}
