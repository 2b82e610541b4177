/*
 * Marks a type that can return the asset URI of its icon.
 */
using Brineria.ResourceSystem;

namespace Brineria.Game
{
	public interface IHaveIcon
	{
		AssetUri GetIconPath();
	}
}
