using UnityEngine;
using Brineria;
using Brineria.Game.LevelData;

namespace Brineria.Game
{
	public class BuildServiceSys
	{

	}
}
