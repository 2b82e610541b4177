/*
 * Byte status of a resource; Void is 0, the default.
 */
namespace Brineria.ResourceSystem
{
    public enum ResourceStatus : byte
    {
        Void,
        Success,
        Error,
        Dispose,
    }
}
