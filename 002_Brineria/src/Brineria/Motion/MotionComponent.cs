/*
 * Base for components that animate something along a Timeline, whose options come from the
 * serialized playback or from an override while one is set. Play and Continue calls reset the
 * completion promise and enable the component. LateUpdate then advances the timeline by the frame
 * time and passes the eased value to the subclass's Simulate. On completion the promise resolves
 * and OnComplete and OnExit run; stopping, disabling or destroying rejects it instead. With
 * autoDeactivate set, the component disables itself at completion or stop.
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
using Motor = Brineria.Motion.IMotionValue<UnityEngine.Matrix4x4>;
using Target = UnityEngine.Transform;

namespace Brineria.Motion
{
	using Evaluator = System.Func<float, float>;

	public abstract class MotionComponent : UIBehaviour
	{
		#region base

		[SerializeField] protected UnityMotionPlayback playback;
		[SerializeField] protected PlaybackLibrary library;

		protected IMotionPlayback playbackOverride;
		protected Timeline timeline;
		/// <summary>
		/// Starts resolved, so WaitMotionComplete before any play returns a settled promise; play
		/// calls reset it only when it is not pending, so a run in progress keeps its pending
		/// promise.
		/// </summary>
		protected Deferred waitComplete;
		/// <summary>
		/// waitForSeconds is a delay consumed by AdvanceBy before the timeline moves.
		/// </summary>
		protected bool autoDeactivate; public float waitForSeconds;

		protected abstract void Simulate(float normalized);

		protected MotionComponent()
		{
			playback = new UnityMotionPlayback();
			timeline = new Timeline() { Playback = playback.Options };
			waitComplete = new Deferred();
			waitComplete.Resolve();

			autoDeactivate = true;
		}

		#endregion

		#region Playback

		/// <summary>
		/// Playback original default settings.
		/// </summary>
		public UnityMotionPlayback Playback
		{
			get { return playback; }
		}

		/// <summary>
		/// Can be set to other custom playback settings. Or default playback when set to null.
		/// </summary>
		public IMotionPlayback PlaybackOverride
		{
			get { return playbackOverride; }
			set { UseOverride(value); }
		}

		/// <summary>
		/// Returns actual playback options used.
		/// </summary>
		public IMotionPlayback GetActivePlayback()
		{
			return playbackOverride ?? playback;
		}

		/// <summary>
		/// Returns actual playback ease used.
		/// </summary>
		public IEasing GetActiveEase()
		{
			// The override's ease wins only when it is non-null; otherwise the default playback's
			// ease is used even while an override is active.
			if (playbackOverride != null && playbackOverride.Ease != null) return playbackOverride.Ease;
			return playback != null ? playback.Ease : null;
		}

		/// <summary>
		/// Returns true when a playback override is active.
		/// </summary>
		public bool HasOverride()
		{
			return playbackOverride != null;
		}

		/// <summary>
		/// Set the playback temporary setting.
		/// </summary>
		public void UseOverride(IMotionPlayback value)
		{
			// Falls back to the default options both when value is null and when its Options are
			// null.
			timeline.Playback = (value != null ? value.Options : null) ?? playback.Options;
			playbackOverride = value;
		}

		/// <summary>
		/// Set active playback options.
		/// </summary>
		public void ActivatePlayback(string identity, bool activate = true)
		{
			var playback = GetPlaybackByName(identity);
			if (playback == null) return;

			if (activate)
			{
				UseOverride(playback);
				// Activating applies the named playback and plays forward from the current point;
				// deactivating clears it only if it is still the active override.
				ContinueMotionOrPlay(true);
			}
			else
			{
				ClearOverride(GetPlaybackByName(identity));
			}
		}

		public void ClearOverride()
		{
			UseOverride(null);
		}

		public void ClearOverride(IMotionPlayback value)
		{
			// A value that is not the current override is ignored, so clearing a playback that was
			// already replaced leaves the newer override in place.
			if (value != null && playbackOverride == value) UseOverride(null);
		}

		public IMotionPlayback GetPlaybackByName(string identity)
		{
			return library != null ? library.Get(identity) : null;
		}

		public void ReplacePlaybackByName(string identity, IMotionPlayback options)
		{
			if (library == null) library = new PlaybackLibrary();
			library.Replace(identity, options);
		}

		public void UseOverrideByName(string identity)
		{
			var overwrite = GetPlaybackByName(identity);
			if (overwrite != null) UseOverride(overwrite);
		}

		#endregion

		#region Timeline

		/// <summary>
		/// Returns true when motion is playing. Returns false when motion not playing or paused.
		/// </summary>
		public bool IsPlaying
		{
			// Also false while the component is disabled or inactive, even if the timeline itself
			// is playing.
			get { return IsActive() && timeline.IsPlaying; }
		}

		public bool IsForward
		{
			get { return timeline.IsForward; }
			set { timeline.IsForward = value; }
		}

		/// <summary>
		/// Returns true when the playback time is at the end.
		/// </summary>
		public bool IsComplete
		{
			get { return timeline.IsComplete; }
		}

		public float PlaybackTime
		{
			get { return timeline.Time; }
			set { timeline.Time = value; }
		}

		public float Normalized
		{
			get { return timeline.Normalized; }
			set { timeline.Normalized = value; }
		}

		public float Evaluate()
		{
			return timeline.Evaluate(GetActiveEase());
		}

		public float Evaluate(float time)
		{
			return timeline.Evaluate(time, GetActiveEase());
		}

		public void AdvanceMotionTo(float normalized)
		{
			// Reaching an end turns the direction toward the other end, so a later ContinueMotion
			// moves away from it. Simulate then gets the eased value at Duration * normalized; for
			// example, Duration 2 and normalized 0.5 evaluate time 1.
			if (normalized <= 0f) timeline.IsForward = true;
			else if (normalized >= 1f) timeline.IsForward = false;
			timeline.Normalized = normalized;

			Simulate(Evaluate(timeline.Duration * normalized));
		}

		public void PlayMotion(bool forward = true)
		{
			if (!waitComplete.IsPending()) waitComplete.Reset();
			timeline.Play(forward);
			enabled = true;
		}

		public void ContinueMotion()
		{
			ContinueMotion(timeline.IsForward);
		}

		public void ContinueMotion(bool forward)
		{
			if (!waitComplete.IsPending()) waitComplete.Reset();
			timeline.Continue(forward);
			enabled = true;
		}

		public void ContinueMotionOrPlay(bool forward)
		{
			if (!waitComplete.IsPending()) waitComplete.Reset();
			timeline.ContinueOrPlay(forward);
			enabled = true;
		}

		public void StopMotion()
		{
			timeline.Stop();
			RejectWait();

			if (autoDeactivate) enabled = false;
		}

		public void ClearCycles()
		{
			timeline.Cycle = 0;
		}

		protected void AdvanceBy(float deltaTime)
		{
			if (!timeline.IsPlaying) return;
			if (!IsActive()) return;

			if (!waitComplete.IsPending()) waitComplete.Reset();
			if (waitForSeconds > 0)
			{
				// Frames spent counting down the delay do not move the motion, including the frame
				// where it reaches zero.
				waitForSeconds = BRARIMEXMath.Max(0f, waitForSeconds - deltaTime);
				return;
			}

			// Simulate receives the time one step ahead in the current direction before Advance
			// moves the timeline, so Evaluate() still reports the previous position during
			// Simulate. For example, forward at Time 0.4 with deltaTime 0.1 simulates time 0.5.
			var time = timeline.IsForward ? timeline.Time + deltaTime : timeline.Time - deltaTime;
			Simulate(Evaluate(time));
			timeline.Advance(deltaTime);

			if (!timeline.IsComplete) return;
			// The promise resolves before OnComplete and OnExit run; the component then disables
			// itself if autoDeactivate is set.
			PromiseHelpers.TryResolve(waitComplete);

			OnComplete();
			OnExit();

			if (autoDeactivate) enabled = false;
		}

		protected virtual void OnComplete()
		{
		}

		// Called when motion completes or stops, in either direction
		protected virtual void OnExit()
		{
		}

		public IPromise WaitMotionComplete()
		{
			return waitComplete;
		}

		public void RejectWait()
		{
			waitComplete.TryReject(null);
			// RejectWait also runs OnExit, so OnDisable and OnDestroy call OnExit twice and
			// overrides must tolerate repeated calls.
			OnExit();
		}

		#endregion

		#region non serialized working fields


		protected void LateUpdate()
		{
			AdvanceBy(Time.deltaTime);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			OnExit();
			RejectWait();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			OnExit();
			RejectWait();
		}

		#endregion

		#region Meta Data for Editor

		/// <summary>
		/// The compiler removes calls to this method when UNITY_EDITOR is not defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void UseEditorDescription(string value)
		{
		}

		#endregion
	}
}
