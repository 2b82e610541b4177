/*
 * Pairs an agent with a behavior tree. When empty is set, Tick and Initialize return without
 * touching either, so an empty Behavior may leave both null.
 */
using Behave.Runtime;
using Brineria.Game.AI.Runtime;

namespace Brineria.Game
{
    public class Behavior : IBehaviorAgent
    {
        public bool empty;

        public IBehaviorAgent agent;
        public Tree behaviorTree;

        public Behavior()
        {
        }

        public void Tick()
        {
            if (!empty)
            {
                behaviorTree.Tick();
            }
        }

        public void Initialize(RuntimeNpc npc, object settings)
        {
            if (!empty)
            {
                agent.Initialize(npc, settings);
            }
        }
    }
}
