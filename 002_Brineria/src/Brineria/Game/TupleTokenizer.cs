/*
 * Tokenizes a tuple by wrapping each item in a Box, tokenizing the boxes in item order, and then
 * handing each box to TryDispose.
 */
using Brineria.MVCS.Routing;
using System;
using BRARIMEX;

namespace Brineria.Game
{
    public class TupleTokenizer<T1> : Tokenizer<BRARIMEX.Tuple<T1>>
    {
        public static TupleTokenizer<T1> Default = new TupleTokenizer<T1>();

        public override void Tokenize(ITokenizationContext context, BRARIMEX.Tuple<T1> value, IRouteValues tokens)
        {
            // A box is obtained on each call and passed to TryDispose once tokenized, so no box is
            // kept after Tokenize returns.
            var tp1 = Box<T1>.Get(value.item1);

            context.Tokenize(tp1, tokens);

            (tp1 as Box<T1>).TryDispose();
        }
    }

    public class TupleTokenizer<T1, T2> : Tokenizer<BRARIMEX.Tuple<T1, T2>>
    {
        public static TupleTokenizer<T1, T2> Default = new TupleTokenizer<T1, T2>();

        public override void Tokenize(ITokenizationContext context, BRARIMEX.Tuple<T1, T2> value, IRouteValues tokens)
        {
            var tp1 = Box<T1>.Get(value.item1);
            var tp2 = Box<T2>.Get(value.item2);

            // Item one is tokenized before item two, so for a key both write, item two's value is
            // written last.
            context.Tokenize(tp1, tokens);
            context.Tokenize(tp2, tokens);

            (tp1 as Box<T1>).TryDispose();
            (tp2 as Box<T2>).TryDispose();
        }
    }
}
