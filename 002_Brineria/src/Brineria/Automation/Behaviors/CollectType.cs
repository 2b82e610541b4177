namespace Brineria.Automation.Behaviors
{
    public enum CollectType
    {
        RiseUp,
        FlyToStorage,
        FlyToHUD
    }
}
