/*
 * Extends TokenizationContext with one child context per event ID. Each child is created on first
 * request from the application context and reused after that. TokenizeEvent runs the child
 * registered under default(EventID) on every event's data, then runs the child registered for that
 * event's own ID.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.MVCS.Routing
{
    public class EventTokenizationContext : TokenizationContext, IEventTokenizationContext
    {
        protected Dictionary<EventID, TokenizationContext> eventHooks;

        public void TokenizeEvent(IEvent e, IRouteValues tokens)
        {
            if (e == null) { return; }
            if (eventHooks == null) { return; }
            if (eventHooks.Count < 1) { return; }

            TokenizationContext context;
            if (eventHooks.TryGetValue(default(EventID), out context)) { context.Tokenize(e.Data, tokens); }
            if (eventHooks.TryGetValue(e.ID, out context)) { context.Tokenize(e.Data, tokens); }
        }

        public TokenizationContext RequireEventContext(EventID eventID = default(EventID))
        {
            if (eventHooks == null)
            {
                eventHooks = new Dictionary<EventID, TokenizationContext>(EventID.Equality.Default);
            }

            TokenizationContext context;
            if (eventHooks.TryGetValue(eventID, out context)) { return context; }

            // ApplicationContext must be set before the first request for an ID that has no
            // context yet.
            context = applicationContext.GetObject<TokenizationContext>();
            eventHooks[eventID] = context;

            return context;
        }

        public void AddEventTokenization<T>(EventTemplate<T> identity, Tokenizer<T> tokenizer)
        {
            // identity.key selects the event's child context. The child's Add uses Dictionary.Add,
            // so registering a second tokenizer for the same type on the same event throws.
            RequireEventContext(identity.key).Add<T>(tokenizer);
        }

        public void AddEventTokenization<T>(EventTemplate<T> identity, TokenizeDelegate<T> tokenizer)
        {
            RequireEventContext(identity.key).Add<T>(tokenizer);
        }
    }
}
