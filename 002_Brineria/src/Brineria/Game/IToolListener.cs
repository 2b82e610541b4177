using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// Follows a drag tool: each pointer ray while dragging, then the end of the drag.
	/// </summary>
	public interface IToolListener
	{
		void Update(Ray ray);
		void Complete();
	}
}
