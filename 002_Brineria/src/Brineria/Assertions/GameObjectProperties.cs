using System.Collections.Generic;
using UnityEngine;

namespace Brineria.Assertions
{
	/// <summary>
	/// Named game objects a prefab points out, such as where its icon sits.
	/// </summary>
	public class GameObjectProperties : MonoBehaviour
	{
		public List<GameObjectProperty> properties = new List<GameObjectProperty>();

		public bool TryGetByName(string name, out GameObjectProperty property)
		{
			if (properties != null)
			{
				for (int i = 0; i < properties.Count; i++)
				{
					if (properties[i].PropertyName == name)
					{
						property = properties[i];
						return true;
					}
				}
			}
			property = default(GameObjectProperty);
			return false;
		}
	}
}
