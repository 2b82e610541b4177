/*
 * Forwards each camera-point query, plus Enabled and Recalculate, to another ICameraPointView held
 * in proxy. With no proxy, every getter writes a zero value and returns false, Enabled reads false
 * and ignores writes, and Recalculate does nothing.
 */
using UnityEngine;

namespace Brineria
{
	public class CameraPointViewProxyComponent : CameraPointViewComponent
	{
		/// <summary>
		/// This class never assigns it; until something does, the component reports itself
		/// disabled.
		/// </summary>
		protected ICameraPointView proxy;
		public ICameraPointView Proxy { get { return proxy; } }
		public override bool Enabled
		{
			// True only when a proxy exists and that proxy itself reports enabled.
			get { return proxy != null && proxy.Enabled; }
			set { if(proxy != null) proxy.Enabled = value; }
		}

		public override bool GetPoint(out Vector3 value)
		{
			if(proxy != null) return proxy.GetPoint(out value);
			value = new Vector3();
			return false;
		}

		public override bool GetPivot(out Vector3 value)
		{
			if(proxy != null) return proxy.GetPivot(out value);
			value = new Vector3();
			return false;
		}

		public override bool GetDirection(out Vector3 value)
		{
			if(proxy != null) return proxy.GetDirection(out value);
			value = new Vector3();
			return false;
		}

		public override bool GetDistance(out float value)
		{
			if(proxy != null) return proxy.GetDistance(out value);
			value = 0;
			return false;
		}

		public override bool GetMaxTime(CameraPointViewConstraintType type, out float value)
		{
			if(proxy != null) return proxy.GetMaxTime(type, out value);
			value = 0;
			return false;
		}

		public override bool GetMaxVelocity(CameraPointViewConstraintType type, out float value)
		{
			if(proxy != null) return proxy.GetMaxVelocity(type, out value);
			value = 0;
			return false;
		}

		public override void Recalculate(CameraControl view)
		{
			if(proxy != null) proxy.Recalculate(view);
		}
	}
}
