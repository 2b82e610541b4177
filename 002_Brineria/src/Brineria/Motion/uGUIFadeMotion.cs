/*
 * Fades a CanvasRenderer, CanvasGroup or ICanFade component, chosen by fadeObject, between from
 * and to. Simulate tries the selected kind first and falls back to lower kinds when that component
 * is missing, caching whatever it finds in fadeable. Bit 0 of state marks a hierarchy-driven fade:
 * the start value comes from uGUITools, and OnExit hands the canvas group back to its parents.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Reflection.Emit;

using BRARIMEX;
using BRARIMEX.UI;
using BRARIMEX.Utility;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Promises;
using Brineria.UI;
using Brineria.UI.uGUI;

using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Brineria.Game.UI.uGUI;
	using Evaluator = System.Func<float, float>;

	/// <summary>
	/// Fade canvasGroup with motion component.
	///
	/// 1. Set field fadeObject to CanvasGroup or VisibilityObject to fade in/out
	/// 2. Set visibility state manually (on or off)
	/// </summary>
	public class uGUIFadeMotion : MotionComponent
	{
		#region Types

		protected const int TO_HIERARCHY_DRIVEN_FADE_BIT = 0;

		/// <summary>
		/// Order matters: Simulate compares with &gt;=, so each kind falls back to the ones below
		/// it.
		/// </summary>
		public enum FadeType
		{
			CanvasRenderer = 0,
			CanvasGroup = 1,
			VisibilityObject = 2,
		}

		#endregion

		#region fields and properties

		protected BRARIMEX.Bit8 state;
		protected object fadeable;
		[SerializeField] protected FadeType fadeObject = FadeType.VisibilityObject;
		[NonSerialized] public float from;
		[NonSerialized] public float to = 1f;

		public FadeType FadeObject
		{
			get { return fadeObject; }
			set { fadeObject = value; }
		}

		public CanvasGroup CanvasGroup
		{
			get { return fadeable as CanvasGroup ?? UnityTools.GetComponentQuick<CanvasGroup>(fadeable as Component); }
		}
		
		#endregion

		#region Methods

		public bool ToDrivenCanvas(bool toSelfDriven, bool autoPlay = true)
		{
			return toSelfDriven ? ToSelfDrivenCanvas(autoPlay) : ToHierarchyDrivenCanvas(autoPlay);
		}

		public bool ToSelfDrivenCanvas(bool autoPlay)
		{
			var canvasGroup = CanvasGroup;
			// CanvasRenderer mode is promoted to CanvasGroup; VisibilityObject is left as is.
			if (fadeObject < FadeType.CanvasGroup) fadeObject = FadeType.CanvasGroup;
			if (canvasGroup == null) canvasGroup = this.RequireComponent<CanvasGroup>();

			const int BIT = TO_HIERARCHY_DRIVEN_FADE_BIT;
			state.ClearUnsafe(BIT);

			var normalized = uGUITools.CalculateHierarchyAlpha(canvasGroup, BIT);
			// The group stops inheriting parent alpha and takes the computed hierarchy value. The
			// timeline is set to that same value, so a forward fade starts from it.
			canvasGroup.ignoreParentGroups = true;
			canvasGroup.alpha = normalized;
			timeline.Normalized = normalized;

			if (autoPlay) ContinueMotion(true);
			return true;
		}

		public bool ToHierarchyDrivenCanvas(bool autoPlay)
		{
			if (fadeObject < FadeType.CanvasGroup) fadeObject = FadeType.CanvasGroup;

			const int BIT = TO_HIERARCHY_DRIVEN_FADE_BIT;
			state.SetUnsafe(BIT);

			// Plays backward; while the bit is set, Simulate replaces the start value with a
			// hierarchy alpha.
			if (autoPlay) ContinueMotion(false);
			return true;
		}
	
		protected override void Simulate(float normalized)
		{
			var lerpFrom = from;

			if (state[TO_HIERARCHY_DRIVEN_FADE_BIT])
			{
				uGUITools.TryCalculateHierarchyAlpha(CanvasGroup, ref lerpFrom, TO_HIERARCHY_DRIVEN_FADE_BIT + 1);
			}

			var t = BRARIMEXMath.Lerp(lerpFrom, to, normalized);

			if (fadeObject >= FadeType.VisibilityObject)
			{
				var fader = fadeable as ICanFade;
				// A cache of the wrong type is replaced by a fresh lookup, possibly with null, so
				// the next branch looks up its own kind.
				if (fadeable == null || fader == null) fadeable = fader = UnityTools.GetComponentQuick(this, typeof(ICanFade)) as ICanFade;

				if (fader != null)
				{
					// Transparency is the inverse of alpha, so t = 0.3 gives 0.7. A fader that
					// cannot fade logs an error and returns without trying other kinds.
					if (fader.CanFade) fader.Transparency = 1 - t;
					else Debug.LogError("Trying to fade unfadable! " + UnityTools.GetHierarchy(fadeable as Component));
					return;
				}
			}

			if (fadeObject >= FadeType.CanvasGroup)
			{
				var groups = fadeable as CanvasGroup;
				if (fadeable == null || groups == null) fadeable = groups = UnityTools.GetComponentQuick(this, typeof(CanvasGroup)) as CanvasGroup;

				if (groups != null)
				{
					groups.alpha = t;
					// Raycasts are blocked only above 0.01 alpha, so an almost invisible group
					// lets clicks through.
					groups.blocksRaycasts = t > 0.01f;
					return;
				}
			}

			if (fadeObject >= FadeType.CanvasRenderer)
			{
				var renderer = fadeable as CanvasRenderer;
				if (fadeable == null || renderer == null) fadeable = renderer = UnityTools.GetComponentQuick(this, typeof(CanvasRenderer)) as CanvasRenderer;

				if (renderer != null)
				{
					renderer.SetAlpha(t);
					return;
				}
			}
		}

		protected override void OnExit()
		{
			base.OnExit();

			// Only when state.Clear reports the hierarchy bit is the group set to alpha to, made
			// interactive and reattached to its parent groups; the whole state is then zeroed.
			if (state.Clear(TO_HIERARCHY_DRIVEN_FADE_BIT))
			{
				var canvasGroup = CanvasGroup;
				if (canvasGroup)
				{
                    canvasGroup.alpha = to;
                    canvasGroup.blocksRaycasts = true;
					canvasGroup.ignoreParentGroups = false;
				}
			}

			state.value = 0;
		}

		#endregion
	}
}
