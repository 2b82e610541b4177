using BRARIMEX.Collections;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Named values of a view, raising a property change for each value set.
	/// </summary>
	[System.Serializable]
	public class UIViewData : PropertyCollection
	{
	}
}
