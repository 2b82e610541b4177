/*
 * Byte priorities for asset routes: 10, 20 and 255.
 */
namespace Brineria.ResourceSystem {
    public enum AssetRoutePriority : byte
    {
        Fallback = 1 + 9,
        Default = 10 + 10,
        Superior = byte.MaxValue,
    }
}
