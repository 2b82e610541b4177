namespace Brineria.MVCS.Routing
{
    public enum RouteSubscriberType : byte
    {
        Empty,
        Action,
        RouteAction,
        Command,
        Router,
        Unknown
    }
}
