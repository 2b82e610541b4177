/*
 * Implementers receive an event dispatcher through InjectEvents.
 */
namespace Brineria.MVCS
{
        public interface IEventInjection
        {
                void InjectEvents(IEventDispatcher dispatcher);
        }
}
