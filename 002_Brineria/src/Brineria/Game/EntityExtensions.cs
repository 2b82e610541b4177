namespace Brineria.Game
{
	public static class EntityExtensions
	{
		/// <summary>
		/// The entity's name is the key of its text; an entity without a name gives null.
		/// </summary>
		public static string Localize(this IHaveName named)
		{
			string name = named != null ? named.Name : null;
			return string.IsNullOrEmpty(name) ? null : Lang.GetText(name);
		}

		/// <summary>
		/// Caches the entity in field when it is the one with this ID (or null); another entity is
		/// refused and the field is left as it was.
		/// </summary>
		public static bool LinkByID<T>(this T value, ref T field, int id) where T : class, IHaveID
		{
			if (value != null && value.ID != id)
				return false;
			field = value;
			return true;
		}

		public static BuildSettingsEntity GetSettings(this BuildingEntity building)
		{
			return building != null ? building.Settings : null;
		}
	}
}
