using Brineria.Game;
using Brineria.MVCS;
using BRARIMEX.Collections;

namespace Project.Game.UI.uGUI.Windows.PetInfo
{
    /// <title> PetInfoEvents </title>
    /// <language> EN </language>
    /// <order> 100 Events </order>
    /// <section> Pet </section>
    /// <description> 
    /// Events for managing pet info window.
    /// </description>
    public struct PetInfoEvents
    {
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PetInfoEvents));

        /// <summary> 
        /// Notification event to show pet info window.
        /// </summary>
        public static readonly EventTemplate<AvailablePet> SHOW_PET = (EventTemplate<AvailablePet>)events.Require("SHOW_PET");

        /// <summary> 
        /// Notification event to show next pet info window.
        /// </summary>
        public static readonly EventTemplate<AvailablePet> SHOW_NEXT_PET = (EventTemplate<AvailablePet>)events.Require("SHOW_NEXT_PET");

        /// <summary> 
        /// Notification event to show previous pet info window.
        /// </summary>
        public static readonly EventTemplate<AvailablePet> SHOW_PREV_PET = (EventTemplate<AvailablePet>)events.Require("SHOW_PREV_PET");

        /// <summary> 
        /// Notification event that the pet info window has finished showing.
        /// </summary>
        public static readonly EventTemplate FINISH_PET_SHOW = (EventTemplate)events.Require("FINISH_PET_SHOW");

        /// <summary> 
        /// Command event to use rush pet feeding.
        /// </summary>
        public static readonly EventTemplate RUSH_PET_FEEDING = (EventTemplate)events.Require("RUSH_PET_FEEDING");

        /// <summary> 
        /// Command event to open window with pet snacks offers.
        /// </summary>
        public static readonly EventTemplate GET_CARVINGS = (EventTemplate)events.Require("GET_CARVINGS");

        /// <summary> 
        /// Command event to feed pet using pet snack.
        /// </summary>
        public static readonly EventTemplate<PlayerPet> FEED_PET_BY_PET_SNACK = (EventTemplate<PlayerPet>)events.Require("FEED_PET_BY_PET_SNACK");

        /// <summary> 
        /// Notifiation event for pet which was succesfully feeded using pet snack. 
        /// </summary>
        public static readonly EventTemplate<PlayerPet, DynamicArray<GameEntityTransfer>> PET_FEEDED_BY_SNACK = (EventTemplate<PlayerPet, DynamicArray<GameEntityTransfer>>)events.Require("PET_FEEDED_BY_SNACK");
    }
}
