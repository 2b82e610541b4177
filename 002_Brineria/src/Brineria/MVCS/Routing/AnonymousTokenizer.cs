/*
 * Adapts a TokenizeDelegate<T> into a Tokenizer<T> so that TokenizationContext can register a
 * plain delegate; with a null delegate, Tokenize does nothing.
 */
namespace Brineria.MVCS.Routing
{
    public class AnonymousTokenizer<T> : Tokenizer<T>
    {
        public readonly TokenizeDelegate<T> tokenize;

        public AnonymousTokenizer(TokenizeDelegate<T> tokenize)
        {
            this.tokenize = tokenize;
        }

        public override void Tokenize(ITokenizationContext context, T value, IRouteValues tokens)
        {
            if (tokenize == null) { return; }

            tokenize(context, value, tokens);
        }
    }
}
