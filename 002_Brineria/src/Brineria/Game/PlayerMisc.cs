using System;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
    /// <summary>
    ///     Class that contains unresolved player data.
    /// </summary>
    /// <remarks>Normally should not exist. Should be divided on parts</remarks>
    public class PlayerMisc : IDeserializable, ISerializeable
    {
        public TimeSpan saveSentUnixTime;

        public PlayerMisc()
        {
        }

        public void Serialize(IPackWriteOnly info, ISerializationContext context)
        {
            // Saved as whole seconds; fractions are lost.
            info["save_sent_unix_time"] = (long)saveSentUnixTime.TotalSeconds;
        }

        public void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            // A missing key loads as zero.
            saveSentUnixTime = TimeSpan.FromSeconds(PackUtils.Int64(info, "save_sent_unix_time", 0));
        }
    }
}
