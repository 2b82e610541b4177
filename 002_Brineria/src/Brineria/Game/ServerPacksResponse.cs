/*
 * Parses the packs server reply, a JSON array of objects, into ServerPackInfo entries. Each entry
 * wraps one LazyPack and reads its version, link and link_bin keys on every property access.
 */
using Newtonsoft.Json;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game {

    public struct ServerPacksResponse {
        public ServerPackInfo[] packs;

        public static ServerPacksResponse FromJson(string text) {
            var data = JsonConvert.DeserializeObject<LazyPack[]>(text);
            ServerPacksResponse result; result = new ServerPacksResponse();
            result.packs = new ServerPackInfo[data.Length];

            for (int i = 0, n = data.Length; i < n; i++) {
                result.packs[i] = new ServerPackInfo(data[i]);
            }

            return result;
        }
    }

    public struct ServerPackInfo {
        public readonly LazyPack data;

        /// <summary>
        /// True for a pack with no entries, which callers can test before reading the keyed
        /// properties.
        /// </summary>
        public bool IsEmpty => data.Count < 1;

        public uint Version => data[(PackKey)"version"].AsUInt32();

        public string DirectoryUrl => data[(PackKey)"link"].AsText();

        public string BinaryUrl => data[(PackKey)"link_bin"].AsText();

        public ServerPackInfo(LazyPack data) {
            this.data = data;
        }
    }
}
