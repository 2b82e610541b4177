/*
 * Shows an icon on the canvas above a 3D world position. OnRender sets the sprite and places it,
 * and LateUpdate places it again every frame so the icon follows a moving target. If the position
 * cannot be resolved, the icon stays where it was. Disabling the view renders empty data.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brineria.Game.UI.Views
{
	public class FollowIconView2D : UState<FollowIconData>
	{
		public readonly ButtonLinks @_ = new ButtonLinks();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(@_, gameObject);
		}

		protected override void OnRender()
		{
			GameResources.NextOverrideSprite(@_.Icon, data.uri);
			UpdatePosition();
		}

		protected void UpdatePosition()
		{
			Vector3 pos;
			if (LiveValue.TryGetValue<Vector3>(data.position3D, out pos) == false)
			{
				return;
			}

			var localPoint = uGUITools.WorldToCanvasPosition(@_.Icon.canvas, pos);
			uGUITools.SetPosition(RectTransform, localPoint);
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			UpdatePosition();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			this.RenderEmpty();
		}
	}
}
