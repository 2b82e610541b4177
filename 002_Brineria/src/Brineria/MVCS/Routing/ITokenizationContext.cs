/*
 * Turns objects into route value tokens: the context tokenizes a value by its Type, and tokenizers
 * write tokens through that context.
 */
using System;

using Brineria;
using Brineria.MVCS;

using BRARIMEX;



namespace Brineria.MVCS.Routing 
{
    public interface ITokenizationContext
    {
        void Tokenize(object value, Type type, IRouteValues tokens);
        IRouteValuesReadOnly DynamicTokens{get;}
    }

    /// <summary>
    /// A non-generic tokenizer reports through CanTokenize which Types it accepts.
    /// </summary>
    public interface ITokenizer
    {
        bool CanTokenize(Type type);
        void Tokenize(ITokenizationContext context, object value, IRouteValues tokens);
    }

    public interface ITokenizer<T>
    {
        void Tokenize(ITokenizationContext context, T value, IRouteValues tokens);
    }
}
