using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// The main loop: RuntimeService notifies it every frame, and it ticks the submitted components
	/// and raises its events. Main is the game's loop; Aux is a second loop for tools (debug
	/// windows, bots). A component's tick is its Update/LateUpdate/... interface or, without one,
	/// its public parameterless OnUpdate, OnLateUpdate, OnFixedUpdate, OnEndOfFrame or OnCustomGUI
	/// method. A component is initialized before its first tick and ticks only while Active.
	/// </summary>
	public sealed class Runtime
	{
		public enum EventType
		{
			Update,
			LateUpdate,
			FixedUpdate,
			EndOfFrame,
			Quit,
		}

		private const int TICK_UPDATE = 0;
		private const int TICK_LATE_UPDATE = 1;
		private const int TICK_FIXED_UPDATE = 2;
		private const int TICK_END_OF_FRAME = 3;
		private const int TICK_GUI = 4;
		private const int TICK_COUNT = 5;

		private static readonly string[] tickMethodNames =
		{
			"OnUpdate", "OnLateUpdate", "OnFixedUpdate", "OnEndOfFrame", "OnCustomGUI"
		};

		private static Runtime main;
		private static Runtime aux;

		public static Runtime Main
		{
			get
			{
				// Like the routine scheduler's service, a runtime whose service object was destroyed is made anew.
				if (main != null && main.service) return main;
				main = new Runtime("#runtime");
				// The main loop pumps BRARIMEX.Process.Main; the first tick makes it the current process of
				// the thread that runs the loop, before the first frame.
				BRARIMEX.Process.Main.Tick();
				return main;
			}
		}

		public static Runtime Aux
		{
			get { return aux ?? (aux = new Runtime("#runtime-aux")); }
		}

		/// <summary>
		/// Ticks the component each frame of the main loop; a second submit of the same component
		/// is ignored.
		/// </summary>
		public static void Submit<T>(T component) where T : IRuntimeComponent
		{
			Main.SubmitComponent(component);
		}

		/// <summary>
		/// Stops ticking the component on either loop.
		/// </summary>
		public static void Revoke<T>(T component) where T : IRuntimeComponent
		{
			if (main != null) main.RevokeComponent(component);
			if (aux != null) aux.RevokeComponent(component);
		}

		/// <summary>
		/// While set, frames tick only the GUI components; the update events and the other ticks
		/// are skipped.
		/// </summary>
		public bool onlyGUI;

		public readonly string name;
		private readonly RuntimeService service;

		private readonly object sync = new object();
		private readonly List<Entry> entries = new List<Entry>();
		private Entry[] snapshot = new Entry[0];
		private bool dirty;
		private bool awake;
		private bool quit;
		private Action onAwake;

		private Runtime(string name)
		{
			this.name = name;
			service = RuntimeService.Create(this);
		}

		/// <summary>
		/// Raised at the first frame; a handler added after that runs at once.
		/// </summary>
		public event Action OnAwake
		{
			add
			{
				if (awake) value();
				else onAwake += value;
			}
			remove { onAwake -= value; }
		}

		public event Action OnUpdate;
		public event Action OnLateUpdate;
		public event Action OnFixedUpdate;
		public event Action OnEndOfFrame;
		public event Action<bool> OnPause;
		public event Action<bool> OnFocus;
		public event Action OnRemoveLeaks;
		/// <summary>
		/// Raised first on quit, while everything is still alive (final saves, closing writers).
		/// </summary>
		public event Action OnQuiting;
		/// <summary>
		/// Raised after OnQuiting.
		/// </summary>
		public event Action OnQuit;

		public int Count
		{
			get { lock (sync) return entries.Count; }
		}

		public bool Contains(IRuntimeComponent component)
		{
			lock (sync) return IndexOf(component) >= 0;
		}

		public void SubmitComponent(IRuntimeComponent component)
		{
			if (component == null) throw new ArgumentNullException("component");

			lock (sync)
			{
				if (IndexOf(component) >= 0) return;
				entries.Add(new Entry(component));
				dirty = true;
			}
		}

		public bool RevokeComponent(IRuntimeComponent component)
		{
			if (component == null) return false;

			lock (sync)
			{
				int index = IndexOf(component);
				if (index < 0) return false;
				entries[index].revoked = true;
				entries.RemoveAt(index);
				dirty = true;
				return true;
			}
		}

		public void Notify(EventType type)
		{
			if (quit) return;

			if (!awake)
			{
				awake = true;
				var handlers = onAwake;
				onAwake = null;
				Raise(handlers);
			}

			switch (type)
			{
				case EventType.Update:
					if (!onlyGUI)
					{
						if (this == main) BRARIMEX.Process.Main.Tick();
						Tick(TICK_UPDATE);
						Raise(OnUpdate);
					}
					Tick(TICK_GUI);
					break;
				case EventType.LateUpdate:
					if (onlyGUI) break;
					Tick(TICK_LATE_UPDATE);
					Raise(OnLateUpdate);
					break;
				case EventType.FixedUpdate:
					if (onlyGUI) break;
					Tick(TICK_FIXED_UPDATE);
					Raise(OnFixedUpdate);
					break;
				case EventType.EndOfFrame:
					if (onlyGUI) break;
					Tick(TICK_END_OF_FRAME);
					Raise(OnEndOfFrame);
					break;
				case EventType.Quit:
					quit = true;
					Raise(OnQuiting);
					Raise(OnQuit);
					break;
			}
		}

		public void NotifyFocus(bool focus)
		{
			var handlers = OnFocus;
			if (handlers == null) return;
			try { handlers(focus); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public void NotifyPause(bool pause)
		{
			var handlers = OnPause;
			if (handlers == null) return;
			try { handlers(pause); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>
		/// Raises OnRemoveLeaks and drops the components that are no longer alive.
		/// </summary>
		public void RemoveLeaks()
		{
			Raise(OnRemoveLeaks);

			lock (sync)
			{
				for (int i = entries.Count - 1; i >= 0; --i)
				{
					var entry = entries[i];
					if (entry.component.IsAlive) continue;
					entry.revoked = true;
					entries.RemoveAt(i);
					dirty = true;
				}
			}
		}

		private int IndexOf(IRuntimeComponent component)
		{
			for (int i = 0; i < entries.Count; ++i)
				if (ReferenceEquals(entries[i].component, component))
					return i;
			return -1;
		}

		private void Tick(int tick)
		{
			Entry[] current;
			lock (sync)
			{
				if (dirty)
				{
					snapshot = entries.ToArray();
					dirty = false;
				}
				current = snapshot;
			}

			for (int i = 0; i < current.Length; ++i)
			{
				var entry = current[i];
				var action = entry.ticks[tick];
				if (action == null || entry.revoked) continue;

				try
				{
					var component = entry.component;
					if (!component.Active) continue;
					component.Initialize();
					if (!entry.revoked) action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static void Raise(Action handlers)
		{
			if (handlers == null) return;

			var list = handlers.GetInvocationList();
			for (int i = 0; i < list.Length; ++i)
			{
				try { ((Action)list[i])(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		private sealed class Entry
		{
			public readonly IRuntimeComponent component;
			public readonly Action[] ticks = new Action[TICK_COUNT];
			public bool revoked;

			public Entry(IRuntimeComponent component)
			{
				this.component = component;

				var update = component as IUpdateComponent;
				var lateUpdate = component as ILateUpdateComponent;
				var fixedUpdate = component as IFixedUpdateComponent;
				var endOfFrame = component as IEndOfFrameComponent;
				var gui = component as IGUIComponent;

				ticks[TICK_UPDATE] = update != null ? update.OnUpdate : FindTick(component, TICK_UPDATE);
				ticks[TICK_LATE_UPDATE] = lateUpdate != null ? lateUpdate.OnLateUpdate : FindTick(component, TICK_LATE_UPDATE);
				ticks[TICK_FIXED_UPDATE] = fixedUpdate != null ? fixedUpdate.OnFixedUpdate : FindTick(component, TICK_FIXED_UPDATE);
				ticks[TICK_END_OF_FRAME] = endOfFrame != null ? endOfFrame.OnEndOfFrame : FindTick(component, TICK_END_OF_FRAME);
				ticks[TICK_GUI] = gui != null ? gui.OnCustomGUI : FindTick(component, TICK_GUI);
			}

			private static Action FindTick(object component, int tick)
			{
				var method = component.GetType().GetMethod(tickMethodNames[tick], BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
				if (method == null || method.ReturnType != typeof(void)) return null;
				return (Action)Delegate.CreateDelegate(typeof(Action), component, method);
			}
		}
	}
}
