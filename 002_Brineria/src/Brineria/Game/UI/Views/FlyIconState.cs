/*
 * A flying icon's asset, its live 3D position, and an icon-only flag.
 */
using BRARIMEX;
using Brineria.ResourceSystem;
using UnityEngine;

namespace Brineria.Game.UI.Views
{
	public struct FlyIconState
	{
		public AssetUri uri;
		public ILiveValue<Vector3> position3D;
		public bool iconOnly;
	}
}
