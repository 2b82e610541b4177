/*
 * Tracks requests to hide kinds of game hover UI, using reference-counted Tickets. Each
 * GameHoverType flag maps to one slot in hoverHideTickets, whose Tickets object is created lazily
 * on the first CreateHideTicket. Each Tickets has its PropertyChanged handler attached, so that
 * any change recomputes a visibility mask. A kind counts as hidden while its slot holds an active
 * ticket. SetHoversVisible shows or hides the matching uGUI elements found through the registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;

namespace Brineria.Game
{
    public class UIService
    {
        /// <summary>
        /// Only one slot exists, so only flag bit 0 is checked by CanBeVisible.
        /// </summary>
        private const int HoverTicketsCapacity = 1;

        protected readonly IList<Tickets> hoverHideTickets;

        public UIService()
        {
            hoverHideTickets = new List<Tickets>(HoverTicketsCapacity);
            // Expand is called here because GetLazyHideTickets and HasHideTicket index the list
            // directly, without a bounds check.
            hoverHideTickets.Expand(HoverTicketsCapacity);
        }

        /// <summary>
        /// Returns null when the flag maps to a negative index. The ticket is created with this
        /// service as its owner.
        /// </summary>
        public Tickets.Ticket CreateHideTicket(GameHoverType flags)
        {
            var tickets = GetLazyHideTickets(flags);
            return tickets == null ? null : tickets.Create(this);
        }

        /// <summary>
        /// Returns false as soon as any requested flag in the checked range has an active hide
        /// ticket. None, or flags with no tickets, give true.
        /// </summary>
        public bool CanBeVisible(GameHoverType types)
        {
            for (int i = 0; i < HoverTicketsCapacity; i++)
            {
                var type = (GameHoverType)(byte)(1 << i);
                if ((types & type) != type)
                {
                    continue;
                }
                if (HasHideTicket(type))
                {
                    return false;
                }
            }
            return true;
        }

        protected GameHoverType GetHoversVisibility()
        {
            int visibility = 0;
            for (int i = hoverHideTickets.Count - 1; i >= 0; i--)
            {
                Tickets tickets = hoverHideTickets[i];
                if (tickets == null || !tickets.HasActive())
                {
                    // Slot i stands for flag bit i, the reverse of the shift in
                    // GetHideTicketIndex; a slot with no tickets or none active counts as visible.
                    visibility |= (1 << i);
                }
            }
            return (GameHoverType)(byte)visibility;
        }

        protected void UpdateHoversState()
        {
            GameHoverType visibility = GetHoversVisibility();
            UpdateHoversState(visibility);
        }

        protected void UpdateHoversState(GameHoverType visibility)
        {
        }
        
        protected void SetHoversVisible(GameHoverType type, bool setVisible)
        {
            if (type == GameHoverType.None)
            {
                return;
            }
            // The pooled lists are returned at the end of the method, after the registry lookup
            // and visibility changes.
            List<System.Type> tempTypes = BRARIMEX.Collections.ListPool<System.Type>.Lazy.Get();
            List<uGUIObject> tempUiObjects = BRARIMEX.Collections.ListPool<uGUIObject>.Lazy.Get();
            // Only the Miniatures flag is mapped to an element type. Other flags add no types to
            // the lookup.
            if ((type & GameHoverType.Miniatures) != 0)
            {
                tempTypes.Add(typeof(uGUICreatureWorkExecution));
            }
            var uiRegistry = uGUIRegistry.Mono;
            uiRegistry.GetObjects(tempTypes, tempUiObjects);
            tempUiObjects.TryForEach(x => { (x as uGUIElement).SetVisible(setVisible, true); });
            BRARIMEX.Collections.ListPool<System.Type>.Lazy.Return(tempTypes);
            BRARIMEX.Collections.ListPool<uGUIObject>.Lazy.Return(tempUiObjects);
        }

        protected Tickets GetLazyHideTickets(GameHoverType type)
        {
            int index = GetHideTicketIndex(type);
            if (index < 0)
            {
                return null;
            }
            var tickets = hoverHideTickets[index];
            if (tickets != null)
            {
                return tickets;
            }
            // The handler is attached before the state update, so later ticket changes also
            // refresh visibility.
            tickets = new Tickets();
            hoverHideTickets[index] = tickets;
            tickets.PropertyChanged += OnHoverTicketPropertyChanged;
            UpdateHoversState();
            return tickets;
        }

        protected void OnHoverTicketPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            UpdateHoversState();
        }

        protected bool HasHideTicket(GameHoverType hoverType)
        {
            int index = GetHideTicketIndex(hoverType);
            if (index < 0)
            {
                return false;
            }
            var tickets = hoverHideTickets[index];
            return tickets != null && tickets.HasActive();
        }

        protected static int GetHideTicketIndex(GameHoverType hoverType)
        {
            // Flag value 1 shifts to index 0 and flag value 2 to index 1.
            return (byte)hoverType >> 1;
        }
    }
}
