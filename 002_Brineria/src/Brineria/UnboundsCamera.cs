/*
 * Works out a height offset that lifts the camera above buildings while the unbound camera setting
 * is active. OnTriggerStay adds one candidate per touching building collider each physics step.
 * LateUpdate takes the highest candidate, keeps the last eight heights and writes offset only when
 * the newest is close to their average. Runs of frames with no contacts call CurrentBoundStopped,
 * and StopCollision clears offset and starts a delay during which contacts are thrown away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Brineria;
using Brineria.Game;
using Brineria.Game.UI;
using CityBuilder.Buildings.Wrappers;
using BRARIMEX;
using BRARIMEX.Utility;

using Time = UnityEngine.Time;

namespace Brineria
{
	public class UnboundsCamera : MonoBehaviour
	{
		public Vector3 offset;
		private float ignoreCollisionDelay;
		protected List<Vector3> offsets = new List<Vector3>();
		protected List<float> lastOffsets = new List<float>();
		public Collider offsetCameraCollider;
		protected int noCollisionFrames = 0;

		public void LateUpdate() {
			CameraControl c = CameraControl.Mono;
			if(c == null) return;
			if(!GameData.CameraSettings.unboundCamera.active) return;

			if(offsets.Count == 0) {
				// The ignore delay counts down only on frames with no contacts; on frames that
				// bring contacts, those contacts are discarded and the delay is not reduced.
				if(ignoreCollisionDelay > 0) ignoreCollisionDelay -= Time.deltaTime;
				noCollisionFrames += 1;
				// Fires on the fifth empty frame in a row, and then the count starts over.
				if(noCollisionFrames > 4) {
					c.CurrentBoundStopped();
					noCollisionFrames = 0;
				}
				return;
			} else {
				noCollisionFrames = 0;
			}

			if(ignoreCollisionDelay > 0) {
				offsets.Clear();
				return;
			}
			
			Vector3 overlap = offsets[0];
			for(int i = 1; i < offsets.Count; i += 1) {
				Vector3 other = offsets[i];
				if(other.y > overlap.y) overlap = other;
			}
			
			offsets.Clear();
			lastOffsets.Add(overlap.y);
			// Eight samples are needed, so the first seven frames with contacts only fill the
			// history.
			if(lastOffsets.Count < 8) return;
			while(lastOffsets.Count > 8) {
				lastOffsets.RemoveAt(0);
			}
			float average = 0;
			int index = 0;
			for(; index < 8; index += 1) {
				average += lastOffsets[index] /8;
			}
			// The tolerance is 5% of the newest height; for a height of 20, the tolerance passed
			// is 1.
			if(BRARIMEXMath.Approximately(overlap.y, average, BRARIMEXMath.Abs(overlap.y) * 0.05f) == false) return;
			
			Vector3 cameraPos = c.xRotateTransform.position;
			cameraPos.y = 0;
			// Only the y of overlap is ever set, so offset takes the camera's x and z with the
			// chosen height; a camera at (5, 30, 7) and a height of 23 give (5, 23, 7).
			offset = overlap + cameraPos;
		}

		public void OnTriggerStay(Collider secondCollider) {
			CameraControl c = CameraControl.Mono;
			if(c == null) return;
			if(!GameData.CameraSettings.unboundCamera.active) return;

			Transform transform = secondCollider.TryRootTransform();
			if(transform == null) return;
			UIBuildingControl buildingControl = transform.GetComponentQuick<UIBuildingControl>();
			if(buildingControl == null) return;

			PlacingWrapper wrapper = buildingControl.BuildingWrapper;
			if(wrapper == null || wrapper.placingBuilding is IPlacingRoad) return;
			// A collider not listed in the wrapper's buildingColliders counts as decor.
			bool bl_IsDecor = !IsBuildingChild(wrapper, secondCollider.gameObject);
			if (bl_IsDecor && !GameData.CameraSettings.unboundCamera.flyOnDecors) return;

			Bounds buildingColliderBounds = buildingControl.GetBounds();
			Vector3 halfBuildingSize = buildingColliderBounds.extents;
			Vector3 bcbCenter = buildingColliderBounds.center;
			float topBuilding = bcbCenter.y + halfBuildingSize.y;
			
			Bounds colliderBounds = secondCollider.bounds;
			float topCheck = colliderBounds.center.y + colliderBounds.extents.y;
			Vector3 colliderSize = colliderBounds.size;
			
			Vector3 overlap = Vector3.zero;
			
			bool bl_IsRoof = bl_IsDecor;
			// Example: with a building center y of 10 and extents y of 5, the top is 15. A
			// building collider whose top is 12 gives 8 + 15 = 23. A small decor collider whose
			// top is 8, below the center, counts as roof and gives 4 + min(8, 15) = 12.
			bl_IsRoof &= topCheck < bcbCenter.y && (colliderSize.x < halfBuildingSize.x || colliderSize.z < halfBuildingSize.z);
			bool bl_IsAbove = !bl_IsRoof && topBuilding > topCheck;
			if(bl_IsAbove) {
				overlap.y += 8 + topBuilding;
			} else {
				overlap.y += 4 + (topCheck < topBuilding ? topCheck : topBuilding);
			}
			offsets.Add(overlap);
		}
		
		private static bool IsBuildingChild(PlacingWrapper wrapper, GameObject gameObject) {
			IList<Collider> colliders = wrapper.buildingColliders;
			int index = 0, count = colliders.Count;
			for(; index < count; index += 1) {
				Collider collider = colliders[index];
				if(collider != null && collider.gameObject == gameObject) return true;
			}
			return false;
		}
		
		public void Reset() {
			offset = Vector3.zero;
		}

		public void StopCollision(float delay) {
			Reset();
			ignoreCollisionDelay = delay;
		}
	}
}
