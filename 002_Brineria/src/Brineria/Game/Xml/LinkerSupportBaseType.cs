namespace Brineria.Game.Xml
{
	public enum LinkerSupportBaseType
	{
		/// <summary>
		/// Class is the only member, so it is also the default.
		/// </summary>
		Class
	}
}
