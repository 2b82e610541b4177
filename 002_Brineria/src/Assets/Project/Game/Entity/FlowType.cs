/*
 * Distinguishes no flow, a building flow and a behavior flow.
 */
namespace Assets.Project.Game.Entity
{
    public enum FlowType
    {
        None,
        Building,
        Behavior
    }
}
