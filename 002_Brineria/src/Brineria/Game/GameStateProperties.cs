/*
 * Keeps named boolean flags about player interaction in a property collection. Each flag has a
 * string key constant and a property that reads false when the key has never been set.
 * FlowVisualsBroken combines six of them into one answer.
 */
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class GameStateProperties : PropertyCollection
	{
		public GameStateProperties()
		{ }

		/// <summary>
		/// These strings are the keys actually stored in the collection, so other code reading the
		/// collection by raw key must use the string values, not the constant names.
		/// </summary>
		public static readonly string PLAYER_MOVE_CAMERA = "PLAYER_MOVE_CAMERA";
		public static readonly string PLAYER_SCALE_CAMERA = "PLAYER_SCALE_CAMERA";
		public static readonly string FIND_ITEM_REQUESTED = "FIND_ITEM_PRESSED";
		public static readonly string CLICKED_ON_BUILDING = "CLICKED_ON_BUILDING";
		public static readonly string BUILDING_PREVIEW = "BUILDING_PREVIEW";
		public static readonly string BROKEN_PROGRAMMATICALLY = "BROKEN_PROGRAMMATICALLY";
		public static readonly string HIRE_CLICKED = "HIRE_CLICKED";
		public static readonly string NON_FLOW_WINDOW_OPEN = "NON_FLOW_WINDOW_OPEN";

		/// <summary>
		/// Reading an unset key gives false, so a fresh instance reports every flag as off.
		/// </summary>
		public bool PlayerCameraMoved { get { return this.GetValue<bool>(PLAYER_MOVE_CAMERA, false); } set { this[PLAYER_MOVE_CAMERA] = value; } }
		public bool PlayerCameraScaled { get { return this.GetValue<bool>(PLAYER_SCALE_CAMERA, false); } set { this[PLAYER_SCALE_CAMERA] = value; } }
		public bool FindItemRequested { get { return this.GetValue<bool>(FIND_ITEM_REQUESTED, false); } set { this[FIND_ITEM_REQUESTED] = value; } }
		public bool ClickedOnBuilding { get { return this.GetValue<bool>(CLICKED_ON_BUILDING, false); } set { this[CLICKED_ON_BUILDING] = value; } }
		public bool BuildingPreview { get { return this.GetValue<bool>(BUILDING_PREVIEW, false); } set { this[BUILDING_PREVIEW] = value; } }
		public bool BrokenProgrammatically { get { return this.GetValue<bool>(BROKEN_PROGRAMMATICALLY, false); } set { this[BROKEN_PROGRAMMATICALLY] = value; } }
		public bool HireButtonClicked { get { return this.GetValue<bool>(HIRE_CLICKED, false); } set { this[HIRE_CLICKED] = value; } }
		public bool NonFlowWindowOpen { get { return this.GetValue<bool>(NON_FLOW_WINDOW_OPEN, false); } set { this[NON_FLOW_WINDOW_OPEN] = value; } }
	}

	public static class GameStatePropertiesExtensions
	{
		/// <summary>
		/// Returns true when any one of six flags is set. PlayerCameraScaled and HireButtonClicked
		/// do not count here.
		/// </summary>
		public static bool FlowVisualsBroken(this GameStateProperties gameStateProperties)
		{
			// For example, with only BuildingPreview set, the first five ORs leave false and
			// BuildingPreview turns the result true.
			var result = false;
			result |= gameStateProperties.PlayerCameraMoved;
			result |= gameStateProperties.ClickedOnBuilding;
			result |= gameStateProperties.BrokenProgrammatically;
			result |= gameStateProperties.BuildingPreview;
			result |= gameStateProperties.FindItemRequested;
			result |= gameStateProperties.NonFlowWindowOpen;
			return result;
		}
	}
}
