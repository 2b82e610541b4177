/*
 * Adds a RoadIndex extension to IPlacingRoad that watches the "RoadIndex" property through
 * WatchProperty, passing the handler and auto flag on.
 */
using System.ComponentModel;
using BRARIMEX.Reactive;

namespace CityBuilder.Roads
{
	public static class PlacingRoadWatch
	{
		public const string RoadIndexProperty = "RoadIndex";

		public static PropertyWatch RoadIndex(this IPlacingRoad o, PropertyChangedEventHandler e, bool auto = false)
		{
			return o.WatchProperty(RoadIndexProperty, e, auto);
		}
	}
}
