/*
 * Contract for handling an analytics event together with an untyped parameters object, and for
 * formatting the same pair.
 */
namespace Brineria.Analytics.Infrastructure
{
    public interface IAnalyticProcessor
    {
        void Process(AnalyticEvent analyticEvent, object parameters);
        string EventFormat(AnalyticEvent analyticEvent, object parameters);
    }
}
