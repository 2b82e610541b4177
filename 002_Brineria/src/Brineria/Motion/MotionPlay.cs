/*
 * Turns pointer events from a uGUIEventListener into playback of a MotionComponent. Each event
 * raised through the listener's Trace goes through ConvertEvent and is checked against playEvents.
 * It is then given a direction, and the component, found lazily on this object, is continued that
 * way; activeEvent keeps the last event that started playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Reflection.Emit;

using BRARIMEX;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;
using UnityEngine.UI;

using Promises;
using Brineria.UI;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;
	using Brineria.UI.uGUI;

	/// <summary>
	/// Plays underlying motion component after UI event is fired.
	/// Component must be derived from MotionComponent base class
	/// </summary>
	public class MotionPlay : MonoBehaviour
	{
		#region properties and fields

		[SerializeField] protected uGUIEventListener eventListener;
		[SerializeField] protected MotionComponent instance;
		[SerializeField] protected PlayMotionEventID activeEvent;
		[SerializeField] protected List<PlayMotionEventID> playEvents;

		/// <summary>
		/// Only these five trigger types map; ConvertEvent returns the enum's default value for any
		/// other type.
		/// </summary>
		protected static readonly Dictionary<EventTriggerType, PlayMotionEventID> uGUIEventsRegistry = new Dictionary<EventTriggerType, PlayMotionEventID>()
		{
			{ EventTriggerType.PointerEnter, PlayMotionEventID.PointerEnter },
			{ EventTriggerType.PointerExit, PlayMotionEventID.PointerExit },
			{ EventTriggerType.PointerDown, PlayMotionEventID.PointerDown },
			{ EventTriggerType.PointerUp, PlayMotionEventID.PointerUp },
			{ EventTriggerType.PointerClick, PlayMotionEventID.PointerClick },
		};

		public List<PlayMotionEventID> PlayEvents
		{
			get { return playEvents; }
			set { playEvents = value; }
		}

		public PlayMotionEventID ActiveEvent
		{
			get { return activeEvent; }
		}

		public uGUIEventListener EventListener
		{
			get {  return eventListener ?? ( eventListener = uGUIEventListener.Get(gameObject)); }
		}

		#endregion

		#region Methods

		protected void PlayByEvent(uGUIEventListener source)
		{
			// Cleared first, so activeEvent reads None after any event that does not start
			// playback.
			activeEvent = PlayMotionEventID.None;
			var eventID = ConvertEvent(source.EventType);

			if (eventID == PlayMotionEventID.None || !CanExecutePlayEvent(eventID)) return;
			var direction = GetDirection(eventID, source);

			if (instance == null) instance = BRARIMEX.Utility.UnityTools.GetComponentQuick<MotionComponent>(this);
			if (instance == null) return;

			// When the component's default playback options are not forward, the direction is
			// inverted, so PointerEnter then plays toward the start.
			if (!instance.Playback.Options.forward) direction = !direction;

			// Resets the cycle count to zero before continuing in the chosen direction.
			instance.ClearCycles();
			instance.Continue(direction);
			activeEvent = eventID;

			OnPlayByEvent(source, activeEvent);
		}

		/// <summary>
		/// Enter, Down and Click play forward; Exit and Up play backward. PointerOver and
		/// PointerPress follow the listener's current hover or press state, and any other ID
		/// throws.
		/// </summary>
		protected bool GetDirection(PlayMotionEventID eventID, uGUIEventListener source)
		{
			switch (eventID)
			{
				case PlayMotionEventID.PointerEnter:
				case PlayMotionEventID.PointerDown:
				case PlayMotionEventID.PointerClick:
					return true;

				case PlayMotionEventID.PointerExit:
				case PlayMotionEventID.PointerUp:
					return false;

				case PlayMotionEventID.PointerOver:
					return source.IsOver;

				case PlayMotionEventID.PointerPress:
					return source.IsDown;

				default:
					throw new ArgumentOutOfRangeException("eventID", eventID, string.Empty);
			}
		}

		protected bool CanExecutePlayEvent(PlayMotionEventID eventID)
		{
			// A null or empty list blocks every event. An Any entry accepts all events, a
			// PointerOver entry accepts Enter and Exit, and a PointerPress entry accepts Down and
			// Up; otherwise the event must be listed exactly.
			if (playEvents == null || playEvents.Count < 1) return false;

			for (int i = 0, somethingWentWrong = playEvents.Count; i < somethingWentWrong; i++)
			{
				var input = playEvents[i];

				if (input == PlayMotionEventID.Any) return true;
				if (input == eventID) return true;

				switch (eventID)
				{
					case PlayMotionEventID.PointerEnter:
					case PlayMotionEventID.PointerExit:
						if (input == PlayMotionEventID.PointerOver) return true;
						break;

					case PlayMotionEventID.PointerDown:
					case PlayMotionEventID.PointerUp:
						if (input == PlayMotionEventID.PointerPress) return true;
						break;
				}
			}

			return false;
		}

		protected virtual void OnPlayByEvent(uGUIEventListener source, PlayMotionEventID eventID)
		{

		}

		#endregion

		#region Ticked

		protected virtual void OnUIEvent(uGUIEventListener source)
		{
			// The this check uses Unity's overloaded comparison to skip a destroyed component
			// whose handler is still attached.
			if (this && enabled && gameObject.activeInHierarchy) PlayByEvent(source);
		}

		protected virtual void Start()
		{
			EventListener.Trace += OnUIEvent;
		}

		protected virtual void OnDestroy()
		{
			EventListener.Trace -= OnUIEvent;
		}

		#endregion

		protected static PlayMotionEventID ConvertEvent(EventTriggerType eventID)
		{
			PlayMotionEventID result;
			uGUIEventsRegistry.TryGetValue(eventID, out result);
			return result;
		}
	}
}
