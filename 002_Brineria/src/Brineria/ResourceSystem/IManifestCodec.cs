/*
 * Serializes a manifest to a stream and deserializes into one, each returning an int.
 */
using System.IO;

namespace Brineria.ResourceSystem
{
    public interface IManifestCodec
    {
        int Serialize(Manifest manifest, Stream output);
        int Deserialize(Manifest manifest, Stream input);
    }
}
