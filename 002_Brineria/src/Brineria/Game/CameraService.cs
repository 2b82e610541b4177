/*
 * Static helpers that steer the shared CameraControl.Mono camera and ray-cast the scene for it.
 * Focus helpers turn a building, decor or point into a direction, bounds and size limits, then
 * either write these into a camera view object or call the camera's own focus methods. The zoom
 * helpers pick a neighbouring preset from the camera config and add the gap to the camera's shift
 * and rotation deltas. WaitForFollowComplete wraps a coroutine in a promise that waits until the
 * follow deviation is small or half a second has passed. The raycast helpers combine Unity
 * physics, the terrain manager and the camera's terrain physics layers, and mostly keep the higher
 * hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria;
using Brineria.MVCS;
using Brineria.UI;
using CityBuilder.Buildings.Data;
using System.Linq;
using Object = UnityEngine.Object;

namespace Brineria.Game
{

	public class CameraService
	{
		/// <summary>
		/// Rect spanning x 0.15 to about 0.85 and y 0.20 to 0.80, wrapped in a ScreenView;
		/// FitScreenPoint derives its drag from it.
		/// </summary>
		public static readonly ScreenView ViewArea;

		static CameraService()
		{
			ViewArea = new ScreenView(new Rect(0.15f, 0.20f, 0.70000005f, 0.6f));
		}

		public static IPromise WaitForFollowComplete()
		{
			// The promise follows the routine below, which ends at once when there is no camera
			// and otherwise waits at least until the end of the first frame.
			return PromiseHelpers.AsPromise(WaitForFollowCompleteRoutine());
		}

		private static IEnumerator WaitForFollowCompleteRoutine()
		{
			CameraControl cameraView = CameraControl.Mono;
			if (cameraView == null)
				yield break;

			//Рутина висит 1 кадр, предполагаягая что в любом случае за 1 кадр будет стабильная дистанция о которой можно думать 
			yield return new WaitForEndOfFrame();

			// Добавляем таймаут
			float timeout = 0.5f;
			// Flag set by the Delay callback after 0.5 s; the loop below checks it each frame.
			var hasTimedOut = new Box<bool>();
			PromiseHelpers.Delay(timeout).Done(() => { hasTimedOut.value = true; });
			// Polls once per frame and stops when the follow target is reached or the timeout flag
			// is set, whichever comes first.
			while (!FollowReached(cameraView) && !hasTimedOut.value)
			{
				yield return null;
			}
		}

		/// <summary>
		/// True when the camera has no follow target, or when both point and direction deviation
		/// are shorter than threshold. Squared lengths are compared, e.g. threshold 0.3 gives 0.09,
		/// so a point deviation of (0.2, 0.2, 0) with squared length 0.08 passes.
		/// </summary>
		private static bool FollowReached(CameraControl cameraView, float threshold = 0.3f)
		{
			float _thresholdMagnitude = threshold * threshold;

			if (!cameraView.HasFollowTarget())
				return true;
			CameraPointViewInfo m = cameraView.FollowDeviation;
			return m.point.sqrMagnitude < _thresholdMagnitude && m.direction.sqrMagnitude < _thresholdMagnitude;
		}

		#region Local

		/// <summary>
		/// Shortcut to the shared camera; the overloads in this region pass it on to the
		/// camera-taking overloads below.
		/// </summary>
		public static CameraControl PlayerCamera
		{
			get { return CameraControl.Mono; }
		}

		public static bool FocusConstructionFront(PlayerBuilding construction)
		{
			return FocusConstructionFront(PlayerCamera, construction);
		}

		public static bool MoveToConstruction(PlayerBuilding construction, bool smooth=true)
		{
			return MoveToConstruction(PlayerCamera, construction, smooth);
		}

		public static bool FitMousePoint(bool smooth = true)
		{
			return FitMousePoint(PlayerCamera, smooth);
		}

		#endregion

		#region Dynamic Controls

		#region Main

		public static bool FocusConstructionFront(CameraControl camera, PlayerBuilding construction)
		{
			// Converts to the placing building through GetPlacingBuilding and reuses the
			// IPlacingBuilding overload.
			return FocusConstructionFront(camera, construction.GetPlacingBuilding());
		}

		public static bool FocusConstructionFront(CameraControl camera, IPlacingBuilding construction)
		{
			if (camera == null || construction == null)
				return false;

			// Passes pitch 30, yaw offset -30 and size range 0.5 to 1; a negative result from the
			// camera counts as failure.
			return camera.FocusToConstructionFaceByZone(construction, rotateX: 30, deltaRotateY: -30, minSize: 0.5f, maxSize: 1 ) >= 0;
		}

		public static bool MoveToConstruction(CameraControl camera, PlayerBuilding construction, bool smooth = true)
		{
			// If the lookup of the scene object yields null, the next overload returns false.
			return MoveToConstruction(camera, BuildService.FindObject(construction), smooth);
		}

		public static bool MoveToConstruction(CameraControl camera, IPlacingBuilding construction, bool smooth=true)
		{
			if (construction == null)
				return false;

			// Uses size range 0.5 to 1 and returns true once the construction exists, without
			// checking the outcome of the camera call.
			camera.FocusToConstructionByZone(construction, 0.5f, 1.0f);

			return true;
		}

		/// <summary>
		/// Obsolete as an error, so any call fails to compile; the attribute message points to
		/// ViewTo.
		/// </summary>
		[Obsolete("use ViewTo", true)]
		public static bool SetLookPoint(CameraControl camera, Vector3 point, bool smooth = true)
		{
			if (camera == null)
				return false;

			// Sets the tween's move block to Rotate before changing the look point.
			camera.tweenSettings.blockWhenMove = CameraBlockFlags.Rotate;

			camera.SetLookPoint(point, smooth);

			return true;
		}

		[Obsolete("use ViewTo", true)]
		public static bool FitWorldPoint(CameraControl camera, Vector3 position, bool smooth = true)
		{
			//inner rect which will not need to resize. slightly smaller than the screen view.
			var innerRect = new Rect(-Screen.width * 0.0f, -Screen.height * 0.0f, Screen.width * 1.0f, Screen.height * 1.0f);
			// Projects the target into screen space; a negative z means the point is behind the
			// camera.
			var screenPoint = camera.camera.WorldToScreenPoint(position);

			if (screenPoint.z < 0)
			{
				var cameraEulerAngle = camera.xRotateTransform.eulerAngles;
				// Tilts the camera up to a pitch of at least 30 degrees by passing 30 minus the
				// current pitch, e.g. a delta of 20 at pitch 10.
				if (cameraEulerAngle.x < 30)
					camera.DeltaRotate(new Vector3(30 - cameraEulerAngle.x, 0, 0));
			}

			// The rect covers the whole screen. Off-screen points get a direct look-point move,
			// and visible points are only nudged by a drag.
			if (!innerRect.Contains(screenPoint))
			{
				return SetLookPoint(camera, position, smooth);
			}
			else
			{
				return FitScreenPoint(camera, screenPoint, smooth);
			}
		}

		[System.Obsolete]
		public static bool FitMousePoint(CameraControl camera, bool smooth = true)
		{
			return FitScreenPoint(camera, Input.mousePosition, smooth);
		}

		[Obsolete]
		public static bool FitScreenPoint(CameraControl camera, Vector2 screenPoint, bool smooth = true)
		{
			// Enclose delta times -10 times the frame time, so the drag grows with frame length;
			// e.g. a delta of (20, 0) at 0.016 s gives (-3.2, 0).
			var dragDelta = ViewArea.EnclosePointDelta(screenPoint) * 5.0f * -1.0f * Time.deltaTime * 2.0f;

			camera.Touch.Drag(-1, dragDelta);

			return true;
		}

		[Obsolete]
		public static bool FitScreenRect(CameraControl camera, Rect screenRect, bool smooth = true)
		{
			var delta = GetDragDelta(screenRect);
			camera.Touch.Drag(-1, delta);

			return true;
		}

		public static Vector2 GetDragDelta(Rect screenRect)
		{
			// Gap between the rect centre and what ScreenView.Default.EncloseRect returns, negated
			// and scaled by twice the frame time; e.g. centre (100, 50), result (80, 50) and
			// deltaTime 0.02 give (-0.8, 0).
			return (screenRect.center - ScreenView.Default.EncloseRect(screenRect)) * 1.0f * -1.0f * Time.deltaTime * 2.0f;
		}

		#endregion

		public static void ZoomCameraByPreset()
		{
			CameraControl c = CameraControl.Mono;
			if (c == null)
				return;

			// Measures the current distance to the view point and applies the neighbouring preset;
			// nothing happens when there is no camera or no preset matches.
			float distance = c.GetDistance(c.GetViewPoint());
			ZoomByPreset(GetZoomPreset(distance));
		}

		public static CameraControl.ZoomPreset GetZoomPreset(float distance)
		{
			CameraControl c = CameraControl.Mono;
			if (c == null)
				return null;

			List<CameraControl.ZoomPreset> presets = c.Config.zoomPresets;
			var direction = c.Config.zoomDirection;
			// Finds the preset whose range (minDistance, maxDistance] holds distance and returns
			// its neighbour in the stored direction. At the first preset going down, or the last
			// going up, the direction flips and is saved, so repeated calls move back and forth
			// through the list; e.g. with three presets, at index 2 with direction true, it flips
			// to false and returns index 1.
			for (int i = 0; i < presets.Count; i++)
			{
				CameraControl.ZoomPreset preset = presets[i];
				if (distance <= preset.minDistance || distance > preset.maxDistance)
					continue;

				if ((i == 0 && direction == false) || (i == (presets.Count - 1) && direction == true))
				{
					direction = !direction;
					c.Config.zoomDirection = direction;
				}

				return presets[i + (direction ? 1 : -1)];
			}

			return null;
		}

		public static CameraControl.ZoomPreset GetZoomPresetLyLevel(CameraControl.ZoomLevel level)
		{
			CameraControl c = CameraControl.Mono;
			if (c == null)
				return null;

			List<CameraControl.ZoomPreset> presets = c.Config.zoomPresets;
			// Returns the first preset with the given level, or null when none matches or there is
			// no camera.
			for (int i = 0; i < presets.Count; i++)
			{
				var preset = presets[i];
				if (preset.level == level)
					return preset;
			}

			return null;
		}

		public static void ZoomByPreset(CameraControl.ZoomPreset preset)
		{
			if (preset == null) 
				return;

			CameraControl c = CameraControl.Mono;
			if (c == null)
				return;
			// Does nothing while the camera reports any block.
			if (c.HasAnyBlock())
				return;

			float distance = c.GetDistance(c.GetViewPoint());
			// The gap between the current and the preset distance is added to shiftDelta; e.g.
			// distance 50 and preset distance 30 add 20.
			float dshift = distance - preset.cameraDistance;

			c.shiftDelta += dshift;

			Vector3 euler = c.xRotateTransform.eulerAngles;
			// Subtracts the pitch gap from rotationDelta; e.g. pitch 45 and preset rotationX 30
			// take 15 off x.
			Vector3 drot = new Vector3(euler.x - preset.rotationX, 0, 0);

			c.rotationDelta -= drot;
		}

		public static int FocusToConstructionByZonePointView(CameraPointViewByLiveBounds byBounds,
			IPlacingBuilding construction, float rotateX = 30f, float deltaRotateY = -30f, float minSize = 0.5f, float maxSize = 1f)
		{
			// Builds the view direction from the building's rotation, then delegates.
			Vector3 direction = GetBuildingDirection(construction, rotateX, deltaRotateY);
			return FocusToConstructionByZonePointView(byBounds, construction, direction, minSize, maxSize);
		}

		/// <summary>
		/// Returns -1 for a null building and -2 when its bounds can't be found. Otherwise it sets
		/// the UI zone, direction, size range, constant bounds, kept Y, point velocity cap 300 and
		/// max time 1, then returns 0.
		/// </summary>
		public static int FocusToConstructionByZonePointView(CameraPointViewByLiveBounds byBounds, IPlacingBuilding construction, Vector3 direction, float min = 0.5f, float max = 1.0f)
		{
			if (construction == null)
				return -1;

			Bounds constructionBounds;
			if (CameraControl.GetConstructionBounds(construction, out constructionBounds) < 0)
				return -2;

			byBounds.UseZoneUI = true;
			byBounds.Direction = direction;
			byBounds.SetMinMaxSize(min, max);
			byBounds.bounds.UseConstant(constructionBounds);
			byBounds.SaveY = true;
			byBounds.SetMaxVelocity(CameraPointViewConstraintType.Point, 300);
			byBounds.SetMaxTime(1, replace: true);
			return 0;
		}

		/// <summary>
		/// Variant for ready-made bounds that leaves SaveY, velocity and time limits untouched and
		/// always returns 0.
		/// </summary>
		public static int FocusToConstructionByZonePointView(CameraPointViewByLiveBounds byBounds, Bounds bounds, Vector3 direction, float min, float max)
		{
			byBounds.UseZoneUI = true;
			byBounds.Direction = direction;
			byBounds.SetMinMaxSize(min, max);
			byBounds.bounds.UseConstant(bounds);
			return 0;
		}

		public static int ViewToPoint(CameraPointView.Anonymous viewTo, Vector3 point, Vector3 direction, float distance)
		{
			// Points the view at a fixed point, distance and direction with a 0.2 max time.
			viewTo.point.UseConstant(point);
			viewTo.distance.UseConstant(distance);
			viewTo.direction.UseConstant(direction);
			viewTo.SetMaxTime(0.2f);
			return 0;
		}

		public static int ViewToPoint(CameraPointView.Anonymous viewTo, Func<Vector3> point, Vector3 direction, float distance)
		{
			// Same as the previous overload, but the point comes from a function instead of a
			// constant.
			viewTo.point.UseFunction(point);
			viewTo.distance.UseConstant(distance);
			viewTo.direction.UseConstant(direction);
			viewTo.SetMaxTime(0.2f);
			return 0;
		}

		public static int DecorView(CameraPointViewByLiveBounds byBounds, Decor decor, float min = 0.7f, float max = 0.7f)
		{
			// Returns -1 for null decor, -2 when it has no game object, otherwise 0.
			if (decor == null)
				return -1;

			GameObject gameObject = decor.GameObject;
			if (gameObject == null)
				return -2;

			Bounds colliderBounds = gameObject.transform.GetColliderBounds(true, true);
			// Bounds centred below y 5 are stretched to hold a point 5 units above the centre;
			// e.g. a centre at y 1 pushes the top to at least y 6.
			if (colliderBounds.center.y < 5)
				colliderBounds.Encapsulate(colliderBounds.center + Vector3.up * 5);

			byBounds.UseZoneUI = true;
			byBounds.bounds.UseConstant(colliderBounds);
			byBounds.SetMinMaxSize(min, max);

			return 0;
		}

		public static int DecorPointView(CameraPointViewByLiveBounds byBounds, Decor decor, float min = 0.7f, float max = 0.7f)
		{
			if (decor == null)
				return -1;

			GameObject gameObject = decor.GameObject;
			if (gameObject == null)
				return -2;

			Bounds constructionBounds = gameObject.transform.GetColliderBounds(true, true);
			if (constructionBounds.center.y < 5)
				constructionBounds.Encapsulate(constructionBounds.center + Vector3.up * 5);

			byBounds.UseZoneUI = true;
			byBounds.bounds.UseConstant(constructionBounds);
			byBounds.SetMinMaxSize(min, max);

			IPlacingBuilding building = decor.Building;
			// Returns 1 when the bounds are set but no direction can be derived, because the decor
			// has no building or movement result.
			if (building == null || building.BuildingMovementResult == null)
				return 1;

			// Direction from the bounds centre toward the building's centre point, keeping yaw and
			// forcing the pitch to 30 degrees.
			Vector3 direction = building.BuildingMovementResult.CenterPoint - constructionBounds.center;
			direction.Normalize();
			var euler = Quaternion.LookRotation(direction).eulerAngles;
			euler.x = 30;
			byBounds.Direction = Quaternion.Euler(euler)*Vector3.forward;

			return 0;
		}

		public static Vector3 GetBuildingDirection(IPlacingBuilding construction, float rotateX, float deltaRotateY)
		{
			// Logs and returns Vector3.zero for null input.
			if (construction == null)
			{
				Debug.LogError("Construction is null in GetDirection");
				return Vector3.zero;
			}

			var euler = construction.EulerRotation;
			euler.x = rotateX;
			// Yaw becomes building yaw + deltaRotateY - 180, e.g. 90 - 30 - 180 = -120. The -180
			// turns the forward vector opposite the building's facing.
			euler.y += deltaRotateY - 180;
			return Quaternion.Euler(euler) * Vector3.forward;
		}

		#region Raycasting

		public static bool RaycastTerrainOnly(Ray lookRay, out RaycastHit info, float maxDistance = float.PositiveInfinity)
		{
			return TerrainManager.Raycast(lookRay, out info, maxDistance);
		}

		public static bool RaycastPhysicsLayers(Ray lookRay, out RaycastHit hit, out TerrainPhysicsLayer physicsLayer, float maxDistance = float.PositiveInfinity)
		{
			hit = default(RaycastHit);
			physicsLayer = null;

			var result = false;

			// Tries each camera terrain physics layer, skipping null layers and misses, and keeps
			// the hit with the highest y. Ties go to the later layer, because only strictly lower
			// hits are skipped.
			float currentHeight = float.MinValue;

			CameraControl c = CameraControl.Mono;
			if (c == null)
				return false;

			List<TerrainPhysicsLayer> layers = c.TerrainPhysicsLayers;
			for (int i = 0, count = layers.Count; i < count; ++i)
			{
				TerrainPhysicsLayer layer = layers[i];
				if (layer == null)
				{
					continue;
				}

				RaycastHit info;
				if (!layer.Raycast(lookRay, out info, maxDistance))
				{
					continue;
				}

				if (info.point.y < currentHeight)
				{
					continue;
				}

				currentHeight = info.point.y;
				hit = info;
				physicsLayer = layer;
				result = true;
			}

			return result;
		}

		public static bool RaycastTerrain(Ray ray, out RaycastHit hit, out TerrainPhysicsLayer physicsLayer, float maxDistance = float.PositiveInfinity)
		{
			var terrainHits = RaycastTerrainOnly(ray, out hit);
			Vector3 terrainHit = hit.point;
			RaycastHit groundLayerHit;
			bool hasGroundLayerHit = RaycastPhysicsLayers(ray, out groundLayerHit, out physicsLayer);

			if (!hasGroundLayerHit)
				return terrainHits;

			// With both hits, the layer hit wins when it is at or above the terrain point.
			// Otherwise the terrain hit stays and physicsLayer is cleared, so physicsLayer is null
			// exactly when the result is a plain terrain hit.
			if (!terrainHits || groundLayerHit.point.y >= terrainHit.y)
				hit = groundLayerHit;
			else 
				physicsLayer = null;
			return true;
		}

		/// <summary>
		/// raycast gui or ingame
		/// </summary>
		/// <param name="ray"></param>
		/// <param name="hit"></param>
		/// <param name="maxDistance"></param>
		/// <returns></returns>
		public static bool RayCastIngameObjects(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
		{
			// Two-bit mask: only colliders on the UI_3D and ViewBlocker layers can be hit.
			return Physics.Raycast(ray, out hit, maxDistance, (1 << (int)GameLayers.UI_3D) | (1 << (int)GameLayers.ViewBlocker));
		}

		/// <summary>
		/// raycast gui or ingame + terrain
		/// </summary>
		/// <param name="ray"></param>
		/// <param name="hit"></param>
		/// <param name="maxDistance"></param>
		/// <returns></returns>
		public static bool RaycastIngameObjectsAndTerrain(Ray ray, out RaycastHit hit, out TerrainPhysicsLayer physicsLayer, float maxDistance = float.PositiveInfinity)
		{
			physicsLayer = null;
			// Terrain is cast only when no UI or blocker object is hit; in that first case
			// physicsLayer stays null.
			return RayCastIngameObjects(ray, out hit) || RaycastTerrain(ray, out hit, out physicsLayer, maxDistance);
		}

		/// <summary>
		/// now this method is same as RaycastIngameObjects(), but it can be used if we need in another regime. For example for raycast gui + terrain and so on
		/// </summary>
		/// <param name="ray"></param>
		/// <param name="hit"></param>
		/// <param name="maxDistance"></param>
		/// <returns></returns>
		public static bool RayCastAll(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
		{
			// Mask with every layer except Camera.
			return Physics.Raycast(ray, out hit, maxDistance, ~(1 << (int)GameLayers.Camera));
		}

		/// <summary>
		/// raicast gui + terrain 
		/// </summary>
		/// <param name="ray"></param>
		/// <param name="hit"></param>
		/// <param name="maxDistance"></param>
		/// <returns></returns>
		public static bool RayCastAllAndTerrain(Ray ray, out RaycastHit hit, out TerrainPhysicsLayer physicsLayer, float maxDistance = float.PositiveInfinity)
		{
			bool isCastByAll = RayCastAll(ray, out hit, maxDistance);
			Vector3 hitPointByAll = hit.point;

			RaycastHit groundLayerHit;
			bool hasGroundLayerHit = RaycastPhysicsLayers(ray, out groundLayerHit, out physicsLayer);
			if (!hasGroundLayerHit)
				return isCastByAll;

			// The general hit is kept, with physicsLayer cleared, only when it is a different
			// collider lying above the layer hit; e.g. a roof at y 12 over a ground layer at y 3
			// stays the result. Otherwise the layer hit replaces it.
			if (isCastByAll && hit.collider != groundLayerHit.collider && groundLayerHit.point.y < hitPointByAll.y)
			{
				physicsLayer = null;
			}
			else
			{
				hit = groundLayerHit;
			}

			return true;
		}

		#endregion

		#endregion
	} 
}
