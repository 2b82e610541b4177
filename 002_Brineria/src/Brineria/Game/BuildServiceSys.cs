/*
 * Declares an empty class in the game namespace with no members.
 */
using UnityEngine;
using Brineria;

namespace Brineria.Game
{
	public class BuildServiceSys
	{

	}
}
