/*
 * Keeps a UI view zone placed over the active construction and moves the camera to bring the
 * active view into the workspace area. UpdateConstructionRect caches the construction's camera
 * bounds, which UpdateViewZone and FitToScreen then read, so it has to run first. While the bounds
 * are empty, UpdateViewZone does nothing. The provider supplies the construction data, the
 * canvases and the view zone.
 */
namespace Brineria.Game.UI.uGUI.Windows {
	using System;

	using BRARIMEX;

	using UnityEngine;
	using BRARIMEX.Utility;

	using Brineria.UI.uGUI;
	using Promises;

	using CityBuilder.Grid;
	using CityBuilder.Buildings;
	using CityBuilder.Buildings.Data;

	using Brineria.Game.Commands;

	using Object = UnityEngine.Object;

	public class FitToScreenController : MonoBehaviour {
		protected Rect constructionScreenRect;
		protected Bounds constructionBounds;

		protected Vector2 positionVelocity;

		public IFitToScreenDataProvider provider;

		/// <summary>
		/// Bounds are reset to empty first, so a missing construction or icon manager leaves zone
		/// updates turned off.
		/// </summary>
		public void UpdateConstructionRect() {
			this.constructionBounds = new Bounds();
			this.constructionScreenRect = new Rect(0.5f, 0.5f, 0, 0).Normalize(ScreenWatch.size);

			var activeConstruction = this.provider.Data.ConstructionObject;
			if (activeConstruction == null) {
				return;
			}

			var targetManager = activeConstruction.BuildingIconManager;
			if (targetManager == null) {
				return;
			}

			targetManager.GetBoundsForCamera(out this.constructionBounds);
		}

		/// <summary>
		/// With animate, the zone moves toward its target through SmoothDamp with a duration of
		/// 0.4, halved to 0.2 while the camera has an active tween. Without animate, the velocity
		/// is reset and the zone jumps straight to the target.
		/// </summary>
		public void UpdateViewZone(bool animate = false) {
			var duration = 0.4f;
			if (animate) {
				var cameraControl = CameraControl.Mono;
				var isTweenActive = cameraControl != null && cameraControl.HasAnyActiveTween();

				if (isTweenActive) {
					duration *= 0.5f;
				}
			}

			var canvas = this.provider.Canvas;
			var viewZone = this.provider.ViewZone;

			var camera = Camera.main;

			var uiCam = canvas.GetCamera();
			if (this.constructionBounds == new Bounds() || uiCam == null) {
				return;
			}

			this.constructionScreenRect = new Rect((Vector2) camera.WorldToScreenPoint(this.constructionBounds.center), Vector2.zero);

			var fromPoint = uGUITools.GetScreenPosition(canvas, viewZone);
			var toPoint = this.constructionScreenRect.center;

			// A window hover point from the icon manager, when one is set, replaces the bounds
			// center as the target.
			var prof = this.provider.Data.Construction.GetPlacingBuilding();
			if (prof != null) {
				var targetManager = prof.BuildingIconManager;
				var hover = targetManager.WindowHover;
				if(hover.HasValue) {
					var value = hover.Value;
					if(value.HasValue) {
						toPoint = (Vector2)camera.WorldToScreenPoint(value.Value);
					}
				}
			}
			
			if (animate) {
				toPoint = BRARIMEXMath.SmoothDamp(fromPoint, toPoint, ref this.positionVelocity, duration);
			} else {
				this.positionVelocity = new Vector2();
			}

			toPoint = (Vector2)uGUITools.ScreenToCanvasPosition(this.provider.CacheCanvas, toPoint);
			uGUITools.SetPosition(viewZone, toPoint);
		}

		/// <summary>
		/// If the squared delta needed to enclose the active view in the workspace is at most 1,
		/// the camera movement is stopped.
		/// </summary>
		public void FitToScreen() {
			CameraControl cameraControl = CameraControl.Mono;

			Rect targetRect = uGUIRectZone.GetRect(UIZoneType.Workspace);
			var viewRect = this.provider.GetRectOfActiveView();
			var dif = ScreenView.EncloseRectDelta(targetRect, viewRect);

			if(dif.sqrMagnitude <= 1.0f) {
				cameraControl.movementDelta = Vector3.zero;
				return;
			}

			targetRect.size *= 0.95f;
			dif = ScreenView.EncloseRectDelta(targetRect, viewRect);
			dif.y *= -1;

			// The camera is given a quarter of the offset toward a pose that looks at the bounds
			// center along its current direction, so repeated calls close in on that pose.
			var unityCameraMatrix = CameraTools.GetAuxMatrix(cameraControl.camera);

			var dir = cameraControl.GetDirection();
			var cameraPoint = this.constructionBounds.center;
			var d = CameraPointViewByPoints.RecalculateDistance(unityCameraMatrix, cameraPoint, dir, true);

			unityCameraMatrix.LookAt(cameraPoint, dir, d);

			var fromPosition = cameraControl.GetPosition();
			var toPosition = unityCameraMatrix.GetPosition();

			var moveDirection = toPosition - fromPosition;
			cameraControl.movementDelta = moveDirection * 0.25f;
		}
	}
}
