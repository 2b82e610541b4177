/*
 * How a cutscene starts: on start, on trigger, trigger plus button, or never.
 */
namespace CinemaDirector
{
    public enum StartMethod
    {
        OnStart,
        OnTrigger,
        OnTriggerStayAndButtonDown,
        None
    }
}
