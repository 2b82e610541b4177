/*
 * Points a Vector3 or nullable Vector3 value proxy at a transform property. Both overloads throw
 * on a null proxy. They reuse a TransformLiveValue the proxy already holds, or otherwise replace
 * its live value with a new one. Then they set the property, Position unless another is given, and
 * the transform, which may be null.
 */
using System.Runtime.InteropServices;
using System;
using BRARIMEX;
using UnityEngine;

namespace Brineria.LiveValues 
{
	public static class LiveValueExtensions 
	{
		public static void SetLiveTransform(this LiveValueProxy<Vector3> proxy, Transform transform, [Optional, DefaultParameterValue(TransformLiveValue.PropertyName.Position)] TransformLiveValue.PropertyName propertyName)
		{
			if(proxy == null)
			{
				throw new ArgumentNullException("proxy");
			}

			TransformLiveValue liveValue = proxy.Live as TransformLiveValue;

			if(liveValue == null)
			{
				proxy.Live = liveValue = new TransformLiveValue();
			}

			liveValue.Property = propertyName;
			liveValue.Transform = transform;
		}

		public static void SetLiveTransform(this LiveValueProxy<Vector3?> proxy, Transform transform, [Optional, DefaultParameterValue(TransformLiveValue.PropertyName.Position)] TransformLiveValue.PropertyName propertyName)
		{
			if(proxy == null)
			{
				throw new ArgumentNullException("proxy");
			}

			TransformLiveValue liveValue = proxy.Live as TransformLiveValue;

			if(liveValue == null)
			{
				proxy.Live = liveValue = new TransformLiveValue();
			}

			liveValue.Property = propertyName;
			liveValue.Transform = transform;
		}
	}
}
