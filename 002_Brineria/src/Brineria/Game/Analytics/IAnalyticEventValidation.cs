/*
 * The contract for checks that decide whether an analytics event is valid.
 */
using Brineria.Analytics;

namespace Brineria.Game.Analytics
{
    public interface IAnalyticEventValidation
    {
        bool IsValid(AnalyticEvent analyticEvent);
    }
}
