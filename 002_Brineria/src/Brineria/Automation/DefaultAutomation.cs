/*
 * Drives automation each frame. OnUpdate first updates the attached components. While ticking is
 * enabled, it watches the active action until it completes or times out. When idle, it waits a
 * delay based on Frequency, then ExecuteAnyUnit picks the first unit, in GetAutomationUnits order,
 * whose action starts without error. The timeout comes from the lazily created strategy, which
 * defaults to 5 seconds.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using UnityEngine;


namespace Brineria.Automation
{
	public class DefaultAutomation : RuntimeComponent, IDisposable, IAutomationActor
	{
		//--------------------------------------------------------------

		protected float               frequency;

		protected IUnitAction         activeAction;
		protected IAutomationUnit     activeUnit;
		protected IAutomationStrategy strategy;

		protected readonly TimeSentinel delay;
		protected readonly TimeSentinel timeout;


		protected readonly DynamicArray<object> components;

		//--------------------------------------------------------------

		public DefaultAutomation() : base(true)
		{
			// By default, units are searched at most 10 times per second.
			frequency = 10;
			components = new DynamicArray<object>();
			
			// The limit is read through GetTimeout on every tick, so a changed strategy timeout
			// applies at once, and a negative value disables it.
			timeout = new TimeSentinel(new BRARIMEX.FunctionValue<float>(this.GetTimeout));
			// autoClear keeps the overshoot. With frequency 10 and 0.04 s frames, the delay ticks
			// 0.04, 0.08, then 0.12 ends it and leaves 0.02 toward the next wait.
			delay   = new TimeSentinel(new BRARIMEX.FunctionValue<float>(this.GetFrequencyDelay)) {autoClear = true};
		}



		//--------------------------------------------------------------

		public bool CanTick
		{
			// The flag is stored inverted in objectState, so setting CanTick to true clears it.
			get { return !(objectState[4]); }
			set { objectState[4] = !value; }
		}

		//--------------------------------------------------------------

		public float Frequency
		{
			get { return frequency; }
			set { frequency = value; }
		}

		//--------------------------------------------------------------

		public IAutomationStrategy Strategy
		{
			get
			{
				// Create strategy if requested but not set.
				if (strategy != null) 
					return strategy;

				// If CreateStrategy returns null, it is called again on the next access.
				strategy = CreateStrategy();
				return strategy;
			}
		}

		//--------------------------------------------------------------

		public bool IsActive()
		{
			return CanTick;
		}

		public virtual void SetActive(bool active)
		{
			CanTick = active;
		}

		//--------------------------------------------------------------

		#region DynamicArray wrapper

		public bool HasComponent(object component)
		{
			return components.IndexOfReference(component) >= 0;
		}

		//-------------------------------------------------------------- 
		
		public bool AddComponent(object component)
		{
			return components.AddUniqueObject(component);
		}
		
		//-------------------------------------------------------------- 

		public bool RemoveComponent(object component)
		{
			return components.RemoveObject(component);
		}

		//-------------------------------------------------------------- 

		public void RemoveAllComponents()
		{
			components.Clear();
		}

		#endregion

		//--------------------------------------------------------------

		public void OnUpdate()
		{
			// Components update every frame, even while ticking is disabled.
			UpdateComponents();
			if (!CanTick) return;

			float deltatime = Time.deltaTime;

			// Tick timeout on unit actions.

			if (activeAction != null)
			{
				bool unitCompleted = activeAction.IsComplete();
				// Tick returns false once the accumulated time reaches the limit, for example
				// after 300 frames of 1/60 s against the 5 s default.
				bool timeoutUnit   = false == timeout.Tick(deltatime);
				if (timeoutUnit)
				{
					Debug.Log("Unit timeout: " + activeAction);
				}

				if (unitCompleted || timeoutUnit)
				{
					activeUnit   = null;
					activeAction = null;
					// The timeout is only reset when an action ends, so each new action starts
					// from zero. The unit search may then run in the same frame if the delay has
					// elapsed.
					timeout.Reset();
				}
			}

			// Return if an action is active.

			if (activeAction != null)
				return;

			// Return if delay is ticking.
			
			if (delay.Tick(deltatime))
				return;

			// Return if check fail:

			if (!CanMoveNext())
				return;

			// Proceed to search for units and actions.

			ExecuteAnyUnit(GetAutomationUnits(), out activeUnit, out activeAction);
		}

		//-------------------------------------------------------------------

		protected void UpdateComponents()
		{
			// The size is captured once, so components added during an update wait for the next
			// frame.
			for (int i = 0, n = components.size; i < n; i++)
			{
				var item = components.array[i];
				if(item is IActorUpdateComponent)
					(item as IActorUpdateComponent).Update(this);
			}

		}

		protected virtual bool CanMoveNext()
		{
			return true;
		}

		//-------------------------------------------------------------------

		protected virtual IEnumerable<IAutomationUnit> GetAutomationUnits()
		{
			return AutomationSystem.GetUnits();
		}

		//-------------------------------------------------------------------

		protected virtual IAutomationStrategy CreateStrategy()
		{
			return new DefaultStrategy();
		}

		//-------------------------------------------------------------------

		protected int ExecuteAnyUnit(IEnumerable<IAutomationUnit> units, out IAutomationUnit unit, out IUnitAction action)
		{



			foreach (var entry in units)
			{
				if (entry == null)
					continue;

				if (!entry.IsAvailable)
					continue;

				var behavior = entry.Behavior;
				if (behavior == null)
					continue;

				if (!behavior.IsAvailable)
					continue;

				action = behavior.Resolve(this);
				if (action == null)
					continue;

				// A negative code counts as a failed start, and the next unit is tried. Zero or a
				// positive code makes this unit active and is returned.
				int error = action.Execute(this);
				if(error < 0)
				{
					Debug.Log(string.Format("ERROR: fail to execute action [{0}]: {1}", error, action));
					continue;
				}

				unit = entry;
				return error;
			}

			// No unit produced a startable action. Both outputs are null and -1 is returned, so
			// OnUpdate stays idle until the next delay expires.
			unit   = null;
			action = null;
			return -1;
		}

		//-------------------------------------------------------------------

		private float GetTimeout()
		{
			var temp = Strategy;
			return temp != null ? temp.UnitTimeout : -1;
		}

		//-------------------------------------------------------------------

		private float GetFrequencyDelay()
		{
			// Frequency 0 gives infinity, so the delay never ends. A negative frequency gives a
			// negative limit, which TimeSentinel also never lets expire, so no unit is searched.
			return 1f/frequency;
		}
	}

	

	public class DefaultStrategy : IAutomationStrategy
	{
		protected float unitTimeout;

		//-------------------------------------------------------------------

		public DefaultStrategy()
		{
			// In seconds, since the timeout sums Time.deltaTime.
			unitTimeout = 5;
		}

		//-------------------------------------------------------------------

		public float UnitTimeout
		{
			get { return unitTimeout; }
			set { unitTimeout = value; }
		}
	}
}
