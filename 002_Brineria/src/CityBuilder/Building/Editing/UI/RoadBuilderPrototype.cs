using System.ComponentModel;
using BRARIMEX.Reactive;

namespace CityBuilder.Building.Editing.UI
{
	public static class RoadBuilderPrototype
	{
		public const string RoadBuildModeProperty = "RoadBuildMode";

		/// <summary>
		/// Watches changes of RoadBuildMode; justReport is handed on to WatchProperty.
		/// </summary>
		public static PropertyWatch RoadBuildModeWatch(this SceneRoadBuilder o, PropertyChangedEventHandler e, bool justReport = false)
		{
			return o.WatchProperty(RoadBuildModeProperty, e, justReport);
		}
	}
}
