/*
 * A value-type analytics event made of a name, optional route-value attributes and an optional
 * collection of target system names. The Has* queries treat a null collection like an empty one,
 * so callers can test for systems or attributes without null checks. Because it is a struct,
 * copies share the same attributes and systems references, and EqualsByName compares only the
 * name.
 */
using System.Collections.Generic;
using Brineria.Analytics.Infrastructure;
using Brineria.MVCS.Routing;
using UnityEngine;
using UnityEngine.Assertions;


namespace Brineria.Analytics
{

	/// <summary>

	/// Represents an Analytic Event.

	/// This struct is made structured to allow fluent calls from IAnalyticsSystem,

	/// to avoid clashing with IAnalyticsSystem.Event overload instance.

	/// </summary>

	public struct AnalyticEvent : IFluentEvent
	{
		/// <summary>
		/// EqualsByName compares this with string ==, so two null names count as equal.
		/// </summary>
		public string				             name;
    public IRouteValues                      attributes;    // set only on instance
    
		/// <summary>
		/// Null means no systems, so HasSystem and HasAnySystem return false instead of throwing.
		/// </summary>
		public ICollection<string> systems; // set on instance or fluent call.

		//-------------------------------------------------------------------

		public AnalyticEvent(string name)                   {this.name = name; this.attributes = null; this.systems = null;}

		public AnalyticEvent(string name, int customKey)     {this.name = name; this.attributes = null; this.systems = null;}

		public AnalyticEvent(string name, IRouteValues attributes)

		{
			this.name = name;

			this.attributes = attributes;

			this.systems = null;
		}



		//-------------------------------------------------------------------
		public string Name { get { return name; } }

		//-------------------------------------------------------------------

		public bool HasSystem(string system)        {return systems != null && systems.Contains(system);}



		//-------------------------------------------------------------------

		public bool HasAnySystem()                  {return systems != null && systems.Count > 0;}



		//-------------------------------------------------------------------

		public bool HasAnyAttribute()               { return attributes != null && attributes.Count > 0; }



		//-------------------------------------------------------------------

		public bool EqualsByName(AnalyticEvent x) { return name == x.name; }

	}
}
