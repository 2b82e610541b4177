// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}

		public virtual int renderOrderPriority
		{
			get { return int.MinValue; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!active.Contains(this))
				active.Add(this);
		}

		protected override void OnDisable()
		{
			active.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\n" +
				"eventCamera: " + eventCamera + "\n" +
				"sortOrderPriority: " + sortOrderPriority + "\n" +
				"renderOrderPriority: " + renderOrderPriority;
		}
	}

	[RequireComponent(typeof(Camera))]
	public class PhysicsRaycaster : BaseRaycaster
	{
		protected Camera m_EventCamera;

		public override Camera eventCamera
		{
			get
			{
				if (m_EventCamera == null)
					m_EventCamera = GetComponent<Camera>();
				return m_EventCamera ?? Camera.main;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var camera = eventCamera;
			if (camera == null)
				return;

			var ray = camera.ScreenPointToRay(eventData.position);
			var distance = camera.farClipPlane - camera.nearClipPlane;
			// Filters only by the camera's culling mask; Unity's PhysicsRaycaster also intersects
			// it with its own event mask.
			var hits = Physics.RaycastAll(ray, distance, camera.cullingMask);
			System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

			for (int b = 0, count = hits.Length; b < count; ++b)
			{
				resultAppendList.Add(new RaycastResult
				{
					gameObject = hits[b].collider.gameObject,
					module = this,
					distance = hits[b].distance,
					worldPosition = hits[b].point,
					worldNormal = hits[b].normal,
					screenPosition = eventData.position,
					index = resultAppendList.Count
				});
			}
		}
	}
}
