/*
 * Bot settings asset holding a default strategy and a list searched by type.
 */
using System.Collections.Generic;
using Brineria.Automation;
using Brineria.IO;

namespace Brineria.Game.Automation
{
	[ConfigPath("Resources/Settings/PlayerAutomationConfig")]
	public class PlayerAutomationConfig : ConfigFile<PlayerAutomationConfig>
	{
		public ScriptableStrategy defaultStrategy;
		public List<ScriptableStrategy> strategies;
		
		public T GetStrategy<T>()
			where T : class, IAutomationStrategy
		{
			// Returns the first entry that is a T, or null if the list is missing or holds none.
			if(strategies == null)
				return null;

			for(int i = 0, count = strategies.Count; i < count; i++)
			{
				var strategy = strategies[i];
				if(strategy is T)
					return strategy as T;
			}

			return null;
		}
	}
}
