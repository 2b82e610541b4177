/*
 * Async state of a resource: None 0, Active 1, Done 2.
 */
namespace Brineria.ResourceSystem
{
    public enum ResourceAsyncState : byte
    {
        None,
        Active,
        Done
    }
}
