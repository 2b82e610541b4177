/*
 * Wraps a Transform or GameObject and exposes its bounds as a live value. When the Live proxy
 * holds a value, that value wins; otherwise BoundsOperations measures the source again on every
 * call.
 */
using UnityEngine;

using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Components
{
	public class ObjectWithBounds : ILiveValue, ILiveValue<Bounds>
	{
		protected UnityEngine.Object source;

		protected LiveValueProxy<Bounds> live = new LiveValueProxy<Bounds>{ Source = LiveValueSource.None };

		public ObjectWithBounds(UnityEngine.Object source)
		{
			this.source = source;
		}

		object ILiveValue.Value { get { return GetBounds(); } }

		public Bounds GetBounds()
		{
			// A null Live proxy falls back to measuring the source, just like a proxy that has no
			// value.
			if(live != null && live.HasValue)
				return live.Value;

			return BoundsOperations.GetBounds(source);
		}

		/// <summary>
		/// UnityEngine.Transform or UnityEngine.GameObject
		/// </summary>
		public UnityEngine.Object Source
		{
			get { return source; }
			set { source = value; }
		}

		public BRARIMEX.LiveValueProxy<UnityEngine.Bounds> Live
		{
			get { return live; }
			set { live = value; }
		}
	
		[ViewField]
		public Transform Transform
		{
			get
			{
				if(source == null)
					return null;

				var trans = source as Transform;
				if(trans != null)
					return trans;

				var obj = source as GameObject;
				if(obj != null)
					return obj.transform;

				return null;
			}
		}

		/// <summary>
		/// Reported as dynamic in every case.
		/// </summary>
		public bool IsDynamic
		{
			get { return true; }
		}

		/// <summary>
		/// Reflects only the Live proxy; Value still returns measured bounds when this is false.
		/// </summary>
		public bool HasValue {
			get { return live != null && live.HasValue; }
		}

		public Bounds Value {
			get { return GetBounds (); }
		}
	}
}
