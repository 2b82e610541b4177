/*
 * Hands out EventIDs per event type and name, creating each one once and then reusing it, so one
 * scope returns the same ID for the same name. EventScopeFactory keeps one scope per type plus a
 * shared scope for no type. Prefix wraps a scope so that every name gets a fixed prefix before the
 * lookup.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;


namespace Brineria.MVCS
{
	public class EventScope : IEventScope
	{
		protected readonly Dictionary<HashKey, EventID> events;

		public readonly Type eventType;
		public readonly int eventTypeKey;

		public EventScope(Type eventType)
		{
			this.eventType = eventType;
			eventTypeKey = eventType != null ? eventType.GetHashCode() : 0;
			events = new Dictionary<HashKey, EventID>(HashKey.Equality.Default);
		}

		/// <summary>
		/// Only looks up: unlike Require, it never creates an ID and returns false for an unknown
		/// name.
		/// </summary>
		public bool Get(string eventName, out EventID eventID)
		{
			var key = new HashKey(eventName);
			return events.TryGetValue(key, out eventID);
		}

		public EventID Require(string eventName)
		{
			EventID eventID;
			var key = new HashKey(eventName);
			if (events.TryGetValue(key, out eventID))
				return eventID;

			eventID = new EventID(eventType, eventName);
			events[key] = eventID;

			return eventID;
		}

		public IEventScope Prefix(string value)
		{
			if (string.IsNullOrEmpty(value))
				return this;

			return new EventScopeProxy(this, value);
		}

		private class EventScopeProxy : IEventScope
		{
			private readonly string _prefix;
			private readonly IEventScope _proxy;


			public EventScopeProxy(IEventScope proxy, string prefix)
			{
				_proxy = proxy;
				_prefix = prefix;
			}


			public bool Get(string eventName, out EventID eventID)
			{
				return _proxy.Get(_prefix + eventName, out eventID);
			}

			public EventID Require(string eventName)
			{
				return _proxy.Require(_prefix + eventName);
			}

			/// <summary>
			/// Prefixes are joined rather than stacked: a proxy with "ui." asked for Prefix("btn.")
			/// becomes a proxy over the same scope with "ui.btn.", so Require("x") there asks for
			/// "ui.btn.x".
			/// </summary>
			public IEventScope Prefix(string value)
			{
				return _proxy.Prefix(_prefix + value);
			}
		}
	}

	public static class EventScopeFactory
	{
		private static readonly EventScope defaultScope = new EventScope(null);
		private static readonly Dictionary<HashKey, EventScope> scopes = new Dictionary<HashKey, EventScope>(HashKey.Equality.Default);

		/// <summary>
		/// Only reads: returns null for a type that OfType has not yet registered, and the default
		/// scope for null.
		/// </summary>
		public static IEventScope GetByType(Type eventType)
		{
			if (eventType == null)
				return defaultScope;

			EventScope scope;
			var key = new HashKey(eventType);
			scopes.TryGetValue(key, out scope);
			return scope;
		}

		/// <summary>
		/// Creates and caches the type's scope on first use; the prefix shapes only the returned
		/// view, not the cached scope.
		/// </summary>
		public static IEventScope OfType(Type eventType, string prefix = null)
		{
			if (eventType == null)
				return defaultScope.Prefix(prefix);

			EventScope scope;
			var key = new HashKey(eventType);
			if (!scopes.TryGetValue(key, out scope))
			{
				scope = new EventScope(eventType);
				scopes[key] = scope;
			}

			return scope.Prefix(prefix);
		}

		public static IEventScope OfType<T>(string prefix = null)
		{
			return OfType(typeof(T), prefix);
		}
	}
}
