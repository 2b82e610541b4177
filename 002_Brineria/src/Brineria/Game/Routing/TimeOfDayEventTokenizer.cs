/*
 * Writes the time of day of a TimeOfDayEvent as day or night under the time of day token.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class TimeOfDayEventTokenizer : Tokenizer<TimeOfDayEvent>
    {
        public static string GetTimeOfDayValue(TimeOfDay timeOfDay)
        {
            switch (timeOfDay)
            {
                case TimeOfDay.Day: return "day";
                case TimeOfDay.Night: return "night";
            }
            // Any value other than Day or Night returns null, and that null is then stored as the
            // token.
            return null;
        }

        public override void Tokenize(ITokenizationContext context, TimeOfDayEvent value, IRouteValues tokens)
        {
            tokens[GameTokens.TIME_OF_DAY] = GetTimeOfDayValue(value.timeOfDay);
        }
    }
}
