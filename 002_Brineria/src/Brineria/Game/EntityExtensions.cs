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
	}
}
