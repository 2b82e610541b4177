// Stand-in for the Behave behaviour-tree runtime (Behave.Runtime).
using System;
using System.Reflection;

namespace Behave.Runtime
{
	public abstract class Tree
	{
		IAgent agent;

		public int ID { get; set; }
		public IAgent ActiveAgent { get; set; }
		public object ActiveData { get; set; }
		public ICollection ActiveCollection { get; set; }
		public Tree ActiveReferenceTree { get; set; }
		public int ActiveContext { get; set; }
		public int ActiveComponent { get; set; }
		public int ActiveID { get; set; }
		public string ActiveStringParameter { get; set; }
		public float ActiveFloatParameter { get; set; }
		public int LastTicked { get; set; }
		public int LastTickedAction { get; set; }
		public int LastTickedDecorator { get; set; }
		public float LastTickTime { get; set; }
		public bool TickInit { get; set; }
		public bool TickActive { get; set; }
		public bool ResetRequest { get; set; }

		public abstract string Name { get; }

		public abstract Type LibraryActions { get; }

		public void Init(IAgent agent)
		{
			this.agent = agent;
		}

		public BehaveResult Tick()
		{
			return Tick(agent, this, agent.GetData());
		}

		public void Reset()
		{
			Reset(agent, this, agent.GetData());
		}

		public abstract BehaveResult Tick(IAgent agent, Tree sender, object data);

		public abstract void Reset(IAgent agent, Tree sender, object data);

		public abstract BehaveResult TickAgent(int id, bool init, Tree sender, string stringParameter, float floatParameter);

		public abstract void ResetAgent(int id, Tree sender, string stringParameter, float floatParameter);

		public abstract bool SetInitForward(int id, TickForward forward);

		public abstract bool SetTickForward(int id, TickForward forward);

		public abstract bool SetResetForward(int id, ResetForward forward);

		public abstract void ReflectForwards(object target);

		protected void ReflectForwards(object target, int id, string name)
		{
			var type = target.GetType();
			var init = Find(type, "Init" + name, typeof(BehaveResult));
			if (init != null)
				SetInitForward(id, (TickForward)Delegate.CreateDelegate(typeof(TickForward), target, init));

			var tick = Find(type, "Tick" + name, typeof(BehaveResult));
			if (tick != null)
				SetTickForward(id, (TickForward)Delegate.CreateDelegate(typeof(TickForward), target, tick));

			var reset = Find(type, "Reset" + name, typeof(void));
			if (reset != null)
				SetResetForward(id, (ResetForward)Delegate.CreateDelegate(typeof(ResetForward), target, reset));
		}

		static MethodInfo Find(Type type, string name, Type returnType)
		{
			var method = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Tree) }, null);
			return method != null && method.ReturnType == returnType ? method : null;
		}
	}
}
