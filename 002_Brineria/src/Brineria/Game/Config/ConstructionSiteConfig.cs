/*
 * Settings object bound by ConfigPath to a resource, holding possible construction sites as
 * strings.
 */
using System.Collections.Generic;
using Brineria.IO;

namespace Brineria.Game.Config
{
	[ConfigPath("Resources/Settings/ConstructionSiteConfig")]
	public class ConstructionSiteConfig : ConfigFile<ConstructionSiteConfig>
	{
		public List<string> possibleConstructionSites = new List<string>();

	}
}
