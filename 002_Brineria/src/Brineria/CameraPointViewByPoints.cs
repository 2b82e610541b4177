/*
 * Computes a camera target that frames a set of world points, which subclasses supply through
 * GetPoints. Recalculate takes the points' bounds and picks a view direction. When a zone is used,
 * it scales the size margins by a UI zone rect. It then fits the distance so the projected points
 * sit between the min and max margins, shifts the point so the content lands on the zone pivot,
 * and clamps the distance. Results go into nullable fields that the Get methods read.
 * ClearCalculations empties those fields, so the getters return false until a Recalculate that
 * finds points.
 */
namespace Brineria
{
	using System;
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using BRARIMEX.Extensions;
	using Brineria.Game;
	using Brineria.Game.UI;
	using BRARIMEX.Utility;

	[Serializable]
	public abstract class CameraPointViewByPoints : CameraPointView
	{
		/// <summary>
		/// Sentinel for "no margin": Recalculate only treats a size component as set when it is
		/// greater than zero, so (-1,-1) disables it.
		/// </summary>
		protected static readonly Vector2 EmptyVector2 = new Vector2(-1f, -1f);

		/// <summary>
		/// Минимальный отступ для расчета дистанции
		/// </summary>
		[SerializeField]
		protected Vector2 minSize;

		/// <summary>
		/// Максимальный отступ для расчета дистанции
		/// </summary>
		[SerializeField]
		protected Vector2 maxSize;

		/// <summary>
		/// Минимальное ограничение дистанции
		/// </summary>
		[SerializeField]
		protected float minDistance;

		/// <summary>
		/// Максимальное ограничение дистанции
		/// </summary>
		[SerializeField]
		protected float maxDistance;

		/// <summary>
		/// Results of the last Recalculate; they are null after ClearCalculations or when GetPoints
		/// returned nothing.
		/// </summary>
		protected Vector3? savePoint;
		protected Vector3? savePivot;
		protected float? saveDistance;

		/// <summary>
		/// Packed flags: bit 7 is UseZoneUI, bit 6 is ForceZoneUI and bit 5 is SaveY inverted, so a
		/// zeroed state reads as SaveY = true.
		/// </summary>
		protected Bit8 state;
		protected string zoneName;
		protected Vector3? direction;

		/// <summary>
		/// These getters never return null, because the fields are not nullable; assigning null
		/// stores the disabling sentinel (EmptyVector2 or -1) instead.
		/// </summary>
		public Vector2? MinSize { get { return minSize; } set { minSize = value != null ? (Vector2)value : EmptyVector2; } }
		public Vector2? MaxSize { get { return maxSize; } set { maxSize = value != null ? (Vector2)value : EmptyVector2; } }
		public float? MinDistance { get { return minDistance; } set { minDistance = value != null ? (float)value : -1f; } }
		public float? MaxDistance { get { return maxDistance; } set { maxDistance = value != null ? (float)value : -1f; } }

		/// <summary>
		/// Направление видимой дистанции
		/// </summary>
		public Vector3? Direction { get { return direction; } set { direction = value; } }

		/// <summary>
		/// Индикатор того, что есть фиксированная территория контента внутри фрейма
		/// </summary>
		public bool HasZone { get { return zoneName != null || this.UseZoneUI; } }

		/// <summary>
		/// Индикатор того, что данные берутся из UI
		/// </summary>
		public bool UseZoneUI
		{
			// While ForceZoneUI is set this getter returns true, whatever the setter stored.
			get { return ForceZoneUI ? true : state[7]; }
			set { state[7] = value; }
		}

		/// <summary>
		/// Индикатор того, что данные возьмутся из UI, независимо от установленного нового значения
		/// </summary>
		public bool ForceZoneUI
		{
			get { return state[6]; }
			set { state[6] = value; }
		}

		/// <summary>
		/// Stored inverted in bit 5, so the default cleared bit means true.
		/// </summary>
		public bool SaveY
		{
			get { return !state[5]; }
			set { state[5] = !value; }
		}

		public string ZoneName
		{
			// In UI zone mode the name is replaced by the camera UI zone, whatever was last
			// assigned.
			get { return this.UseZoneUI ? UIZoneType.Camera : this.zoneName; }
			// Assigning a name turns normal UI zone mode off, so the name set here is the one
			// used unless forced UI zone mode is on.
			set { this.zoneName = value; UseZoneUI = false; }
		}

		public CameraPointViewByPoints SetMinSize(float size)
		{
			minSize = new Vector2(size, size);

			return this;
		}

		public CameraPointViewByPoints SetMaxSize(float size)
		{
			maxSize = new Vector2(size, size);

			return this;
		}

		public CameraPointViewByPoints SetMinMaxSize(float min, float max)
		{
			minSize = new Vector2(min, min);
			maxSize = new Vector2(max, max);

			return this;
		}

		public CameraPointViewByPoints ClearMinMaxSize()
		{
			minSize = EmptyVector2;
			maxSize = EmptyVector2;

			return this;
		}

		/// <summary>
		/// Returns every option to "unset", clears the time and velocity limit arrays and drops the
		/// saved results, so the view reports nothing until recalculated.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			minSize = EmptyVector2;
			maxSize = EmptyVector2;
			this.zoneName = null;
			this.direction = null;
			this.ForceZoneUI = false;
			this.SaveY = true;

			Arrays.Clear(timeMaxLimits);
			Arrays.Clear(velocityMaxLimits);

			ClearCalculations();
		}

		public override bool GetPoint(out Vector3 value)
		{
			return savePoint.TryGet(out value);
		}

		public override bool GetPivot(out Vector3 value)
		{
			return savePivot.TryGet(out value) || savePoint.TryGet(out value);
		}

		public override bool GetDistance(out float value)
		{
			return saveDistance.TryGet(out value);
		}

		public override bool GetDirection(out Vector3 value)
		{
			return direction.TryGet(out value);
		}

		/// <summary>
		/// Each call first clears the previous results, so a failed or empty GetPoints leaves the
		/// getters returning false rather than stale values.
		/// </summary>
		public override void Recalculate(CameraControl view)
		{
			base.Recalculate(view);

			ClearCalculations();

			using (var points = DynamicArray<Vector3>.Get())
			{
				if (!GetPoints(points) || 0 >= points.size)
					return;

				var viewRect = view.camera.pixelRect;

				bool hasMinMaxSize = false;
				// Margins count only where a component is positive; NaN fails every comparison, so
				// a NaN component is treated as unset.
				hasMinMaxSize |= 0f < minSize.x || 0f < minSize.y;
				hasMinMaxSize |= 0f < maxSize.x || 0f < maxSize.y;

				Vector2 eSize = minSize;
				Vector2 eSizeInv = maxSize;

				Vector3 direction;
				// With an unlocked axis on the camera, the stored Direction is ignored and the
				// camera's own direction is used.
				if (view.followLimits.HasAxisUnlock)
					direction = view.GetDirection();
				else
				{
					if (this.direction != null)
						direction = this.direction.Value;
					else
						direction = view.GetDirection();
				}

				Bounds localBounds = points.CreateBounds();
				Vector2 pivot = new Vector2(0.5f, 0.5f);

				var auxCamera = view.camera.GetAuxMatrix(view.xRotateTransform);
				auxCamera.SetDirection(direction);

				Vector3 viewPoint = localBounds.center;

				if (this.HasZone)
				{
					// The zone rect is normalized to the camera pixel rect; its center becomes the
					// pivot with x mirrored, and its size scales both margins. If the normalized
					// rect were x 0.5..1 and y 0..1, the pivot would be (0.25, 0.5) and a 0.9
					// margin would become (0.45, 0.9).
					var rect = UI.uGUI.uGUIRectZone.GetRect(this.ZoneName);

					var rtSizeNormalize = rect.Normalize(viewRect.size);
					pivot = rtSizeNormalize.center;
					pivot.x = 1f - pivot.x;
					var scale = rtSizeNormalize.size;
					// A zero-width or zero-height zone keeps the margin unscaled instead of
					// shrinking it to zero.
					if (scale.x.IsZero(0.000001f))
						scale.x = 1;
					if (scale.y.IsZero(0.000001f))
						scale.y = 1;

					eSize.Scale(scale);
					eSizeInv.Scale(scale);
				}

				float viewDistance = RecalculateDistance(auxCamera, viewPoint, direction, SaveY);

				if (hasMinMaxSize)
				{
					auxCamera.LookAt(viewPoint, direction, viewDistance);

					Vector3 newPoint;
					float highestPoint;
					Vector2 projectionSize = auxCamera.GetProjectionSize3D(points, out newPoint, out highestPoint);
					float projectionDistance;

					// A negative highest point moves the camera back by that amount plus the
					// frustum distance for the bounds diagonal, then reprojects and uses the new
					// highest value for both figures.
					if (0 > highestPoint)
					{
						var linearDistance = viewDistance - highestPoint;
						linearDistance += auxCamera.DistanceByFrustrum(localBounds.size.magnitude);

						auxCamera.LookAt(viewPoint, direction, linearDistance);

						projectionSize = auxCamera.GetProjectionSize3D(points, out newPoint, out linearDistance);

						projectionDistance = linearDistance;
						highestPoint = linearDistance;
					}
					else
						projectionDistance = highestPoint;

					// центр объекта смещаем к озвученной точке
					viewPoint = newPoint;

					var newPointTransform = auxCamera.transform.InverseTransformPoint(viewPoint);
					var zFix = newPointTransform.z;

					// Offset between the fitted point's depth and the highest point; it is added
					// back after fitting so the final distance is measured to the view point.
					var zFixHeight = zFix - highestPoint;

					Vector2 percentP = projectionSize;
					Vector2 percentS = projectionSize;

					// Projection size relative to each margin. For example, a projection of 0.5
					// gives 0.5 against a max of 1 and about 0.556 against a min of 0.9.
					for (int i = 0; i < 2; i++)
					{
						percentP[i] *= 1f / eSizeInv[i];
						percentS[i] *= 1f / eSize[i];
					}

					projectionDistance = auxCamera.FitProjectionDistanceBySize(projectionDistance, percentP, percentS);

					viewDistance = projectionDistance + zFixHeight;
				}

				// Looks at the point from the fitted distance and unprojects the zone pivot, so
				// the framed content moves into the zone; the distance is then recomputed from
				// that new point.
				if (HasZone)
				{
					auxCamera.LookAt(viewPoint, direction, viewDistance);
					viewPoint = auxCamera.Unproject(pivot, viewDistance, CoordinateType.Relative);
					viewDistance = RecalculateDistance(auxCamera, viewPoint, direction, SaveY);
				}

				// A non-positive limit disables its clamp. With limits 20 and 100, a distance of
				// 150 becomes 100 and 10 becomes 20.
				if (0f < minDistance)
					viewDistance = BRARIMEXMath.Max(minDistance, viewDistance);

				if (0f < maxDistance)
					viewDistance = BRARIMEXMath.Min(maxDistance, viewDistance);

				savePoint = viewPoint;
				savePivot = localBounds.center;
				saveDistance = viewDistance;
			}
		}

		/// <summary>
		/// With saveY, returns the length along the view ray needed to reach the camera's current
		/// height: the vertical gap is divided by the cosine of the angle between the vertical and
		/// the reversed direction. A 30-unit gap at an angle of π/3 radians gives 60. Without
		/// saveY, it takes the projection distance from the camera matrix. The Debug lines only
		/// draw in the scene view.
		/// </summary>
		public static float RecalculateDistance(BRARIMEX.UnityCameraMatrix auxMatrix, Vector3 viewPoint, Vector3 viewDirection, bool saveY)
		{
			float viewDistance;

			if (saveY)
			{
				var orign = auxMatrix.GetPosition();
				var preorign = viewPoint;
				preorign.y = orign.y;

				var v3 = preorign - viewPoint;

				if (0f > v3.y)
					v3.y = -v3.y;

				var angle = BRARIMEXMath.Angle(v3, -viewDirection);
				viewDistance = (float)(v3.y / Math.Cos(angle));

				if (0f > viewDistance)
					viewDistance = -viewDistance;

				Debug.DrawLine(viewPoint, preorign, Color.cyan);
			}
			else
				viewDistance = auxMatrix.GetProjectionDistance(viewPoint);

			Debug.DrawRay(viewPoint, -viewDirection * viewDistance, Color.green);
			Debug.DrawRay(viewPoint, -viewDirection, Color.red * 10f);

			return viewDistance;
		}

		/// <summary>
		/// Fills the buffer with the points to frame; returning false or adding none makes
		/// Recalculate keep the cleared results.
		/// </summary>
		public abstract bool GetPoints(System.Collections.Generic.ICollection<Vector3> buffer);

		protected void ClearCalculations()
		{
			savePivot = null;
			savePoint = null;
			saveDistance = null;
		}
	}
}
