/*
 * Keeps a world-space sprite over a 3D position and sizes it to fill its RectTransform on screen.
 * Update picks up the main camera lazily. Each frame it moves the sprite to the last known
 * position and then rescales it from the sprite's projected screen size.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Brineria.UI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.Views
{
	using BRARIMEX;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(RectTransform))]
	public class SpriteIconView : UState<FollowIconData>
	{
		/// <summary>
		/// Last resolved position. It is kept when the live value is unavailable, and UpdateSize
		/// reads it, so UpdatePosition must run first.
		/// </summary>
		protected Vector3 position;

		protected Camera camera;

		protected ICanvasScaler canvasScaler;

		public SpriteRenderer spriteRenderer;

		protected override void OnRender()
		{
			if (spriteRenderer)
			{
				GameResources.NextSprite(spriteRenderer, data.uri);
			}
		}

		protected void UpdatePosition()
		{
			Vector3 livePosition;
			if (LiveValue.TryGetValue(data.position3D, out livePosition))
			{
				position = livePosition;
			}
			transform.position = position;
		}

		protected void UpdateSize()
		{
			var selInfo = RectTransform;
			selInfo.localScale = new Vector3(1f, 1f, 1f);
			var spriteBounds = spriteRenderer.bounds;
			var frustum = CameraTools.GetAuxMatrix(camera);
			frustum.LookAt(position, -transform.forward,
				frustum.GetProjectionDistance(position));
			var px = frustum.GetProjection(spriteBounds);
			var screenSize = px.GetSize(Screen.width, Screen.height);
			var localSize = RectTransform.sizeDelta;
			// Uses the smaller ratio. A 100 by 50 rect over a 200 by 200 pixel sprite gives
			// min(0.5, 0.25) = 0.25, which is then multiplied by the canvas scale factor when a
			// canvas scaler was found.
			var scale = Mathf.Min(localSize.x / screenSize.x, localSize.y / screenSize.y);
			if (canvasScaler != null)
			{
				scale *= canvasScaler.scaleFactor;
			}
			selInfo.localScale = Vector3.one * scale;
			Vector3 localPivot = RectTransform.pivot;
			localPivot.z = 0.5f;
			spriteRenderer.SetPivot(position, localPivot);
		}

		protected void OnEnable()
		{
			if (canvasScaler == null)
			{
				canvasScaler = gameObject.GetComponentInParent<ICanvasScaler>();
			}
		}

		protected void Update()
		{
			if (camera == null)
			{
				camera = Camera.main;
			}

			if (camera == null)
			{
				return;
			}

			if (spriteRenderer == null)
			{
				return;
			}

			UpdatePosition();
			UpdateSize();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			this.RenderEmpty();
		}
	}
}
