using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using System.Collections.Generic;
using UnityEngine;
namespace Brineria.Game.AI
{
	public struct BuildingFocuser
	{
		/// <summary>
		/// Created by the first AddBounds; copies of the struct made after that share this list, so
		/// additions through any copy show in all of them.
		/// </summary>
		public IList<Bounds> bounds;
		/// <summary>
		/// LookAt methods are void and set this on the variable they are called on, so call them on
		/// a stored focuser, not on a temporary returned by an Add chain.
		/// </summary>
		public Vector3? direction;

		public BuildingFocuser AddBounds(Bounds bounds)
		{
			if (this.bounds == null)
			{
				this.bounds = new BRARIMEX.Collections.DynamicArray<Bounds>();
			}
			this.bounds.Add(bounds);
			return this;
		}

		public BuildingFocuser AddBuilding(IPlacingBuilding building)
		{
			return AddBounds(building.PlacingWrapper.objectWithBounds.Value);
		}

		public BuildingFocuser AddBuildingFirstFloor(IPlacingBuilding placing, float plannedHeight = 10)
		{
			var entity = placing.BuildingEntity;
			var cs = GridManager.CellSize;
			var pos = placing.BuildingMovementResult.CenterPoint + Vector3.up * (plannedHeight*0.5f);
			// Footprint is cells times cell size, and the centre is raised by half the height so
			// the box spans upward from the centre point: SizeX 3, cell size 2, height 10 gives
			// width 6 and covers 0 to 10 above it.
			var size = new Vector3(entity.SizeX*cs, plannedHeight, entity.SizeY*cs);
			var result = new Bounds(pos, size);
			return AddBounds(result);
		}

		public BuildingFocuser AddRuntimeNpc(RuntimeNpc npc, bool? withBubble = null, float aroundNpcZone = 2)
		{
			return npc.HasView ? AddHumanoid(npc.humanoid, withBubble, aroundNpcZone) : this;
		}

		public BuildingFocuser AddHumanoid(NPCHumanoid humanoid, bool? withBubble = null, float aroundNpcZone = 2)
		{
			var humanoidRenderBounds = BRARIMEX.Utility.BoundsTools.GetRenderBounds(humanoid.transform);
			// The zone is added to the x and z extents, so each horizontal size grows by twice the
			// zone: with the default 2, a 1-wide render box becomes 5 wide.
			if (!BRARIMEX.BRARIMEXMath.IsZero(aroundNpcZone, 0.000001f))
			{
				var expandTest = humanoidRenderBounds.extents;
				expandTest.x += aroundNpcZone;
				expandTest.z += aroundNpcZone;
				humanoidRenderBounds.extents = expandTest;
			}
			// An existing bubble on the humanoid forces the taller box even when withBubble is
			// false.
			if ((withBubble != null && withBubble.Value) || humanoid.Bubble != null)
			{
				humanoidRenderBounds = NpcFakeBubbleBounds(humanoidRenderBounds);
			}
			return AddBounds(humanoidRenderBounds);
		}

		public BuildingFocuser AddFakeHumanoid(Waypoint waypoint, bool withBubble = false, float aroundNpcZone = 2)
		{
			return waypoint == null ? this : AddFakeHumanoid(waypoint.position, withBubble, aroundNpcZone);
		}

		public BuildingFocuser AddFakeHumanoid(Vector3 position, bool withBubble = false, float aroundNpcZone = 2)
		{
			var @bounds = NpcFakeBounds(position, aroundNpcZone);
			if (withBubble)
			{
				@bounds = NpcFakeBubbleBounds(@bounds);
			}
			return AddBounds(@bounds);
		}

		public void LookAtBuilding(IPlacingBuilding building, float rotateX = 20, float deltaRotateY = 0)
		{
			direction = CameraService.GetBuildingDirection(building, rotateX, deltaRotateY);
		}

		public void LookAtCreatures(Waypoint creature1, Waypoint creature2, float rotateX = 20, float deltaRotateY = 0)
		{
			LookAtCreatures(creature1.position, creature2.position, rotateX, deltaRotateY);
		}

		public void LookAtCreatures(Vector3 creature1, Vector3 creature2, float rotateX = 20, float deltaRotateY = 0)
		{
			// Crossing with up gives a horizontal vector perpendicular to the line between the
			// two, so the camera looks across both: a delta of (1,0,0) gives (0,0,1), yaw 0, then
			// the pitch is set to rotateX, tilting the view down, and deltaRotateY is added to the
			// yaw.
			var delta = creature1 - creature2;
			var cross = Vector3.Cross(delta, Vector3.up);
			var euler = Quaternion.LookRotation(cross).eulerAngles;
			euler.y += deltaRotateY;
			euler.x = rotateX;
			var rotated = Quaternion.Euler(euler) * Vector3.forward;
			direction = rotated;
		}

		public CameraPointViewByLivePoints GetPointView(bool instantiate = false)
		{
			var result = CameraPointViewByLivePoints.Get(instantiate);
			FillPointView(result);
			return result;
		}

		public void FillPointView(CameraPointViewByLivePoints byBounds)
		{
			if (bounds != null)
			{
				var bufferArray = BRARIMEX.Collections.DynamicArray<Vector3>.Lazy.Get();
				// Room for eight corners per box is reserved up front, and the buffer is copied
				// with ToArray before it goes back to the pool, so the view never holds pooled
				// storage; with no bounds the view's points are left as they were.
				bufferArray.EnsureCapacity(8*bounds.Count);
				for (int i = 0, c = bounds.Count; i < c; i++)
				{
					var eachBound = bounds[i];
					BRARIMEX.Utility.BoundsTools.GetCornerPoints(eachBound, bufferArray);
				}
				BRARIMEX.LiveValue.UseConstant<Vector3[]>(byBounds.points, bufferArray.ToArray());
				BRARIMEX.Collections.DynamicArray<Vector3>.Lazy.Return(ref bufferArray);
			}
			// Assigned even when null, replacing any direction the view already had.
			byBounds.Direction = direction;
		}

		private static Bounds NpcFakeBounds(Vector3 position, float aroundNpcZone)
		{
			// These are full sizes, not extents: zone 2 gives a 3 by 6 by 3 box whose base sits at
			// position.
			var @bounds = new Bounds(position + Vector3.up * 3, new Vector3(1 + aroundNpcZone, 6, 1 + aroundNpcZone));
			return @bounds;
		}

		private static Bounds NpcFakeBubbleBounds(Bounds workerBounds)
		{
			var workerBoundsCenter = workerBounds.center;
			var workerBoundsExtents = workerBounds.extents;
			// Doubling both centre y and extents y keeps the bottom only where it lies at y 0: a
			// box from 0 to 6 (centre 3, extents 3) becomes 0 to 12.
			workerBoundsExtents.y *= 2;
			workerBoundsCenter.y *= 2;
			workerBounds.center = workerBoundsCenter;
			workerBounds.extents = workerBoundsExtents;
			return workerBounds;
		}
	}
}
