/*
 * Records analytic events as timestamped entries, each with its own copy of the event's
 * attributes. Entries are kept in arrival order and also in a per-name index, so callers can fetch
 * or count events by name. Each entry object is shared by the ordered list and its name bucket.
 * Clear empties both together so the two views never disagree.
 */
using System;
using System.Collections.Generic;
using Brineria.Analytics;
using Brineria.MVCS.Routing;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Automation
{
	public class AnalyticEventHistory
	{
		public readonly IList<AnalyticEventHistoryEntry> entries;
		protected readonly IDictionary<string, IList<AnalyticEventHistoryEntry>> byEventName;

		public AnalyticEventHistory()
		{
			entries = new DynamicArray<AnalyticEventHistoryEntry>();
			// Names are compared ignoring case, so "Level_Up" and "LEVEL_UP" land in one bucket.
			byEventName = new Dictionary<string, IList<AnalyticEventHistoryEntry>>(StringComparer.OrdinalIgnoreCase);
		}
		
		public void Track(AnalyticEvent e)
		{
			var entry = new AnalyticEventHistoryEntry
			{
				 name = e.name,
				 systems = e.systems,
				 attributes = new PackList(),
				 utc = DateTime.UtcNow,
			};

			var attributes = e.attributes;
			foreach(var key in attributes.Keys)
				entry.attributes.Write(new PackKey(key.value), attributes[key], true);
			entry.attributes.TrimExcess();
			
			this.entries.Add(entry);
			
			// track by name
			IList<AnalyticEventHistoryEntry> history;
			if(!byEventName.TryGetValue(entry.name, out history))
			{
				history = new DynamicArray<AnalyticEventHistoryEntry>();
				byEventName[entry.name] = history;
			}
			
			history.Add(entry);
		}

		/// <summary>
		/// Appends matches to results without clearing it first; an unknown name adds nothing.
		/// </summary>
		public void GetByName(string eventName, IList<AnalyticEventHistoryEntry> results)
		{
			IList<AnalyticEventHistoryEntry> history;
			if(byEventName.TryGetValue(eventName, out history))
				results.AddRange(history);
		}

		public int GetCountByName(string eventName)
		{
			IList<AnalyticEventHistoryEntry> history;
			if(!byEventName.TryGetValue(eventName, out history))
				return 0;
			
			return history.Count;
		}

		public void Clear()
		{
			entries.Clear();
			byEventName.Clear();
		}
	}
}
