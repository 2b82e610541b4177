/*
 * Loads an asset of type T by its GUID through GameResources.
 */
using Brineria.ResourceSystem;

namespace Brineria.Game
{
	public class ResourceSystemController
	{
		public T ResourceByGuid<T>(string guid) where T : UnityEngine.Object
		{
			return GameResources.Load<T>(guid);
		}
	}
}
