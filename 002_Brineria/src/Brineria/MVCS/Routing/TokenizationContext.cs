/*
 * Keeps tokenizers that turn values of some type into route tokens, and picks one per call by
 * type. Add registers a tokenizer under a type and appends it to an ordered list. Get tries the
 * exact type first, then the first listed tokenizer that accepts the type, and caches that choice.
 * Tokenize runs the TokenizeDefaults hook before any lookup; the extension methods supply the type
 * from the runtime value or from a type argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ASCII = BRARIMEX.ASCII;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public class TokenizationContext : IEnumerable, IApplicationContextAware, ITokenizationContext
    {
        protected IApplicationContext                       applicationContext;
        /// <summary>
        /// Holds both registrations and cached lookups. Add uses Dictionary.Add, so registering a
        /// second tokenizer for the same type throws ArgumentException.
        /// </summary>
        protected readonly Dictionary<Type, ITokenizer>     byType;
        /// <summary>
        /// Registration order, which decides the winner when several tokenizers accept a type.
        /// </summary>
        protected readonly DynamicArray<ITokenizer>         tokenizers;

        public TokenizationContext()
        {
            byType          = new Dictionary<Type, ITokenizer>();
            tokenizers      = new DynamicArray<ITokenizer>();
        }

        /// <summary>
        /// Walks EventVariant.VTokens in order and stops at the first key the data lacks; empty
        /// values are skipped but still counted. Text and non-object values are stored under the
        /// key's name, while objects are tokenized through the given context. Example: data holding
        /// the first two of three keys counts 2 and returns true. False means the data is not an
        /// IPackObject or lacks the first key.
        /// </summary>
        public static bool TokenizeVariance(ITokenizationContext tokenization, object eventData, IRouteValues tokens)
        {
            var scope = eventData as BRARIMEX.Serialization.IPackObject;
            if (scope == null) { return false; }

            int count = 0;

            for (int i = 0, l = EventVariant.VTokens.Length; i < l; i++, count++)
            {
                PackValue           value;
                PackKey             key         = EventVariant.VTokens[i];

                if (!scope.TryGetValue(key, out value)) { break; }
                if (value.IsEmpty) { continue; }

                if (value.IsText || !value.IsObject) { tokens[key.name] = value; continue; }
                tokenization.Tokenize(value.AsObject(), tokens);
            }

            return count > 0;
        }

        public IApplicationContext ApplicationContext
        {
            set { applicationContext = value; }
        }

        public IRouteValuesReadOnly DynamicTokens { get; set; }

        public void Add<T>() where T : class, ITokenizer
        {
            // Needs ApplicationContext set first, since the instance comes from it.
            T tokenizer = applicationContext.GetObject<T>();

            if (tokenizer == null)
            {
                throw new InvalidOperationException("Unable to create tokenizer: " + typeof(T));
            }

            byType.Add(typeof(T), tokenizer);
            tokenizers.Add(tokenizer);
        }

        public void Add<T>(Tokenizer<T> tokenizer)
        {
            byType.Add(typeof(T), tokenizer);
            tokenizers.Add(tokenizer);
        }

        public void Add<T>(TokenizeDelegate<T> tokenizer)
        {
            var anonTokenizer = new AnonymousTokenizer<T>(tokenizer);
            byType.Add(typeof(T), anonTokenizer);
            tokenizers.Add(anonTokenizer);
        }

        public void Add(Type type, ITokenizer tokenizer)
        {
            byType.Add(type, tokenizer);
            tokenizers.Add(tokenizer);
        }

        public bool Get(Type type, out ITokenizer tokenizer)
        {
            if (byType.TryGetValue(type, out tokenizer)) { return true; }

            for (int i = 0; i < tokenizers.size;i ++)
            {
                tokenizer = tokenizers.array[i];

                if (!tokenizer.CanTokenize(type)) { continue; }

                // Caches the match under the requested type so later lookups skip the scan; a
                // later Add for that exact type then throws, because the key exists.
                byType[type] = tokenizer;

                return true;
            }

            tokenizer = null;
            return false;
        }

        public void Tokenize(object value, Type type, IRouteValues tokens)
        {
            // Runs before the null check, so a subclass writes its defaults even for a null value
            // or an unhandled type.
            TokenizeDefaults(tokens);

            if (value == null) { return; }

            ITokenizer tokenizer;
            if (!Get(type, out tokenizer)) { return; }

            tokenizer.Tokenize(this, value, tokens);
        }

        protected virtual void TokenizeDefaults(IRouteValues tokens)
        {
            
        }

        public IEnumerator GetEnumerator()
        {
           return tokenizers.GetEnumerator();
        }
    }

    public static class TokenizationContextExtensions
    {
        public static void Tokenize(this ITokenizationContext context, object value, IRouteValues tokens)
        {
            Type type = null;
            if (value != null)
            {
                // A Box reports the type of the value it wraps, so the tokenizer for that type is
                // found instead of one for the box.
                var box = value as Box;
                type = (box != null) ? box.GetValueType() : value.GetType();
            }
            context.Tokenize(value, type, tokens);
        }

        /// <summary>
        /// Uses the static type T instead of the runtime type, so the tokenizer registered for T is
        /// chosen even for a derived value.
        /// </summary>
        public static void TokenizeAs<T>(this ITokenizationContext context, T value, IRouteValues tokens) where T : class
        {
            context.Tokenize(value, typeof(T), tokens);
        }
    }
}
