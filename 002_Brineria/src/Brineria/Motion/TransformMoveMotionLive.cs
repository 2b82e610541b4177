/*
 * Serializable endpoint for move motions whose Vector3 may come from a constant, a function or the
 * TransformPositionLiveValue held in live. The explicit interface members forward to the base
 * class's constant, function and Source state. Reads go through ProxyValue and ProxyHasValue,
 * passing live along. The interface setters raise NotifyValueChanged only when the stored value
 * actually changes.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;
using System.Reflection.Emit;

using BRARIMEX;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Component = UnityEngine.Component;
using Type = System.Type;

using Brineria.Game;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;

	[Serializable] public class TransformMoveMotionLive : LiveValueProxyBase<Vector3>, ILiveValue<Vector3>, ILiveValue, ILiveValueProxy, ILiveValueProxy<Vector3>
	{
        [SerializeField] protected TransformPositionLiveValue live = new TransformPositionLiveValue();

		object ILiveValue.Value
		{
			get{ return ProxyValue(this, live); }
		}

		object ILiveValueProxy.Constant
		{
			get { return constant; }
			set
			{
				Vector3 that;
				// null becomes the zero vector and a Vector2 is widened with z = 0; any other type
				// throws InvalidCastException, and an equal value skips the notification.
				if (value == null) that = default(Vector3);
				else if (value is Vector3) that = (Vector3)value;
				else if (value is Vector2) that = (Vector2)value;
				else throw new InvalidCastException(string.Format("Can't cast object of type {0} to Vector3", value.GetType()));
				if (constant == that) return;
				constant = that; NotifyValueChanged();
			}
		}

		object ILiveValueProxy.Function
		{
			get { return function; }
			set
			{
				// A value that is not a Func<Vector3> is stored as null by the as cast.
				if (Property.Set<Func<Vector3>>(ref function, value as Func<Vector3>)) NotifyValueChanged();
			}
		}

        ILiveValue ILiveValueProxy.Live
        {
            get { return live; }
            set
            {
                // A live value of any other type than TransformPositionLiveValue is stored as null
                // by the as cast.
                if (this.SetLive<TransformPositionLiveValue>(ref live, value as TransformPositionLiveValue)) NotifyValueChanged();
            }
        }

        public bool HasValue
        {
            get { return ProxyHasValue(this, live); }
        }

        public Vector3 Value
        {
            get { return ProxyValue(this, live); }
        }

        public ILiveValue<Vector3> Live
        {
            get { return live; }
            // Unlike the interface setter above, this one raises no change notification.
            set { this.SetLive<TransformPositionLiveValue>(ref live, value as TransformPositionLiveValue); }
        }

        public TransformPositionLiveValue LiveTransform
        {
            get { return live; }
        }

        bool ILiveValue.IsDynamic
        {
            get { return IsDynamic; }
        }

        /// <summary>
        /// The generic and non-generic interface members forward to the same base properties, so
        /// both views read and write one state.
        /// </summary>
        Vector3 ILiveValueProxy<Vector3>.Constant
        {
            get { return Constant; }
            set { Constant = value; }
        }

        Func<Vector3> ILiveValueProxy<Vector3>.Function
        {
            get { return Function; }
            set { Function = value; }
        }

        LiveValueSource ILiveValueProxy.Source
        {
            get { return Source; }
            set { Source = value; }
        }
    }
}
