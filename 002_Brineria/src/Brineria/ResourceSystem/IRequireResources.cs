/*
 * Writes the resources it needs into a resource tree node.
 */
namespace Brineria.ResourceSystem
{
    public interface IRequireResources
    {
        void WriteResourceTree(ResourceNode node);
    }
}
