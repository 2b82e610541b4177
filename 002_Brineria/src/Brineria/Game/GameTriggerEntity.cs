/*
 * Base for trigger settings: each subclass maps its data to a RuntimeTrigger, and Subscribe
 * creates that trigger and links it back to these settings. A flags byte holds options such as
 * LookIntoThePast.
 */
using Brineria.Game;
using BRARIMEX;

namespace Brineria.Game
{
    public abstract class GameTriggerEntity
    {
        protected Bit8 flags = 0;

        /// <summary>
        /// Bit 0 of flags.
        /// </summary>
        protected static int LOOK_INTO_THE_PAST = 1 << 0;

        public bool LookIntoThePast
        {
            get { return flags[LOOK_INTO_THE_PAST]; }
            set { flags[LOOK_INTO_THE_PAST] = value; }
        }

        public RuntimeTrigger Subscribe(GameService service)
        {
            var trigger = this.GetRuntimeTrigger(service);
            // A null result is passed through unchanged.
            if(trigger != null)
                trigger.entity = this;
            return trigger;
        }

        protected abstract RuntimeTrigger GetRuntimeTrigger(GameService service);
    }
}
