/*
 * Turns inline constraint text such as "regex(^a$)" or "!null" into IRouteConstraint objects
 * through a table of factory delegates keyed by constraint name. Factories are registered with
 * Add. Add and the IEnumerable implementation together let a resolver be filled with
 * collection-initializer syntax, as the static Default is. ResolveConstraint splits the text into
 * a key and an argument string, looks up the key and calls its factory with the argument. An
 * unknown key yields null rather than an exception.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Brineria.MVCS.Routing.Constraints;

namespace Brineria.MVCS.Routing
{
    public class DefaultInlineConstraintResolver : IEnumerable, IInlineConstraintResolver
    {
        /// <summary>
        /// Keys use the dictionary's default string comparer, so names match ordinally and
        /// case-sensitively: "Regex" does not find "regex".
        /// </summary>
        protected readonly IDictionary<string, Func<string, IRouteConstraint>> factories;

        public DefaultInlineConstraintResolver()
        {
            this.factories = new Dictionary<string, Func<string, IRouteConstraint>>();
        }

        /// <summary>
        /// Shared instances returned by the "null", "empty", "!null" and "!empty" factories, which
        /// ignore their argument, so every resolution of those names gives back the same object.
        /// </summary>
        static readonly CompareConstraint isNull = new CompareConstraint(null, CompareConstraint.CompareType.Equals);
        static readonly CompareConstraint isEmpty = new CompareConstraint(string.Empty, CompareConstraint.CompareType.LessOrEquals);
        static readonly CompareConstraint isNotNull = new CompareConstraint(null, CompareConstraint.CompareType.NotEquals);
        static readonly CompareConstraint isNotEmpty = new CompareConstraint(string.Empty, CompareConstraint.CompareType.Greater);

        /// <summary>
        /// The symbolic keys pass the text inside the parentheses on as the comparison value, e.g.
        /// "&lt;=(5)" hands "5" to a LessOrEquals CompareConstraint.
        /// </summary>
        public static readonly DefaultInlineConstraintResolver Default = new DefaultInlineConstraintResolver()
        {
            {"contains", x=> new ContainsRouteConstraint(x, false) },
            {"!contains", x=> new ContainsRouteConstraint(x, true) },

            {"is",x=> new CompareConstraint(x, CompareConstraint.CompareType.Equals) },
            {"not",x=> new CompareConstraint(x, CompareConstraint.CompareType.NotEquals) },

            {"equals",x=> new CompareConstraint(x, CompareConstraint.CompareType.Equals) },
            {"!equals",x=> new CompareConstraint(x, CompareConstraint.CompareType.NotEquals) },

           {"null",x=> isNull },
            {"empty", x=> isEmpty },
            {"!null",x=> isNotNull  },
            {"!empty", x=> isNotEmpty },

            {"<",x =>new CompareConstraint(x, CompareConstraint.CompareType.Less) },
            {"<=",x =>new CompareConstraint(x, CompareConstraint.CompareType.LessOrEquals) },

            {"==",x =>new CompareConstraint(x, CompareConstraint.CompareType.Equals) },
            {"!=",x =>new CompareConstraint(x, CompareConstraint.CompareType.NotEquals) },

            {">=",x =>new CompareConstraint(x, CompareConstraint.CompareType.GreterOrEquals) },
            {">",x =>new CompareConstraint(x, CompareConstraint.CompareType.Greater) },

            {"regex", x=> new RegexRouteConstraint(x) }
        };

        /// <summary>
        /// Present so the collection initializer compiles; it yields the dictionary's name/factory
        /// pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.factories.GetEnumerator();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a name already registered, so a duplicate in
        /// an initializer fails construction.
        /// </summary>
        public void Add(string key, Func<string, IRouteConstraint> factory)
        {
            this.factories.Add(key, factory);
        }

        public virtual IRouteConstraint ResolveConstraint(string inlineConstraint)
        {
            if (inlineConstraint == null)
            {
                throw new ArgumentNullException("inlineConstraint");
            }

            string constraintKey, argumentsString;
            
            // Example "regex(^a$)": '(' is at 5 and the length is 10, so the key is "regex" and
            // the argument is Substring(6, 10 - 5 - 2 = 3) = "^a$". Without a '(' or without a
            // closing ')' at the end, the whole text is the key and the argument is null.
            int indexOfFirstOpenParens = inlineConstraint.IndexOf('(');
            if (indexOfFirstOpenParens >= 0 && inlineConstraint.EndsWith(")", StringComparison.Ordinal))
            {
                constraintKey = inlineConstraint.Substring(0, indexOfFirstOpenParens);
                argumentsString = inlineConstraint.Substring(
                    indexOfFirstOpenParens + 1,
                    inlineConstraint.Length - indexOfFirstOpenParens - 2);
            }
            else
            {
                constraintKey = inlineConstraint;
                argumentsString = null;
            }
            Func<string,IRouteConstraint> factory;
            IRouteConstraint routeConstraint;
            // TryGetValue leaves factory null for an unknown key, so the method returns null;
            // RouteConstraintBuilder.AddResolvedConstraint turns that null into an exception.
            this.factories.TryGetValue(constraintKey, out factory);
            if (factory != null)
            {
                var constraint = factory(argumentsString);
                routeConstraint = constraint;
            }
            else
            {
                routeConstraint = null;
            }
            return routeConstraint;
        }
    }
}
