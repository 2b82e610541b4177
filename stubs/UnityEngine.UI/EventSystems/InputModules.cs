// Stand-in for Unity's UI package (UnityEngine.UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// This stub declares no abstract Process, unlike Unity, so subclasses need not handle input.
	/// </summary>
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		private EventSystem m_EventSystem;

		protected EventSystem eventSystem
		{
			get
			{
				if (m_EventSystem == null)
					m_EventSystem = GetComponent<EventSystem>();
				return m_EventSystem;
			}
		}

		protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
		{
			for (var i = 0; i < candidates.Count; ++i)
			{
				if (candidates[i].gameObject == null)
					continue;
				return candidates[i];
			}
			return new RaycastResult();
		}

		public virtual void DeactivateModule()
		{
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;

		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		protected bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (!m_PointerData.TryGetValue(id, out data) && create)
			{
				data = new PointerEventData(eventSystem)
				{
					pointerId = id,
				};
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		protected void CopyFromTo(PointerEventData from, PointerEventData to)
		{
			to.position = from.position;
			to.delta = from.delta;
			to.scrollDelta = from.scrollDelta;
			to.pointerCurrentRaycast = from.pointerCurrentRaycast;
			to.pointerEnter = from.pointerEnter;
		}

		/// <summary>
		/// Returns an empty MouseState here; Unity fills in left, right and middle button data from
		/// the current mouse input and raycast.
		/// </summary>
		protected virtual MouseState GetMousePointerEventData(int id)
		{
			return new MouseState();
		}

		public class ButtonState
		{
			private PointerEventData.InputButton m_Button = PointerEventData.InputButton.Left;

			public MouseButtonEventData eventData { get; set; }

			public PointerEventData.InputButton button
			{
				get { return m_Button; }
				set { m_Button = value; }
			}
		}

		public class MouseState
		{
			private List<ButtonState> m_TrackedButtons = new List<ButtonState>();

			public ButtonState GetButtonState(PointerEventData.InputButton button)
			{
				ButtonState tracked = null;
				for (var i = 0; i < m_TrackedButtons.Count; i++)
				{
					if (m_TrackedButtons[i].button == button)
					{
						tracked = m_TrackedButtons[i];
						break;
					}
				}

				if (tracked == null)
				{
					tracked = new ButtonState { button = button, eventData = new MouseButtonEventData() };
					m_TrackedButtons.Add(tracked);
				}
				return tracked;
			}

			public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data)
			{
				var toModify = GetButtonState(button);
				toModify.eventData.buttonState = stateForMouseButton;
				toModify.eventData.buttonData = data;
			}
		}

		public class MouseButtonEventData
		{
			public PointerEventData.FramePressState buttonState;
			public PointerEventData buttonData;
		}
	}

	/// <summary>
	/// Empty in this stub, so it never reads input or sends events, unlike Unity's module.
	/// </summary>
	public class StandaloneInputModule : PointerInputModule
	{
	}
}
