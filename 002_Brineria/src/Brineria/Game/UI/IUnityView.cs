/*
 * Gives access to the Unity GameObject that backs a view.
 */
using UnityEngine;

namespace Brineria.Game.UI
{
	public interface IUnityView
	{
		GameObject GameObject { get; }
	}
}
