namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Interface to specify the priority of a resource handle.
    /// </summary>
    public interface IResourcePriority
    {
        int ComparePriority(IResourcePriority other);
    }
}
