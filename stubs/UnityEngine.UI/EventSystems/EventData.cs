// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Text;

namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used
		{
			get { return m_Used; }
		}

		public virtual void Reset()
		{
			m_Used = false;
		}

		public virtual void Use()
		{
			m_Used = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The eventSystem argument is ignored in this stub; Unity's BaseEventData keeps it to
		/// expose currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	/// <summary>
	/// This stub carries no moveVector or moveDir, unlike Unity's AxisEventData.
	/// </summary>
	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;

		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public enum FramePressState
		{
			Pressed,
			Released,
			PressedAndReleased,
			NotChanged
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			scrollDelta = Vector2.zero;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }

		public GameObject rawPointerPress { get; set; }

		public GameObject pointerDrag { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public RaycastResult pointerPressRaycast { get; set; }

		public bool eligibleForClick { get; set; }

		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public float clickTime { get; set; }

		public int clickCount { get; set; }

		public Vector2 scrollDelta { get; set; }

		public bool useDragThreshold { get; set; }

		public bool dragging { get; set; }

		public InputButton button { get; set; }

		/// <summary>
		/// This stub uses a plain auto-property; Unity's setter also moves the previous value into
		/// lastPress when the value changes.
		/// </summary>
		public GameObject pointerPress { get; set; }

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendLine("<b>Position</b>: " + position);
			sb.AppendLine("<b>delta</b>: " + delta);
			sb.AppendLine("<b>eligibleForClick</b>: " + eligibleForClick);
			sb.AppendLine("<b>pointerEnter</b>: " + pointerEnter);
			sb.AppendLine("<b>pointerPress</b>: " + pointerPress);
			sb.AppendLine("<b>pointerDrag</b>: " + pointerDrag);
			sb.AppendLine("<b>Use Drag Threshold</b>: " + useDragThreshold);
			sb.AppendLine("<b>Current Rayast:</b>");
			sb.AppendLine(pointerCurrentRaycast.ToString());
			sb.AppendLine("<b>Press Rayast:</b>");
			sb.AppendLine(pointerPressRaycast.ToString());
			return sb.ToString();
		}
	}

	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		public bool isValid
		{
			get { return module != null && gameObject != null; }
		}

		public override string ToString()
		{
			if (!isValid)
				return "";
			return "Name: " + gameObject + "\n" +
				"module: " + module + "\n" +
				"distance: " + distance + "\n" +
				"index: " + index + "\n" +
				"depth: " + depth + "\n" +
				"worldNormal: " + worldNormal + "\n" +
				"worldPosition: " + worldPosition + "\n" +
				"screenPosition: " + screenPosition + "\n" +
				"module.sortOrderPriority: " + module.sortOrderPriority + "\n" +
				"module.renderOrderPriority: " + module.renderOrderPriority + "\n" +
				"sortingLayer: " + sortingLayer + "\n" +
				"sortingOrder: " + sortingOrder;
		}
	}
}
