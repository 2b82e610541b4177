/*
 * Describes where a camera should look as a set of optional values (point, pivot, direction,
 * distance) plus per-constraint maximum time and velocity limits, each read through a getter that
 * returns a bool and fills an out value. CameraPointView keeps its limits in two small float
 * arrays indexed by constraint type minus one. In those arrays any non-positive entry means no
 * limit. Anonymous answers from live value proxies instead, and the bounds and points subclasses
 * produce sample points for framing. Each Get(false) shown hands out a shared instance that is
 * either new or has just been Reset, so callers configure it right after Get.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Brineria
{
	public static class CameraPointViewExtensions
	{
		/// <summary>
		/// Shared scratch storage for the out argument; its content is copied into the nullable
		/// result before returning.
		/// </summary>
		static float _value;
		public static float? GetDistance(this ICameraPointView instance)
		{
			return instance.GetDistance(out _value) ? (float?)_value : null;
		}

		/// <summary>
		/// Shared scratch vector used by the three vector getters below, copied into the nullable
		/// result each time.
		/// </summary>
		static Vector3 _vector;
		public static Vector3? GetPoint(this ICameraPointView instance)
		{
			return instance.GetPoint(out _vector) ? (Vector3?)_vector : null;
		}

		public static Vector3? GetPivot(this ICameraPointView instance)
		{
			return instance.GetPivot(out _vector) ? (Vector3?)_vector : null;
		}

		public static Vector3? GetDirection(this ICameraPointView instance)
		{
			return instance.GetDirection(out _vector) ? (Vector3?)_vector : null;
		}
	}

	[Serializable]
	public abstract class CameraPointView : ICameraPointView
	{
		/// <summary>
		/// Bit 0 set means disabled, so the all-zero state written by Reset leaves the view
		/// enabled.
		/// </summary>
		protected Bit8 objectState;

		/// <summary>
		/// Indexed by constraint type minus one; a value above zero is a limit, while zero or -1
		/// means none.
		/// </summary>
		[SerializeField]
		protected float[] timeMaxLimits;
		[SerializeField]
		protected float[] velocityMaxLimits;

		/// <summary>
		/// Set by Recalculate and null until Recalculate is first called.
		/// </summary>
		protected CameraControl cameraView;

		public abstract bool GetPoint(out Vector3 value);
		public abstract bool GetPivot(out Vector3 value);
		public abstract bool GetDirection(out Vector3 value);

		public abstract bool GetDistance(out float value);

		protected CameraPointView()
		{
		}

		public bool Enabled
		{
			get => !objectState[0];
			set => objectState[0] = !value;
		}

		/// <summary>
		/// replace is ignored; all three limits are always replaced.
		/// </summary>
		public void SetMaxTime(float? value, bool replace = true)
		{
			SetMaxLimit(ref timeMaxLimits, value);
		}

		public void SetMaxTime(CameraPointViewConstraintType type, float? value)
		{
			SetMaxLimit(ref timeMaxLimits, value, type);
		}

		/// <summary>
		/// overwrite is not read; the value goes to all three velocity slots, with null becoming
		/// -1.
		/// </summary>
		public void SetMaxVelocity(float? value, bool overwrite = true)
		{
			SetMaxLimit(ref velocityMaxLimits, value);
		}

		public void SetMaxVelocity(CameraPointViewConstraintType type, float? value)
		{
			SetMaxLimit(ref velocityMaxLimits, value, type);
		}

		public virtual bool GetMaxTime(CameraPointViewConstraintType type, out float value)
		{
			return GetLimitValue(timeMaxLimits, type, out value);
		}

		public virtual bool GetMaxVelocity(CameraPointViewConstraintType type, out float value)
		{
			return GetLimitValue(velocityMaxLimits, type, out value);
		}

		public virtual void Recalculate(CameraControl view)
		{
			cameraView = view;
		}

		public virtual void Reset()
		{
			objectState.value = 0;
			Arrays.Clear(timeMaxLimits);
			Arrays.Clear(velocityMaxLimits);
		}

		/// <summary>
		/// Makes sure at least capacity slots exist, since the loop indexes up to capacity - 1.
		/// Every non-positive slot in that range becomes -1, the unset marker, while positive
		/// limits already there are kept.
		/// </summary>
		protected static void InitLimits(ref float[] array, int capacity)
		{
			Arrays.GrowExact(ref array, capacity);
			for (var i = 0; i < capacity; i++)
			{
				if (array[i] <= 0)
					array[i] = -1f;
			}
		}

		protected static bool GetLimitValue(float[] array, CameraPointViewConstraintType type, out float value)
		{
			// Types map to slots by subtracting one: a type with numeric value 1 reads slot 0, and
			// a value of 0 or less gives a negative id and reads as 0. A null array or a slot past
			// its end also yields 0, so the result is true only for a stored positive limit.
			var id = (int)type - 1;
			value = id >= 0 && array != null && array.Length > id ? array[id] : 0;
			return value > 0;
		}

		protected static void SetMaxLimit(ref float[] array, float? value)
		{
			// Always sizes for three slots and writes the same value to each; null becomes -1, so
			// passing null removes all three limits.
			InitLimits(ref array, 3);

			var v = value ?? -1;
			for (var i = 0; i < 3; i++)
			{
				array[i] = v;
			}
		}

		protected static void SetMaxLimit(ref float[] array, float? value, CameraPointViewConstraintType type)
		{
			// Types with numeric value 0 or less have no slot and are ignored. Otherwise the array
			// grows only as far as needed: numeric value 2 gives id 1 and at least two slots, and
			// slot 0 is normalised to -1 if it was not positive.
			if (type <= 0) return;

			var id = (int)type - 1;
			InitLimits(ref array, id + 1);
			array[id] = value ?? -1;
		}

		/// <summary>Instance which specified only by overwrited options.</summary>
		public sealed class Anonymous : CameraPointView, ICanCopy<ICameraPointView>
		{
			/// <summary>
			/// Backing store for Lazy, created on first use.
			/// </summary>
			static Anonymous _instance;

			/// <summary>
			/// Each proxy stays in the none state until a value or constant is assigned, and the
			/// getters below report false while it is unset.
			/// </summary>
			public readonly LiveValueProxy<Vector3> point;
			public readonly LiveValueProxy<Vector3> pivot;
			public readonly LiveValueProxy<Vector3> direction;

			public readonly LiveValueProxy<float> distance;

			public readonly LiveValueProxy<float> maxTimeByPoint;
			public readonly LiveValueProxy<float> maxTimeByDistance;
			public readonly LiveValueProxy<float> maxTimeByDirection;

			public readonly LiveValueProxy<float> maxVelocityByPoint;
			public readonly LiveValueProxy<float> maxVelocityByDistance;
			public readonly LiveValueProxy<float> maxVelocityByDirection;

			public Anonymous() : base()
			{
				pivot = new LiveValueProxy<Vector3>();
				point = new LiveValueProxy<Vector3>();

				distance = new LiveValueProxy<float>();
				direction = new LiveValueProxy<Vector3>();

				maxTimeByPoint = new LiveValueProxy<float>();
				maxTimeByDistance = new LiveValueProxy<float>();
				maxTimeByDirection = new LiveValueProxy<float>();

				maxVelocityByPoint = new LiveValueProxy<float>();
				maxVelocityByDistance = new LiveValueProxy<float>();
				maxVelocityByDirection = new LiveValueProxy<float>();

				// Puts every proxy in the none state so a fresh instance reports nothing.
				Clear();
			}

			/// <summary>
			/// Unlike Get(false), reading Lazy directly does not reset the shared instance.
			/// </summary>
			public static Anonymous Lazy => _instance ?? (_instance = new Anonymous());

			public override bool GetPoint(out Vector3 value)
			{
				return LiveValue.TryGetValue(point, out value);
			}

			public override bool GetPivot(out Vector3 value)
			{
				return LiveValue.TryGetValue(pivot, out value);
			}

			public override bool GetDirection(out Vector3 value)
			{
				return LiveValue.TryGetValue(direction, out value);
			}

			public override bool GetDistance(out float value)
			{
				return LiveValue.TryGetValue(distance, out value);
			}

			public override bool GetMaxTime(CameraPointViewConstraintType type, out float value)
			{
				// The three named types read their own proxy and count only positive values; any
				// other type falls back to the inherited limit array.
				switch (type)
				{
					case CameraPointViewConstraintType.Point:
						return LiveValue.TryGetValue(maxTimeByPoint, out value) && value > 0;
					case CameraPointViewConstraintType.Distance:
						return LiveValue.TryGetValue(maxTimeByDistance, out value) && value > 0;
					case CameraPointViewConstraintType.Direction:
						return LiveValue.TryGetValue(maxTimeByDirection, out value) && value > 0;
					default:
						return base.GetMaxTime(type, out value);
				}
			}

			public override bool GetMaxVelocity(CameraPointViewConstraintType type, out float value)
			{
				switch (type)
				{
					case CameraPointViewConstraintType.Point:
						return LiveValue.TryGetValue(maxVelocityByPoint, out value) && value > 0;
					case CameraPointViewConstraintType.Distance:
						return LiveValue.TryGetValue(maxVelocityByDistance, out value) && value > 0;
					case CameraPointViewConstraintType.Direction:
						return LiveValue.TryGetValue(maxVelocityByDirection, out value) && value > 0;
					default:
						return base.GetMaxVelocity(type, out value);
				}
			}

			/// <summary>
			/// A plain float argument on an Anonymous reference binds to this overload rather than
			/// the inherited float? one, so it writes the proxies, not timeMaxLimits. Through a
			/// base or interface reference, the inherited overload is used instead.
			/// </summary>
			public void SetMaxTime(float time)
			{
				LiveValue.UseConstant(maxTimeByPoint, time);
				LiveValue.UseConstant(maxTimeByDistance, time);
				LiveValue.UseConstant(maxTimeByDirection, time);
			}

			/// <summary>
			/// Types other than the three named ones are ignored.
			/// </summary>
			public void SetMaxTime(float time, CameraPointViewConstraintType type)
			{
				switch (type)
				{
					case CameraPointViewConstraintType.Point:
						LiveValue.UseConstant(maxTimeByPoint, time); break;
					case CameraPointViewConstraintType.Distance:
						LiveValue.UseConstant(maxTimeByDistance, time); break;
					case CameraPointViewConstraintType.Direction:
						LiveValue.UseConstant(maxTimeByDirection, time); break;
				}
			}

			public void SetMaxVelocity(float velocity)
			{
				LiveValue.UseConstant(maxVelocityByPoint, velocity);
				LiveValue.UseConstant(maxVelocityByDistance, velocity);
				LiveValue.UseConstant(maxVelocityByDirection, velocity);
			}

			public void SetMaxVelocity(float velocity, CameraPointViewConstraintType type)
			{
				switch (type)
				{
					case CameraPointViewConstraintType.Point:
						LiveValue.UseConstant(maxVelocityByPoint, velocity); break;
					case CameraPointViewConstraintType.Distance:
						LiveValue.UseConstant(maxVelocityByDistance, velocity); break;
					case CameraPointViewConstraintType.Direction:
						LiveValue.UseConstant(maxVelocityByDirection, velocity); break;
				}
			}

			/// <summary>
			/// A positive limit in value wins; otherwise the default is used. For example, maxTime
			/// 0 with defaults.maxTime 1.5 stores 1.5. A non-positive result is stored as is and
			/// reads back as no limit.
			/// </summary>
			public void SetConstraint(CameraPointViewConstraintType type, CameraPointViewConstraint value, CameraPointViewConstraint defaults)
			{
				SetMaxTime(value.GetTimeOrDefault(defaults.maxTime), type);
				SetMaxVelocity(value.GetVelocityOrDefault(defaults.maxVelocity), type);
			}

			/// <summary>
			/// Only the Distance and Direction limits are written; the Point proxies keep whatever
			/// they held.
			/// </summary>
			public void SetConstraints(CameraPointViewConstraints constraints)
			{
				var defaults = constraints.defaults;
				SetConstraint(CameraPointViewConstraintType.Distance, constraints.distance, defaults);
				SetConstraint(CameraPointViewConstraintType.Direction, constraints.direction, defaults);
			}

			/// <summary>
			/// Clears the inherited state bits and arrays, then returns every proxy to none.
			/// </summary>
			public override void Reset()
			{
				base.Reset();
				Clear();
			}

			public void Clear()
			{
				LiveValue.UseNone(pivot);
				LiveValue.UseNone(point);
				LiveValue.UseNone(distance);
				LiveValue.UseNone(direction);

				LiveValue.UseNone(maxTimeByPoint);
				LiveValue.UseNone(maxTimeByDistance);
				LiveValue.UseNone(maxTimeByDirection);

				LiveValue.UseNone(maxVelocityByPoint);
				LiveValue.UseNone(maxVelocityByDistance);
				LiveValue.UseNone(maxVelocityByDirection);
			}

			/// <summary>
			/// Clears first so nothing from an earlier use survives where other leaves a value
			/// unset. The values are copied in as constants, so later changes in other are not
			/// followed.
			/// </summary>
			public void Copy(ICameraPointView other)
			{
				Clear();

				if (other.GetPoint(out var p)) LiveValue.UseConstant(point, p);
				if (other.GetDistance(out var d)) LiveValue.UseConstant(distance, d);
				if (other.GetDirection(out p)) LiveValue.UseConstant(direction, p);

				// Walks the constraint types by incrementing the enum from Point to Direction,
				// which relies on their numeric order.
				for (var t = CameraPointViewConstraintType.Point; t <= CameraPointViewConstraintType.Direction; t++)
				{
					if (other.GetMaxTime(t, out d))
						SetMaxTime(d, t);
					if (other.GetMaxVelocity(t, out d))
						SetMaxVelocity(d, t);
				}
			}

			/// <summary>
			/// Get(false) resets and returns the shared instance, so a view obtained earlier that
			/// way is wiped by the next such call; pass true to get an independent instance.
			/// </summary>
			public static Anonymous Get(bool instantiate = false)
			{
				if (instantiate) return new Anonymous();
				else
				{
					Lazy.Reset();
					return Lazy;
				}
			}
		}
	}

	/// <summary>
	/// Options for following a target. Clear sets the defaults: the minimum-distance limit on, both
	/// axis unlocks off and no yaw limit.
	/// </summary>
	public class CameraFollowLimits
	{
		public float? maxDeltaEulerY;

		public bool unlockVertical;
		public bool unlockHorizontal;

		public bool useMinDistanceLimit;

		public CameraFollowLimits()
		{
			Clear();
		}

		public bool HasAxisUnlock => unlockVertical || unlockHorizontal;

		public void Clear()
		{
			maxDeltaEulerY = null;

			unlockVertical = false;
			unlockHorizontal = false;

			useMinDistanceLimit = true;
		}

		/// <summary>
		/// Compares yaw only. If now lies within deviation degrees of perfect's yaw, perfect is
		/// left unchanged and false is returned. Otherwise perfect becomes a unit vector with now's
		/// pitch and roll and a yaw clamped to the nearer edge. For example, perfect yaw 0, now yaw
		/// 50 and deviation 30 give a delta of 50 and a new yaw of 30.
		/// </summary>
		public static bool StrictHorizontalDirection(Vector3 now, float deviation, ref Vector3 perfect)
		{
			var nowEuler = Quaternion.LookRotation(now, Vector3.up).eulerAngles;
			var perfectEuler = Quaternion.LookRotation(perfect, Vector3.up).eulerAngles;
			var deltaAngle = BRARIMEXMath.DeltaAngle(perfectEuler.y, nowEuler.y);

			if (BRARIMEXMath.Abs(deltaAngle) <= deviation)
				return false;

			nowEuler.y = perfectEuler.y + Mathf.Sign(deltaAngle) * deviation;
			perfect = Quaternion.Euler(nowEuler) * Vector3.forward;

			return true;
		}
	}

	/// <summary>
	/// Plain snapshot of the four view values; the operators combine them component by component.
	/// </summary>
	public struct CameraPointViewInfo
	{
		public Vector3 point;
		public Vector3 pivot;
		public Vector3 direction;
		public float distance;

		public CameraPointViewInfo(Vector3 point, Vector3 pivot, Vector3 direction, float distance)
		{
			this.point = point;
			this.pivot = pivot;
			this.direction = direction;
			this.distance = distance;
		}

		public override string ToString()
		{
			return $"Point: {point}, Pivot: {pivot}, Direction: {direction}, Distance: {distance}";
		}

		/// <summary>Additive.</summary>
		public static CameraPointViewInfo operator + (CameraPointViewInfo x, CameraPointViewInfo y)
		{
			// x arrives by value, so changing it here leaves the caller's operand untouched.
			x.point += y.point;
			x.pivot += y.pivot;
			x.direction += y.direction;
			x.distance += y.distance;
			return x;
		}

		/// <summary>Diff.</summary>
		public static CameraPointViewInfo operator - (CameraPointViewInfo x, CameraPointViewInfo y)
		{
			x.point -= y.point;
			x.pivot -= y.pivot;
			x.direction -= y.direction;
			x.distance -= y.distance;
			return x;
		}
	}

	[Serializable]
	public struct CameraPointViewConstraint
	{
		public float maxTime;
		public float maxVelocity;

		/// <summary>
		/// Non-positive values count as unset and fall through to the default.
		/// </summary>
		public float GetTimeOrDefault(float defaultTime)
		{
			return maxTime > 0 ? maxTime : defaultTime;
		}

		public float GetVelocityOrDefault(float defaultVelocity)
		{
			return maxVelocity > 0 ? maxVelocity : defaultVelocity;
		}
	}

	/// <summary>
	/// Turns a bounding box into sample points for the point-based base class.
	/// </summary>
	public abstract class CameraPointViewByBounds : CameraPointViewByPoints
	{
		public abstract int GetBounds(out Bounds bounds);

		protected CameraPointViewByBounds()
		{
		}

		public override bool GetPoints(ICollection<Vector3> buffer)
		{
			// GetBounds returns a status code where only 0 means usable bounds; any other code
			// adds nothing and reports false.
			if (GetBounds(out var bounds) != 0)
				return false;

			BoundsTools.GetCornerPoints(bounds, buffer);
			return true;
		}
	}

	public class CameraPointViewByConstruction : CameraPointViewByBounds
	{
		protected float? maxTime;
		protected CityBuilder.Buildings.Data.IPlacingBuilding construction;

		public CameraPointViewByConstruction()
		{
		}

		/// <summary>
		/// Created eagerly, so Lazy normally takes the reset branch.
		/// </summary>
		static CameraPointViewByConstruction _instance = new CameraPointViewByConstruction();

		public static CameraPointViewByConstruction Get(bool instantiate = false) =>
			instantiate ? new CameraPointViewByConstruction() : Lazy;

		public static CameraPointViewByConstruction Lazy
		{
			get
			{
				if (_instance == null) _instance = new CameraPointViewByConstruction();
				else _instance.Reset();
				return _instance;
			}
		}

		public CityBuilder.Buildings.Data.IPlacingBuilding Construction
		{
			get { return construction; }
			set
			{
				construction = value;
			}
		}

		public void SetMaxTime(float? value) { maxTime = value; }

		public override int GetBounds(out Bounds bounds)
		{
			bounds = new Bounds();
			// -1 marks a missing construction; otherwise the status comes from
			// CameraControl.GetConstructionBounds.
			return construction == null ? -1 : CameraControl.GetConstructionBounds(construction, out bounds);
		}

		public override bool GetMaxTime(CameraPointViewConstraintType type, out float value)
		{
			// Ignores type and returns the single optional maxTime through TryGet for every
			// constraint type.
			return maxTime.TryGet(out value);
		}
	}

	[Serializable]
	public class CameraPointViewByLiveBounds : CameraPointViewByBounds
	{
		static CameraPointViewByLiveBounds _instance;

		public readonly LiveValueProxy<Bounds> bounds = new LiveValueProxy<Bounds>();

		public CameraPointViewByLiveBounds()
		{
		}

		/// <summary>
		/// Each read after the first resets the shared instance, wiping the settings of its
		/// previous user.
		/// </summary>
		public static CameraPointViewByLiveBounds Lazy
		{
			get
			{
				if (_instance == null) _instance = new CameraPointViewByLiveBounds();
				else _instance.Reset();
				return _instance;
			}
		}

		public override void Reset()
		{
			base.Reset();

			LiveValue.UseNone(bounds);
			// Resolves to the inherited float? overload, which writes -1 to all three time slots,
			// so GetMaxTime reports no limit.
			SetMaxTime(default(float?));
		}

		/// <summary>
		/// Status codes are 0 for usable bounds, 1 for bounds that are present but empty, and -1
		/// for no value; GetPoints accepts only 0.
		/// </summary>
		public override int GetBounds(out Bounds value)
		{
			if (bounds.HasValue)
			{
				value = bounds.Value;
				return UnityExtensions.IsEmpty(value) ? 1 : 0;
			}

			value = default(Bounds);
			return -1;
		}

		public static CameraPointViewByLiveBounds Get(bool instantiate = false) =>
			instantiate ? new CameraPointViewByLiveBounds() : Lazy;
	}

	public class CameraPointViewByLivePoints : CameraPointViewByPoints
	{
		static CameraPointViewByLivePoints _instance;

		public readonly LiveValueProxy<Vector3[]> points = new LiveValueProxy<Vector3[]>();

		public CameraPointViewByLivePoints()
		{
		}

		public static CameraPointViewByLivePoints Lazy
		{
			get
			{
				if (_instance == null) _instance = new CameraPointViewByLivePoints();
				else _instance.Reset();
				return _instance;
			}
		}

		public override void Reset()
		{
			base.Reset();

			LiveValue.UseNone(points);
		}

		/// <summary>
		/// Adds the current array to the buffer without clearing it first; with no value, the
		/// buffer is left untouched.
		/// </summary>
		public override bool GetPoints(ICollection<Vector3> buffer)
		{
			if (!points.HasValue)
				return false;

			buffer.AddRange(points.Value);
			return true;
		}

		public static CameraPointViewByLivePoints Get(bool instantiate) => instantiate ? new CameraPointViewByLivePoints() : Lazy;
	}
}
