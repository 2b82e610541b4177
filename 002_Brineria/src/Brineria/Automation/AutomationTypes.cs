/*
 * Contracts for actor automation: an actor is a component container with an active flag and a
 * strategy, a behavior resolves an actor into a unit action, and an action exposes a state while
 * executing against an actor.
 */
namespace Brineria.Automation
{
    public interface IComponentContainer
    {
        bool HasComponent(object component);
        bool AddComponent(object component);
        bool RemoveComponent(object component);
    }

    public interface IAutomationActor : IComponentContainer
    {
        IAutomationStrategy Strategy { get; }
        bool IsActive();
        void SetActive(bool active);
    }

    public interface IActorUpdateComponent
    {
        void Update(IAutomationActor actor);
    }

    public interface IAutomationBehavior
    {
        bool IsAvailable { get; }
        IUnitAction Resolve(IAutomationActor actor);
    }

    public interface IAutomationStrategy
    {
        float UnitTimeout { get; set; }
    }

    public interface IAutomationUnit
    {
        bool IsAvailable { get; }
        IAutomationBehavior Behavior { get; }
    }

    public interface IUnitAction
    {
        UnitActionState State { get; }
        int Execute(IAutomationActor actor);
    }

    public interface IUnitActionConditional : IUnitAction
    {
        /// <summary>
        /// Lets a caller check an action against a given actor before calling Execute.
        /// </summary>
        bool CanExecute(IAutomationActor actor);
    }

    public enum UnitActionState
    {
        /// <summary>
        /// None is 0, so an uninitialized field of this type reads as None.
        /// </summary>
        None,
        Running,
        Success,
        Failure,
    }
}
