using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Automation
{
	/// <summary>
	/// A tracked analytics event: its name, the systems it went to, a copy of its attributes and
	/// when it was tracked (UTC).
	/// </summary>
	public class AnalyticEventHistoryEntry
	{
		public string name;
		public ICollection<string> systems;
		public PackList attributes;
		public DateTime utc;
	}
}
