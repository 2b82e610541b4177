using UnityEngine;

namespace Brineria.Game.UI
{
	/// <summary>
	/// States made of game objects, switched on and off.
	/// </summary>
	public class GOCollection : StateCollection<GameObject>
	{
		protected override bool SwitchViewVisibility(GameObject view, bool visible)
		{
			view.SetActive(visible);
			return true;
		}
	}
}
