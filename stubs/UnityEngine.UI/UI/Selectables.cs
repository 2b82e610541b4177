// Stand-in for Unity's UI package (UnityEngine.UI).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;

		[SerializeField]
		private bool m_Interactable = true;

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			foreach (var group in GetComponentsInParent<CanvasGroup>())
			{
				if (!group.interactable)
					return false;
				if (group.ignoreParentGroups)
					break;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		/// <summary>
		/// Unlike Unity's Button, this stub offers no public onClick property for this event.
		/// </summary>
		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public Graphic graphic;

		[SerializeField]
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
					m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
						m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		private void Set(bool value)
		{
			if (m_IsOn == value)
				return;

			m_IsOn = value;
			// Unity also requires the group itself to be active and enabled before it applies this
			// rule; this stub checks only the toggle.
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}

			// Alpha is set at once here, where Unity cross-fades the graphic's alpha in play mode.
			if (graphic != null)
				graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
			onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Unlike Unity, enabling does not notify the group when this toggle is already on.
			if (m_Group != null)
				m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_AllowSwitchOff;

		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));

			foreach (var other in m_Toggles.ToArray())
			{
				if (other == toggle)
					continue;
				other.isOn = false;
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Find(x => x.isOn) != null;
		}

		public void SetAllTogglesOff()
		{
			var oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (var toggle in m_Toggles.ToArray())
				toggle.isOn = false;
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction = Direction.LeftToRight;

		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1;

		[SerializeField]
		private bool m_WholeNumbers;

		[SerializeField]
		protected float m_Value;

		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set { m_HandleRect = value; }
		}

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
					return 0;
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private float ClampValue(float input)
		{
			var newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
				newValue = Mathf.Round(newValue);
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			var newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			// Unity also moves the fill and handle to match the new value; this stub only stores
			// it, and handleRect and direction are never read.
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		private RectTransform m_Content;

		/// <summary>
		/// Unlike Unity, the normalized positions are plain stored values: setting them never moves
		/// content, and reading them never measures it.
		/// </summary>
		private Vector2 m_NormalizedPosition;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { m_NormalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}
}
