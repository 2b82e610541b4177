/*
 * Delegate form of the generic tokenizer's Tokenize signature.
 */
namespace Brineria.MVCS.Routing 
{
    public delegate void TokenizeDelegate
        <T>(ITokenizationContext context, T value, IRouteValues tokens);
}
