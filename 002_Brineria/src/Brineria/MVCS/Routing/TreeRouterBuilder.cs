/*
 * Registers routes from template text or parsed templates and builds them into a TreeRouter.
 * Registering compiles each template parameter's inline constraints into a matcher through a
 * pooled RouteConstraintBuilder and gathers parameter defaults. An entry that fails to parse or
 * resolve is not stored. Build groups the stored entries by order into url match trees and walks
 * each template's segments to place the entry on literal, parameter, constrained or catch-all
 * nodes. Build starts from empty trees each time, so it can run again after more routes are added;
 * routers already built keep their own trees.
 */
using System.Collections.Generic;
using BRARIMEX;
using Brineria.MVCS.Routing.Template;
using UnityEngine;
using BRARIMEX.Collections;

namespace Brineria.MVCS.Routing
{
    public class TreeRouterBuilder
    {
        /// <summary>
        /// One tree per distinct entry order, rebuilt by every Build.
        /// </summary>
        protected readonly Dictionary<int, UrlMatchTree> trees;
        protected readonly DynamicArray<TreeRouteEntry> inRoutes;
        protected readonly IInlineConstraintResolver constraintResolver;

        public TreeRouterBuilder() : this(DefaultInlineConstraintResolver.Default)
        {
        }

        public TreeRouterBuilder(IInlineConstraintResolver constraintResolver)
        {
            this.constraintResolver = constraintResolver;
            this.inRoutes = new DynamicArray<TreeRouteEntry>();
            this.trees = new Dictionary<int, UrlMatchTree>(Int32Comparer.Default);
        }

        public TreeRouteEntry Route(RouteSubscriber subscriber, string pattern)
        {
            RouteTemplate rt;
            // An unparsable pattern registers nothing and returns null.
            if (!TemplateParser.Parse(pattern, out rt)) return null;

            return Route(subscriber, rt);
        }

        public TreeRouteEntry Route(RouteSubscriber subscriber, RouteTemplate template)
        {
            if (subscriber.instance == null) throw new System.ArgumentException("Subscriber is empty!");

            var entry = new TreeRouteEntry()
            {
                subscriber = subscriber,
                template = template,
            };

            if (template == null) template = null;
            var templateParameters = template.parameters;
            if (templateParameters != null)
            {
                
                // The pooled builder goes back to the pool when the using block ends, including by
                // the early return below.
                using (var builder = RouteConstraintBuilder.Get(this.constraintResolver))
                {
                    for (int i = 0, l = templateParameters.Length; i < l; i++)
                    {
                        var param = templateParameters[i];

                        // Parameters without constraints are skipped, so the optional flag is
                        // recorded only for constrained ones, the only keys the matcher looks at.
                        if (!param.HasConstraint) continue;
                        if (param.IsOptional)
                        {
                            builder.SetOptional((string)param.nameOrText);
                        }
                        try
                        {
                            // Every constraint text of a parameter is added under the same key, so
                            // all of them must pass.
                            foreach (var constraintText in param.constraints)
                                builder.AddResolvedConstraint((string)param.nameOrText, constraintText);
                        }
                        catch (System.Exception e)
                        {
                            // A constraint that cannot be resolved, such as an unknown name, is
                            // logged and the route is dropped without being added.
                            Debug.LogException(e);
                            return null;
                        }
                    }
                    // Stays null when no parameter had a constraint.
                    entry.constraints = builder.CreateMatcher();
                }


                //defaults
                RouteValuesList defaults = null;
                for (int i = 0, l = templateParameters.Length; i < l; i++)
                {
                    var param = templateParameters[i];
                    if (!param.HasDefaultValue) continue;

                    // The defaults list is made on the first parameter with a default, so
                    // entry.defaults stays null when none has one.
                    if (defaults == null)
                    {
                        entry.defaults = defaults = new RouteValuesList();
                    }
                    defaults.Set(param.nameOrText, param.defaultValue, false);
                }
            }

            // order is left at 0 here; callers can set it on the returned entry before Build.
            this.inRoutes.Add(entry);
            return entry;
        }

        public TreeRouter Build(int version = 0)
        {
            this.trees.Clear();
            for (int i = 0; i < this.inRoutes.size; i++)
            {
                UrlMatchTree urlTree;
                var entry = this.inRoutes.array[i];
                // Entries with the same order share a tree.
                if (!trees.TryGetValue(entry.order, out urlTree))
                {
                    urlTree = new UrlMatchTree(entry.order);
                    trees.Add(entry.order, urlTree);
                }

                SubmitToTree(urlTree, entry);
            }
            var treeArray = new UrlMatchTree[trees.Count];
            // Dictionary value order is not relied on: TreeRouter sorts the trees by order.
            trees.Values.CopyTo(treeArray, 0);
            return new TreeRouter(treeArray);
        }



        public void Clear()
        {
            // Routers already built keep their own tree arrays and are not affected.
            if(this.trees != null)
                this.trees.Clear();

            if(this.inRoutes != null)
                this.inRoutes.Clear();
        }

        protected void SubmitToTree(UrlMatchTree tree, TreeRouteEntry entry)
        {
            UrlMatchNode currentNode = tree.root;
            // One TemplateMatcher per entry per Build, shared by every node the entry is attached
            // to.
            var matcher = new TemplateMatcher(entry.template, entry.defaults);
            var segments = DynamicArray<TemplateSegment>.Lazy.Get();
            entry.template.GetSegments(segments);

            
            for(int i = 0;i < segments.size;i++)
            {
                var segment = segments.array[i];
                // A segment that is not simple always goes to the constrained parameters node.
                if( !segment.IsSimple )
                {
                    currentNode = currentNode.RequireConstrainedParametersNode();
                    continue;
                }

                var part = segment[0];
                if (part.IsLiteral)
                {
                    // Literal segments get a child keyed by their text, which TreeEnumerator looks
                    // up with the URL segment.
                    currentNode = currentNode.RequireLiteralNode(part.nameOrText);
                    continue;
                }




                if( part.IsParameter)
                {
                    // A parameter that is optional, catch-all or defaulted can be missing from the
                    // URL, so the entry is also attached at the node reached so far. For
                    // "{controller}/{action?}" it is stored on the controller node too, letting
                    // "hello" match.
                    if(part.IsOptional || part.IsCatchAll || part.HasDefaultValue)
                    {
                        currentNode.SubmitMatch(entry, matcher);
                    }

                    //Optional part(s), Routing has big issues if there is a choice between an optional literal and a constrained parameter.
                    //Routing tries to match the url as is. If it doesn't find a match it will convert an optional segment and try again.
                    //e.g. By converting the optional {action} into an empty segment we're able to match the route correctly
                    //URLs: (1) hello?world=welcome, (2) hello/create, (3) hello/user/create, (4) hello/welcome
                    //{controller}/{action?}/{id?} vs {controller}/{constrained_int}/{id?}

                    if(part.HasConstraint && !part.IsCatchAll)
                    {
                        currentNode = currentNode.RequireConstrainedParametersNode();
                        continue;
                    }

                    if(!part.IsCatchAll)
                    {
                        currentNode = currentNode.RequireParametersNode();
                        continue;
                    }

                    if (part.HasConstraint && part.IsCatchAll)
                    {
                        currentNode = currentNode.RequireConstrainedCatchAllNode();
                        continue;
                    }

                    if(part.IsCatchAll)
                    {
                        currentNode = currentNode.RequireCatchAll();
                        continue;
                    }
                    continue;
                }

                if (part.IsCatchAll)
                {
                    currentNode = currentNode.RequireCatchAll();
                    continue;
                }
            }
            
            // The node for the last segment always receives the entry, and its match list is
            // sorted after the addition.
            currentNode.SubmitMatch(entry, matcher);
            currentNode.SortMatches();
        }
    }
}
