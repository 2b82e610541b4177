/*
 * Makes a button grow slightly while pressed: pointer down and up events drive one scale motion,
 * set up once in Initialize, that runs for 0.05 seconds with sine easing.
 */
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using Brineria.Motion;
using BRARIMEX.Utility;
using System;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Brineria.Game.UI.Symbols
{
	public class AnimatedButton : ColorBurnButton
	{
		public AnimatedButton()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			this.Events.AddEvent(EventTriggerType.PointerDown, new Action<uGUIEventListener>(this.AnimateDown));
			this.Events.AddEvent(EventTriggerType.PointerUp, new Action<uGUIEventListener>(this.AnamateUp));
			this.transform = this.GameObject.RectTransform();
			// Both end scales are taken from the scale at this moment, so a scale of (1, 1, 1)
			// gives a target of (1.1, 1.1, 1.1); scale changes made after Initialize are not
			// picked up.
			this.scaleMotion = this.GameObject.RequireComponent(delegate(TransformScaleMotion x)
			{
				x.Playback.Options.Duration(0.05f);
				Brineria.Motion.EaseTools.UseSineEase(x.Playback.Ease, Brineria.Motion.EasingMode.EaseInOut);
				x.from.UseConstant(this.transform.localScale, false);
				x.to.UseConstant(this.transform.localScale * 1.1f, false);
			});
		}

		private void AnamateUp(uGUIEventListener obj)
		{
			// Presses and releases while the style is disabled leave the motion untouched.
			if (!base.Style.IsInState(ColorState.DISABLED))
			{
				this.scaleMotion.Continue(false);
			}
		}

		private void AnimateDown(uGUIEventListener obj)
		{
			if (!base.Style.IsInState(ColorState.DISABLED))
			{
				this.scaleMotion.Continue(true);
			}
		}

		protected RectTransform transform;

		protected TransformScaleMotion scaleMotion;
	}
}
