/*
 * Classifies an automation actor by the strategy it runs: None when there is no actor, Accurate
 * for an AccurateStrategy, and Unknown otherwise. It also lets callers fetch that strategy as a
 * given type.
 */
using Brineria.Automation;
using Brineria.Game.Automation;
using UnityEngine;

namespace Brineria.Game.Automation
{
	public static class GameAutomationExtensions
	{
		public static KnownPolicy GetKnownPolicy(this IAutomationActor actor)
		{
			return new KnownPolicy(actor);
		}
	}
    
	public struct KnownPolicy
	{
		public enum Type
		{
			None,
			Accurate,
			Unknown,
		}
		
		public readonly Type type;
		public readonly IAutomationActor actor;

		public KnownPolicy(IAutomationActor actor) : this()
		{
			this.actor = actor;
			if(this.actor == null)
				this.type = Type.None;
			else if(PolicyIs<AccurateStrategy>())
				this.type = Type.Accurate;
			else
			{
				this.type = Type.Unknown;
			}
		}
        
        // GetPolicyAs
		public bool PolicyAs<T>(out T policy)
			where T : class
		{
			// Leaves policy null and returns false when the strategy is missing or is not a T.
			policy = null;
			var strategy = actor.Strategy;
			if(strategy == null)
				return false;
			
			policy = strategy as T;
			return policy != null;
		}
		
		public bool PolicyIs<T>()
			where T : class
		{
			if(actor == null)
				return false; // type == Type.None
			
			return actor.Strategy is T;
		}
	}
}
