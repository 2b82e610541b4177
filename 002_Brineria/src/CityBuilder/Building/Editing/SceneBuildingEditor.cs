namespace CityBuilder.Building.Editing
{
	/// <summary>
	/// The names of the building editor's watched properties.
	/// </summary>
	public static class SceneBuildingEditor
	{
		public const string InEditModeProperty = "InEditMode";
		public const string BuildingMoverProperty = "BuildingMover";
		public const string BuildingEditingOperationProperty = "BuildingEditingOperation";
	}
}
