/*
 * Stats whose Flush emits the object itself on the event /<typeName>/flush under session/stats.
 * When typeName is null, the runtime class name is used, giving for example /PlayerStats/flush.
 */
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using Brineria.MVCS;

namespace Brineria.Game
{
    public class UserStats : BasicStats
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(IStats), "session/stats");

        protected readonly EventID flushEventID;

        public UserStats(string typeName = null)
        {
            if (typeName == null)
                typeName = GetType().Name;

            flushEventID = routes.Require("/" + typeName + "/flush");
        }

        public override void Flush()
        {
            flushEventID.EmitData(this);
        }
    }
}
