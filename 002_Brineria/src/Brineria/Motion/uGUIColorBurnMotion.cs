/*
 * Animates the burn amount of a uGUIMaterialColorBurnEffect from pointer events. UpdateDirection
 * counts hover and press, picks the from and to burn values and a timeline direction. It then
 * repositions the timeline from the current burn, so playback resumes from the shown value.
 * Simulate interpolates between those values, or, while an override is active, between normal and
 * hover scaled by the override's factor.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Reflection.Emit;

using BRARIMEX;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Promises;

using Brineria.Game.UI.uGUI;
using Brineria.Game;
using Brineria.UI;
using Brineria.UI.uGUI;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Brineria.Game.UI.uGUI;
	using Evaluator = System.Func<float, float>;

	public class uGUIColorBurnMotion : MotionComponent
	{
		#region Types

		public class ColorBurnPlayback : MotionPlayback
		{
			/// <summary>
			/// Multiplies the interpolated burn while this playback is the active override.
			/// </summary>
			public float scaleFactor = 1f;
		}

		#endregion

		#region properties and fields

		[SerializeField] protected uGUIEventListener eventListener;
		[SerializeField] protected uGUIMaterialColorBurnEffect control;

		protected float fromValue;
		protected float toValue;

		/// <summary>
		/// Counters rather than flags, so overlapping enter or down events balance out; both are
		/// reset on enable and disable.
		/// </summary>
		protected byte isDown;
		protected byte isOver;

		public float normalValue;
		public float hoverValue = 0.2f;
		public float pressValue = -0.2f;

		#endregion

		public uGUIEventListener EventListener
		{
			get { return eventListener ?? (eventListener = uGUIEventListener.Get(gameObject)); }
		}

		public uGUIMaterialColorBurnEffect LazyControl
		{
			get { return control ?? (control = UnityTools.TryGetComponent<uGUIMaterialColorBurnEffect>(this)); }
		}

		protected override void Simulate(float normalized)
		{
            float tp, fp; // tp - target lock on hover, fp - normal lock value
            float scale = 1f;

			if (HasOverride())
			{
				tp = hoverValue;
				fp = normalValue;

                // scale stays 1 unless the override, after MaybeProxy, is a ColorBurnPlayback.
                var options = playbackOverride.MaybeProxy() as ColorBurnPlayback;
                if (options != null) scale = options.scaleFactor;
			}
			else
			{
                tp = toValue;
				fp = fromValue;
			}

            // The implicit bool check on LazyControl also skips a destroyed effect.
            if (LazyControl) control.Burn = Tween.Lerp(fp, tp, normalized) * scale;
		}

		protected void UpdateDirection(uGUIEventListener source)
		{
			UpdateDirection(source.EventType);
		}

		protected void UpdateDirection(EventTriggerType eventType)
		{
			// IsActive requires the component to be enabled, which is why Awake turns
			// autoDeactivate off: a self-disabled component would drop later events here.
			if (!IsActive()) return;
			if (IgnoreEventType(eventType)) return;

			switch (eventType)
			{
				case EventTriggerType.PointerEnter:
				{
					isOver++;

					// Entering while still pressed runs backward toward pressValue; otherwise it
					// runs forward toward hoverValue from the existing fromValue.
					if (isDown > 0)
					{
						fromValue = pressValue;
						toValue = normalValue;
						timeline.IsForward = false;
					}
					else
					{
						timeline.IsForward = true;
						toValue = hoverValue;
					}
					break;
				}
				case EventTriggerType.PointerExit:
				{
					isOver--;

					// Leaving while pressed runs forward from press to normal; otherwise it runs
					// backward toward normalValue.
					if (isDown > 0)
					{
						fromValue = pressValue;
						toValue = normalValue;
						timeline.IsForward = true;
					}
					else
					{
						fromValue = normalValue;
						timeline.IsForward = false;
					}
					break;
				}
				case EventTriggerType.PointerDown:
				{
					isDown++;

					fromValue = pressValue;
					timeline.IsForward = false;
					break;
				}
				case EventTriggerType.PointerUp:
				{
					isDown--;

					// Release goes forward to hover if the pointer is still over, else to normal.
					toValue = isOver > 0 ? hoverValue : normalValue;
					timeline.IsForward = true;
					break;
				}
				default:
				{
                    return; // don't replay or rewind, leave it
				}
			}

            // Tween.InLerp maps the current burn back into the from-to range, and its absolute
            // value becomes the timeline position. The motion therefore continues from the shown
            // burn instead of restarting.
            var normalized = Mathf.Abs(Tween.InLerp(fromValue, toValue, LazyControl != null ? control.Burn : 0f));
            timeline.Normalized = normalized;
			timeline.Continue();
		}

		private bool IgnoreEventType(EventTriggerType eventType)
		{
			var ignors = ConfigService.UIConfig.ignoreEventTriggers;
			if (ignors == null) return false;
			return ignors.Contains(eventType);
		}

		protected override void Awake()
		{
			base.Awake();
			autoDeactivate = false;
		}

		protected override void Start()
		{
			base.Start();
			EventListener.Trace += UpdateDirection;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			isDown = isOver = 0;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			isDown = isOver = 0;

			// Disabling snaps the burn and the timeline back to the normal state.
			fromValue = toValue = normalValue;
			if (control != null) control.Burn = normalValue;
			if (timeline != null) timeline.Normalized = 0f;
		}
	}
}
