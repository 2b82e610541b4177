/*
 * Pairs an image asset URI with a background colour.
 */
using Brineria.ResourceSystem;
using UnityEngine;

namespace Project.Game.UI.Windows.Loading
{
	public struct SplashState
	{
		public AssetUri imgUri;
		public Color backColor;
	}
}
