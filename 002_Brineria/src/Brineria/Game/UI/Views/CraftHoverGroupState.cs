/*
 * A group of craft hover icons placed at one live 3D position.
 */
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.UI.Views
{
	public struct CraftHoverGroupState
	{
		public IList<CraftHoverState> items;
		public ILiveValue<Vector3> position3D;
	}
}
