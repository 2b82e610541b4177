/*
 * Serializable pair of a name and a Unity GameObject reference.
 */
using System;
using UnityEngine;

namespace Brineria.Game
{
	[Serializable]
	public class NameGameObject
	{
		public string name;
		public GameObject gameObject;
	}
}
