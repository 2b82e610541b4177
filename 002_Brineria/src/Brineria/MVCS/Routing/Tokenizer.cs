/*
 * Base for typed tokenizers: subclasses implement Tokenize for T. The explicit ITokenizer.Tokenize
 * converts an object argument, unboxing value types through EventExtensions.Unbox, and ignores
 * null or mismatched input.
 */
using System;

namespace Brineria.MVCS.Routing
{
    public abstract class Tokenizer<T> : ITokenizer, ITokenizer<T>
    {
        private static readonly bool isValueType    = typeof(T).IsValueType;

        public abstract void Tokenize(ITokenizationContext context, T value, IRouteValues tokens);

        void ITokenizer.Tokenize(ITokenizationContext context, object value, IRouteValues tokens)
        {
            if (value == null) { return; }

            T input;

            if (isValueType)
            {
                if (!EventExtensions.Unbox(value, out input)) { return; }
            }
            else
            {
                if (!(value is T)) { return; }

                input = (T) value;
            }

            Tokenize(context, input, tokens);
        }

        public bool CanTokenize(Type type)
        {
            // Accepts T and any type assignable to it, which lets TokenizationContext.Get pick a
            // base-type tokenizer for a derived type.
            return typeof(T).IsAssignableFrom(type);
        }

        public bool CanTokenize(object value)
        {
            return value is T || value is BRARIMEX.Box<T>;
        }
    }
}
