/*
 * A tokenization context that can also write an event's tokens into route values.
 */
namespace Brineria.MVCS.Routing 
{
    public interface IEventTokenizationContext : 
        ITokenizationContext
    {
        void TokenizeEvent(IEvent e, IRouteValues tokens);
    }
}
