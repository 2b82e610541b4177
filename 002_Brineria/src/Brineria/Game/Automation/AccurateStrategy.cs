using CityBuilder.Buildings.Data;
using Brineria.Automation;
using Brineria.Game.AI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.Automation
{
	/// <summary>
	/// Most accurate and slowest strategy.
	/// Performs most part of the UI and game flow operations.
	/// </summary>
	public class AccurateStrategy : ScriptableStrategy
	{
		protected AccurateStrategy() : base()
		{
			// Gives each unit up to 60 units of time, as the slow UI-heavy flow needs.
			unitTimeout = 60;
		} // ctor
	} // class AccurateStrategy
} // namespace Brineria.Game.Automation
