/*
 * Extension forms of PackJson.ToJson; unlike PackJson's one-argument overload, the one-argument
 * extension writes indented JSON.
 */
using BRARIMEX;
using BRARIMEX.Serialization;

namespace Brineria
{
    public static class PackJsonExtensions
    {
        public static string ToJson(this ISerializeable serializeable)
        {
            return PackJson.ToJson(serializeable, true);
        }

        public static string ToJson(this ISerializeable serializeable, bool pretty)
        {
            return PackJson.ToJson(serializeable, pretty);
        }
    }
}
