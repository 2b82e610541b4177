/*
 * Carries a player and a quest as the payload of quest events, and declares those event templates
 * under a route scope whose template contains a {quest_type} placeholder.
 */
using Brineria.MVCS;

namespace Brineria.Game {
    public struct PlayerQuestEvent {
        //fields / properties
        public Player player;
        public QuestData quest;

        //constructors
        public PlayerQuestEvent(Player player, QuestData quest) {
            this.player = player;
            this.quest = quest;
        }
        //API
        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerQuestEvent), "game/player/{quest_type}");
        /// <summary>
        /// routes must already hold a value when these lines run; that holds because it is declared
        /// above them and static initializers run in textual order.
        /// </summary>
        public static readonly EventTemplate<PlayerQuestEvent> START = (EventTemplate<PlayerQuestEvent>)routes.Require("/start");
        public static readonly EventTemplate<PlayerQuestEvent> ACTIVATE = (EventTemplate<PlayerQuestEvent>)routes.Require("/activate");
        public static readonly EventTemplate<PlayerQuestEvent> DONE = (EventTemplate<PlayerQuestEvent>)routes.Require("/done");
        public static readonly EventTemplate<PlayerQuestEvent> ADVANCE_THIRD = (EventTemplate<PlayerQuestEvent>)routes.Require("/advance_third");
        /// <summary>
        /// COLLECT_ITEM takes a GameEntityCount as a second argument alongside the quest event.
        /// </summary>
        public static readonly EventTemplate<PlayerQuestEvent, GameEntityCount> COLLECT_ITEM = (EventTemplate<PlayerQuestEvent, GameEntityCount>)routes.Require("/collect/item");
    }
}
