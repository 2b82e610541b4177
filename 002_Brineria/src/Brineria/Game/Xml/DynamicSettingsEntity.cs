using System.Collections.Generic;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// The tunable settings file: the game settings and every building's settings.
	/// </summary>
	public class DynamicSettingsEntity
	{
		public GameSettingsEntity settings;
		public List<BuildSettingsEntity> buildSettings = new List<BuildSettingsEntity>();
	}
}
