/*
 * Exposes a GameObject's render bounds as a camera view target: the component builds a nested
 * bounds view, and Awake installs it as the proxy and binds it to this component's GameObject.
 */
namespace Brineria.Game
{
	using UnityEngine;
	using BRARIMEX;
	using System.Runtime.CompilerServices;
	using BRARIMEX.Extensions;
	using BRARIMEX.Utility;

	public class CameraPointViewOfGameObject : CameraPointViewProxyComponent
	{
		protected readonly CameraPointViewByGameObjectBounds objectView;

		public CameraPointViewOfGameObject()
		{
			objectView = new CameraPointViewByGameObjectBounds();
		}

		protected override void Awake()
		{
			base.Awake();
			proxy = objectView;
			objectView.gameObject = gameObject;
		}
			
		public class CameraPointViewByGameObjectBounds : CameraPointViewByBounds
		{
			public GameObject gameObject;
				
			/// <summary>
			/// Returns 0 with the object's render bounds, including children, or -1 with empty
			/// bounds when no object is bound.
			/// </summary>
			public override int GetBounds(out Bounds bounds)
			{
				if (gameObject != null)
				{
					bounds = gameObject.transform.GetRenderBounds(
						includeSelf: true, 
						includeChildren: true);
					
					return 0;
				}
				
				bounds = new Bounds();
				
				return -1;
			}
		}
	}
}
