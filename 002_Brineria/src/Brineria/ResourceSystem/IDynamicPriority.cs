/*
 * A resource priority that can be recalculated on demand.
 */
namespace Brineria.ResourceSystem
{
    public interface IDynamicPriority : IResourcePriority
    {
        void RecalculatePriority ();
    }
}
