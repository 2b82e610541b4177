/*
 * Tokenizes a store first as a view, then tokenizes its data. The generic form wraps the typed
 * data in Box<T> before passing it on and exposes a shared Default instance.
 */
using Brineria.Game.UI;
using Brineria.MVCS.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
    public class StateTokenizer : Tokenizer<IStore>
    {
        public override void Tokenize(ITokenizationContext context, IStore value, IRouteValues tokens)
        {
            // View tokens come before the data tokens, so a data entry written to the same key
            // comes last.
            context.TokenizeAs<IView>(value, tokens);
            context.Tokenize(value.GetData(), tokens);
        }
    }

    public class StateTokenizer<T> : Tokenizer<IStore<T>>
    {
        public static StateTokenizer<T> Default = new StateTokenizer<T>();

        public override void Tokenize(ITokenizationContext context, IStore<T> value, IRouteValues tokens)
        {
            context.TokenizeAs<IView>(value, tokens);
            context.Tokenize(Box<T>.Get(value.GetData()), tokens);
        }
    }
}
