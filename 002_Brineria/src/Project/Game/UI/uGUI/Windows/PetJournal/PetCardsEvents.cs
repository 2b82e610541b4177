/*
 * Declares the pet card events, each carrying an AvailablePet and registered by name in one scope
 * tied to this type. Views emit them through their dispatcher, for example PET_INFO on a card
 * click, and listeners subscribe to the same static templates.
 */
using Brineria.Game;
using Brineria.MVCS;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class PetCardsEvents
    {
        /// <summary>
        /// This field must stay first, because static fields initialize in textual order and every
        /// event below calls Require on this scope.
        /// </summary>
        static readonly IEventScope events = EventScopeFactory.OfType(typeof(PetCardsEvents));
        public static readonly EventTemplate<AvailablePet> PET_BUY_OFFER = events.Require("PET_BUY_OFFER");
        public static readonly EventTemplate<AvailablePet> PET_FIND = events.Require("PET_FIND");
        public static readonly EventTemplate<AvailablePet> PET_GET_CARVINGS = events.Require("PET_GET_CARVINGS");
        public static readonly EventTemplate<AvailablePet> PET_EXCHANGE = events.Require("PET_EXCHANGE");
        public static readonly EventTemplate<AvailablePet> PET_PLACE = events.Require("PET_PLACE");
        public static readonly EventTemplate<AvailablePet> PET_CHALLENGE = events.Require("PET_CHALLENGE");
        public static readonly EventTemplate<AvailablePet> PET_INFO = events.Require("PET_INFO");
        public static readonly EventTemplate<AvailablePet> CHALLENGE = events.Require("CHALLENGE");
        public static readonly EventTemplate<AvailablePet> PET_SHOW_OFFER = events.Require("PET_SHOW_OFFER");
    }
}
