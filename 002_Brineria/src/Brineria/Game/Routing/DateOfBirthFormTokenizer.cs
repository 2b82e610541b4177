/*
 * Writes the entered age and derives two tokens from it: adult is 1 and the action token is "pass"
 * at 13 years or more, so 12 gives 0 and "no_pass".
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    /// <summary>
    /// Tokenize the <see cref="DateOfBirthForm"/> object.
    /// </summary>
    public class DateOfBirthFormTokenizer : Tokenizer<DateOfBirthForm>
    {
        public override void Tokenize(ITokenizationContext context, DateOfBirthForm value, IRouteValues tokens)
        {
            tokens[GameTokens.YEARS] = value.years;
            tokens[GameTokens.ADULT] = value.years >= 13 ? 1 : 0;
            tokens[CyteraTokens.ACTION] = value.years >= 13 ? "pass" : "no_pass";
        }
    }
}
