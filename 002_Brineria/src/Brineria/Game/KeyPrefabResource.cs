/*
 * An empty Unity component that marks a GameObject with this type.
 */
using UnityEngine;

namespace Brineria.Game
{
	public class KeyPrefabResource : MonoBehaviour
	{
	}
}
