/*
 * Counts the current player's sessions and scene views and emits SessionEvent notifications.
 * StartSession and CompleteSession toggle activeSession, so a second start or end without the
 * other is ignored. A start clears the per-session stats packs and an end flushes them first.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Brineria.Game.Events;
using Brineria.MVCS;
using BRARIMEX.Serialization;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace Brineria.Game {
	public class SessionService : PlayerAwareService {
		protected bool activeSession;
		protected int activeSessionStartTime;

		/// <summary>
		/// Scene view requests arrive through the SCENE_VIEW_INVOKE event and are handled by
		/// SubmitSceneView.
		/// </summary>
		public override void InjectEvents(IEventDispatcher dispatcher) {
			base.InjectEvents(dispatcher);
			((IEventContainer)dispatcher).Tie(SessionEvent.SCENE_VIEW_INVOKE, SubmitSceneView);
		}

		public void SubmitSceneView() {
			if (player == null) { return; }

			PlayerStats stats = player.stats;
			// SCENE_FIRST_VIEW is emitted only when this count is 1, alongside the usual
			// SCENE_VIEW.
			int count = stats.SubmitSceneView();

			SceneViewEvent e = new SceneViewEvent {
				scene = SceneManager.GetActiveScene().name,
				views = count
			};

			SessionEvent.SCENE_VIEW.Emit(e);
			if (count == 1) { SessionEvent.SCENE_FIRST_VIEW.Emit(e); }
		}

		/// <summary>
		/// Ignored while a session is active or when there is no player; the start time is kept in
		/// Unix seconds.
		/// </summary>
		public void StartSession() {
			if (activeSession) { return; }
			if (player == null) { return; }
			activeSession = true;
			activeSessionStartTime = GameTime.UnixSeconds();

			ClearSession();
			PlayerStats stats = player.stats;
			int count = stats.SubmitSession();
			using (PackList pack = PackList.Get()) {
				pack["sessions"] = count;
				SessionEvent.START.Emit(pack);
			}
		}

		public void CompleteSession() {
			if (!activeSession) { return; }
			activeSession = false;
			// Duration in whole seconds: a start at 1000 and an end at 1300 report 300. END is
			// emitted even when there is no player, because only FlushSession checks for one.
			int time = GameTime.UnixSeconds() - activeSessionStartTime;

			FlushSession();
			using (PackList pack = PackList.Get()) {
				pack["time"] = time;
				SessionEvent.END.Emit(pack);
			}
		}

		public void FlushSession() {
			if (player == null) { return; }
			using (DynamicArray<IStats> buffer = DynamicArray<IStats>.Get()) {
				player.CollectStats(buffer);
				FlushSessions(buffer);
			}
		}

		public void ClearSession() {
			if (player == null) { return; }
			using (DynamicArray<IStats> buffer = DynamicArray<IStats>.Get()) {
				player.CollectStats(buffer);
				ClearSessions(buffer);
			}
		}

		//--- static ---------

		protected void ClearSessions([NotNull]IList<IStats> buffer) {
			for (int i = 0, count = buffer.Count; i < count; i++) {
				IPackObject pack = buffer[i].Session(false);
				if (pack != null) { pack.Clear(); }
			}
		}

		/// <summary>
		/// Null stats entries are skipped; each stats object is flushed before its session pack is
		/// cleared.
		/// </summary>
		protected void FlushSessions([NotNull]IList<IStats> buffer) {
			for (int i = 0, count = buffer.Count; i < count; i++) {
				IStats stats = buffer[i];
				if (stats == null) { continue; }
				stats.Flush();
				IPackObject pack = stats.Session(false);
				if (pack != null) { pack.Clear(); }
			}
		}
	}
}
