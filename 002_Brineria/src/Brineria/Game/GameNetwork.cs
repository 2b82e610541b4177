/*
 * Holds server base addresses and builds the HTTP request that posts player telemetry to the packs
 * script, whose address is formed by appending a script path to the packs base address.
 */
using Brineria.ResourceSystem;
using Newtonsoft.Json;
using System;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game {
    public class GameNetwork {

        public static readonly AssetUrl
            ServerBaseUrl = new AssetUrl("http", "game-server.example", null, null, null, null),
            StaticBaseUrl = new AssetUrl("http", "game-static.example", null, null, null, null),
            PacksBaseUrl = new AssetUrl("https", "game-static.example:450", "PM", null, null, null),
            PacksScript = PacksBaseUrl + new AssetUri(null, "getpacks_dev", "php");
            

        public static UnityWebRequestUtility CreatePackInfoRequest()
        {
            try
            {
                var telemetry = PlayerTelemetry.Default;
                var json = JsonConvert.SerializeObject(telemetry);

                var request = new UnityWebRequestUtility();

                MemoryWriter writer = null;

                // The query is written into a pooled MemoryWriter, and Post reads its bytes inside
                // the using block, before the writer is disposed.
                using (writer = MemoryWriter.Get())
                {
                    var query = new QueryBuilder(writer);
                    query.Param("json", json);

                    return request.Post(PacksScript.AsText(), writer.ToByteArray());
                }
            }
            catch(Exception e)
            {
                // Any failure while serializing or building the request is logged and turned into
                // a null return, so callers must check for null.
                UnityEngine.Debug.LogException(e);
                return null;
            }
        }
    }
}
