namespace Brineria.Game.AI.Runtime
{
	/// <summary>
	/// The agent side of an NPC's behaviour tree.
	/// </summary>
	public interface IBehaviorAgent
	{
		void Initialize(RuntimeNpc npc, object settings);
	}
}
