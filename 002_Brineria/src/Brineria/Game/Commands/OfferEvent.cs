/*
 * Declares the player-offer event templates, all typed on PlayerOffer, from two scopes: five are
 * looked up by route suffixes under "game/player/offer", and two by plain names in a scope created
 * with no route.
 */
using System.Linq;
using Brineria.MVCS;

namespace Brineria.Game.Commands
{
    public struct OfferEvent
    {
        /// <summary>
        /// Created with a null route, so BUY_INVOKE and SHOW_INVOKE below are required by bare
        /// names rather than by route suffixes.
        /// </summary>
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(OfferEvent), null);

        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(OfferEvent), "game/player/offer");

        public static readonly EventTemplate<PlayerOffer> SHOW = (EventTemplate<PlayerOffer>)routes.Require("/show");
        public static readonly EventTemplate<PlayerOffer> ACTIVE = (EventTemplate<PlayerOffer>)routes.Require("/active");
        public static readonly EventTemplate<PlayerOffer> EXPIRE = (EventTemplate<PlayerOffer>)routes.Require("/expire");
        public static readonly EventTemplate<PlayerOffer> INACTIVE = (EventTemplate<PlayerOffer>)routes.Require("/inactive");
        public static readonly EventTemplate<PlayerOffer> BUY_SUCCESS = (EventTemplate<PlayerOffer>)routes.Require("/buy/success");

        public static readonly EventTemplate<PlayerOffer> BUY_INVOKE = (EventTemplate<PlayerOffer>)events.Require("OFFER_BUY_INVOKE");
        public static readonly EventTemplate<PlayerOffer> SHOW_INVOKE = (EventTemplate<PlayerOffer>)events.Require("OFFER_SHOW_INVOKE");
    }
}
