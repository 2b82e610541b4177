/*
 * Exposes read-only construction context data to whoever holds the provider.
 */
using UnityEngine;
using BRARIMEX;

using Brineria.Game.UI.Data;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IConstructionContextDataProvider
    {
		ConstructionContextData Data{get;}
    }
}
