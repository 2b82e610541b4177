/*
 * An icon asset paired with the live 3D position it follows.
 */
using BRARIMEX;
using Brineria.ResourceSystem;
using UnityEngine;

namespace Brineria.Game.UI.Views
{
	public struct FollowIconData
	{
		public AssetUri uri;
		public ILiveValue<Vector3> position3D;
	}
}
