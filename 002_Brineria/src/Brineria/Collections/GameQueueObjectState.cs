/*
 * Names the states an object can have while held in a game queue.
 */
namespace Brineria.Collections
{
    public enum GameQueueObjectState
    {
        None,
        InQueue,
        InAction,
        Complete,
    }
}
