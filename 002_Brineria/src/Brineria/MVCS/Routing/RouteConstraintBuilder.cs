/*
 * Collects route constraints keyed by parameter name, plus the names that may be absent, and packs
 * them into an IRouteConstraintMatcher that TreeRouter runs against route values. Text constraints
 * go through an IInlineConstraintResolver, falling back to
 * DefaultInlineConstraintResolver.Default. Instances from Get come from a static pool. Dispose
 * empties the builder and pushes a pooled one back, where it can be handed out again, so it must
 * not be used afterwards. The expected order is Get, then SetOptional and AddResolvedConstraint or
 * Add, then CreateMatcher, then Dispose.
 */
using BRARIMEX;
using System.Collections;
using System.Collections.Generic;
using System;
using Brineria.MVCS.Routing.Constraints;

namespace Brineria.MVCS.Routing
{
    public class RouteConstraintBuilder : IDisposable
    {
        protected ArraySize<string> optionals;
        protected IInlineConstraintResolver constraintResolver;
        protected PairArray<string, IRouteConstraint> constraints;


        public RouteConstraintBuilder()
        {
        }

        public RouteConstraintBuilder(IInlineConstraintResolver constraintResolver)
        {
            if (constraintResolver == null)
            {
                throw new ArgumentNullException("inlineConstraintResolver");
            }
            this.constraintResolver = constraintResolver;
        }

        /// <summary>
        /// Pool of disposed pooled builders, shared by every caller of Get.
        /// </summary>
        static readonly Stack cache = new Stack();
        /// <summary>
        /// Optional names are compared ordinally ignoring case, so "Id" and "id" are the same key.
        /// </summary>
        static readonly StringComparer comparer = StringComparer.OrdinalIgnoreCase;


        public static RouteConstraintBuilder Get()
        {
            // An empty pool creates a new pooled subclass instance; builders made with the public
            // constructors are never pooled.
            if (cache.Count < 1)
                return new RouteConstraintBuilderOfCache();

            var b = cache.Pop() as RouteConstraintBuilderOfCache;
            // Cleared so that the next Dispose pushes this builder back.
            b.inCache = false;

            return b;
        }

        public static RouteConstraintBuilder Get(IInlineConstraintResolver constraintResolver)
        {
            var b = Get();
            // No null check here: a null resolver makes AddResolvedConstraint use the default
            // resolver.
            b.constraintResolver = constraintResolver;
            return b;
        }




        public IRouteConstraintMatcher CreateMatcher()
        {
            // No constraints gives a null matcher, which TreeRouter treats as nothing to check.
            if (constraints.size < 1) return null;

            // A single constraint skips sorting and finds its optional flag by a linear scan.
            if (constraints.size == 1)
            {
                var key = constraints.keys[0];
                return new Matcher(new ConstraintInfo()
                {
                    key = new RouteKey(key),
                    constraint = constraints.values[0],
                    optional = optionals.array.IndexOf(key, 0, optionals.size, (IEqualityComparer<string>)comparer) >= 0,
                });
            }

            var infos = new ConstraintInfo[constraints.size];
            // Sorting the optional names in place with the same comparer is what makes the
            // BinarySearch below valid. Keys are not de-duplicated, so two constraints on one key
            // become two entries and both must pass.
            optionals.array.Sort(0, optionals.size, (IComparer<string>)comparer);
            for (int i = 0; i < constraints.size; i++)
            {
                var key = constraints.keys[i];
                infos[i].key = new RouteKey(key);
                infos[i].constraint = constraints.values[i];
                infos[i].optional = optionals.array.BinarySearch(key, 0, optionals.size, comparer) >= 0;
            }

            return new CompositeMatcher(infos);
        }



        public bool IsOptional(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key is null or empty", "key");

            return optionals.array.IndexOf(key, 0, optionals.size, (IEqualityComparer<string>)comparer) >= 0;
        }

        public void SetOptional(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key is null or empty", "key");

            // Adds the name only if no case-insensitive match is already stored.
            Arrays.AddUnique(ref optionals.array, ref optionals.size, key, comparer);
        }

        public void AddResolvedConstraint(string key,  string constraint)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (constraint == null)
            {
                throw new ArgumentNullException("constraintText");
            }
            // A null resolver falls back to the default table. Text the resolver cannot map throws
            // InvalidOperationException naming that text, and TreeRouterBuilder catches it to drop
            // the route.
            IInlineConstraintResolver inlineConstraintResolver = this.constraintResolver ?? DefaultInlineConstraintResolver.Default;
            IRouteConstraint inlineConstraint = inlineConstraintResolver.ResolveConstraint(constraint);
            if (inlineConstraint == null)
            {
                throw new InvalidOperationException("Can't resolve constraint! " + constraint + " Resolver: " + inlineConstraintResolver);
            }
            Arrays.Add(ref this.constraints.keys, ref this.constraints.values, ref this.constraints.size, key, inlineConstraint);
        }

        public void Add(string key,IRouteConstraint constraint)
        {
            Arrays.Add(ref this.constraints.keys, ref this.constraints.values, ref this.constraints.size, key, constraint);
        }





        /// <summary>
        /// Drops the resolver and empties both lists so a builder taken from the pool starts blank.
        /// </summary>
        public virtual void Dispose()
        {
            this.constraintResolver = null;
            this.optionals.array.Clear(ref this.optionals.size);
            this.constraints.keys.Clear(this.constraints.values, ref this.constraints.size);
        }


        sealed class RouteConstraintBuilderOfCache : RouteConstraintBuilder
        {
            public bool inCache;

            public override void Dispose()
            {
                base.Dispose();
                // Keeps a second Dispose from pushing the same instance twice.
                if (inCache) return;

                cache.Push(this);
                this.inCache = true;
            }
        }


        protected class Matcher : IRouteConstraintMatcher
        {
            public readonly ConstraintInfo info;

            public Matcher(ConstraintInfo info)
            {
                this.info = info;
            }

            public bool Match(IRouter route, IRouteValuesReadOnly values)
            {
                var key = this.info.key;
                // A present key is judged by its constraint; an absent key passes only when it was
                // marked optional.
                return values.Has(key) ? this.info.constraint.Match(route, key, values) : info.optional;
            }
        }

        protected struct ConstraintInfo
        {
            public RouteKey key;
            public bool optional;
            public IRouteConstraint constraint;
        }

        protected class CompositeMatcher : IRouteConstraintMatcher
        {
            public readonly ConstraintInfo[] infos;

            public CompositeMatcher(ConstraintInfo[] infos)
            {
                this.infos = infos;
            }

            /// <summary>
            /// Checks constraints in the order they were added. It fails on the first one that
            /// rejects, or on any absent key not marked optional; absent optional keys are skipped.
            /// </summary>
            public bool Match(IRouter route, IRouteValuesReadOnly values)
            {
                for (int i = 0, l = infos.Length; i < l; i++)
                {
                    var info = infos[i];
                    var key = info.key;
                    if (!values.Has(key))
                    {
                        //Not optional
                        if (!info.optional) return false; 
                        continue;
                    }

                    if (!info.constraint.Match(route, key, values)) return false;
                }
                return true;
            }
        }


    }
}
