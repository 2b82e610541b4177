/*
 * Lets an object receive the application context through a setter only.
 */
namespace Brineria.MVCS
{
    public interface IApplicationContextAware
	{
        IApplicationContext ApplicationContext{set;}
	}
}
