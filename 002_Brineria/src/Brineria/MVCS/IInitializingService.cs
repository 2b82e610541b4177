/*
 * Services receive the context through AfterPropertiesSet.
 */
namespace Brineria.MVCS
{
    public interface IInitializingService
    {
        void AfterPropertiesSet(IContext context);
    }
}
