/*
 * An event command that also maps route strings to actions or commands.
 */
using System;

namespace Brineria.MVCS
{
    public interface IEventController :
        IEventCommand
    {
        void Route(string route, Action action);
        void Route(string route, IEventCommand command);
        void Route(string route, Action<IEvent> action);
    }
}
