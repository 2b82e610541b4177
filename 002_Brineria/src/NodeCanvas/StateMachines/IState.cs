namespace NodeCanvas.StateMachines
{
    /// <summary>
    /// A State-like interface for StateMachines and General/DialogueTrees
    /// </summary>
    public interface IState
    {
        string name { get; }
        string tag { get; }
        float elapsedTime { get; }
        FSM FSM { get; }

        FSMConnection[] GetTransitions();

        bool CheckTransitions();
    }
}
