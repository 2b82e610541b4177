/*
 * Builds and holds a tree used to match URL route templates segment by segment. Each node keeps
 * its non-literal children in `nodes`, its literal children in a dictionary keyed by route part,
 * and the route entries that end at it in `matches`. The Require methods return an existing child
 * of the asked kind or create one, which lets routes that share a leading path share the same
 * nodes. Child nodes are created only through these methods, so each gets its parent's depth plus
 * one. After building, SortNodes and SortMatches put children and matches into a fixed order.
 * UrlMatchTree pairs a root node with an order number.
 */
using System;
using System.Collections.Generic;
using Brineria.MVCS.Routing.Template;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.MVCS.Routing {
    public class UrlMatchNode {
        /// <summary>
        /// One shared equality comparer is passed to every literals dictionary, so all literal
        /// lookups in the tree compare keys the same way.
        /// </summary>
        public readonly static RoutePartKey.Equality RoutePartKeyEquality = RoutePartKey.Equality.NotSensitive;

        /// <summary>
        /// Depth of this node. The root from the parameterless constructor is 0, and each child
        /// made by RequireOfType or RequireLiteralNode has its parent's depth plus 1.
        /// </summary>
        internal int                              depth;
        internal UrlMatchNodeType                 nodeType;
        /// <summary>
        /// Non-literal children. RequireOfType adds at most one per UrlMatchNodeType. The list is
        /// null until the first child is added.
        /// </summary>
        internal DynamicArray<UrlMatchNode>       nodes;
        /// <summary>
        /// Routes that end at this node; null until the first SubmitMatch.
        /// </summary>
        internal DynamicArray<TreeRouteMatch>     matches;
        /// <summary>
        /// Literal children keyed by route part; null until the first RequireLiteralNode call.
        /// </summary>
        internal Dictionary<RoutePartKey, UrlMatchNode> literals;

        public UrlMatchNode() {
            
        }

        public void SubmitMatch(TreeRouteEntry entry, TemplateMatcher matcher) {
            if ( matches == null ) matches = new DynamicArray<TreeRouteMatch>();
            matches.Add(new TreeRouteMatch(entry, matcher));
        }

        /// <summary>
        /// Recursion goes only through `nodes`; literal children in the dictionary are not visited
        /// or reordered here.
        /// </summary>
        public void SortNodes(bool recursive) {
            if ( nodes == null ) return;
            nodes.Sort(UrlMatchNodeSort.Default);
            if ( !recursive ) return;
            for ( int i = 0, n = nodes.size; i < n; i++ ) {
                nodes[i].SortNodes(recursive: true);
            }
        }
        
        public void SortMatches() {
            if ( matches != null ) matches.Sort(TreeRouteMatchSort.Default);
        }

        /// <summary>
        /// Lookup only: returns null when there is no child of that type, without creating one.
        /// </summary>
        public UrlMatchNode GetOfType(UrlMatchNodeType type) {
            var index = IndexOfType(type);
            return index < 0 ? null : nodes.array[index];
        }
        
        public UrlMatchNode RequireCatchAll() {
            return RequireOfType(UrlMatchNodeType.CatchAll);
        }

        public UrlMatchNode RequireParametersNode() {
            return RequireOfType(UrlMatchNodeType.Parameter);
        }

        public UrlMatchNode RequireConstrainedCatchAllNode() {
            return RequireOfType(UrlMatchNodeType.ConstrainedCatchAll);
        }

        public UrlMatchNode RequireConstrainedParametersNode() {
            return RequireOfType(UrlMatchNodeType.ConstrainedParameter);
        }

        /// <summary>
        /// Wraps the whole string as a key from index 0 to its length, plus a low key from
        /// RoutePartKey.GetLowKey. For example, "Home" gives start 0 and size 4. A null value gives
        /// size 0.
        /// </summary>
        public UrlMatchNode RequireLiteralNode(RouteKey name) {
            int size = name.value != null ? name.value.Length : 0; 
            RoutePartKey key = new RoutePartKey(name.value, 0, size, RoutePartKey.GetLowKey(name.value, 0, size));
            return RequireLiteralNode(key);
        }

        public UrlMatchNode RequireLiteralNode(RoutePartKey key) {
            UrlMatchNode node;
            // On the first call the dictionary is created and the lookup is skipped, since an
            // empty dictionary cannot hold the key.
            if ( literals == null ) {
                literals = new Dictionary<RoutePartKey, UrlMatchNode>(RoutePartKeyEquality);
            } else if ( literals.TryGetValue(key, out node) ) {
                return node;
            }
            
            // Literal children go only into `literals`, never into `nodes`, so GetOfType,
            // IsCatchAll and SortNodes never see them.
            node = new UrlMatchNode {nodeType = UrlMatchNodeType.Literal, depth = depth + 1};
            literals.Add(key, node);
            return node;
        }

        /// <summary>
        /// Looks at the children, not at this node's own type: true as soon as any typed child is a
        /// CatchAll or ConstrainedCatchAll node.
        /// </summary>
        public bool IsCatchAll {
            get {
                if ( nodes == null ) return false;
                for ( int i = 0; i < nodes.size; i++ ) {
                    switch (nodes.array[i].nodeType) {
                        case UrlMatchNodeType.ConstrainedCatchAll:
                        case UrlMatchNodeType.CatchAll:
                            return true;
                    }
                }
                return false;
            }
        }

        #region protected 

        protected void SubmitNode(UrlMatchNode node) {
            if ( nodes == null ) nodes = new DynamicArray<UrlMatchNode>();
            nodes.Add(node);
        }
        
        /// <summary>
        /// Get-or-create by type: the first call for a type appends a new child, and later calls
        /// return that same child.
        /// </summary>
        protected UrlMatchNode RequireOfType(UrlMatchNodeType type) {
            int index = IndexOfType(type);
            if ( index >= 0 ) {
                return nodes.array[index];
            }
            var node = new UrlMatchNode {nodeType = type, depth = this.depth + 1};
            SubmitNode(node);
            return node;
        }
        
        /// <summary>
        /// Linear scan that returns the first child with a matching type, or -1 when `nodes` is
        /// null or has none.
        /// </summary>
        protected int IndexOfType(UrlMatchNodeType type) {
            if ( nodes == null ) return -1;
            for (int i = 0; i < nodes.size; i++) {
                if ( nodes.array[i].nodeType == type ) return i;
            }
            return -1;
        }

        #endregion

        #region Private sorting 
        
        private sealed class TreeRouteMatchSort : IComparer<TreeRouteMatch> {
            public static readonly TreeRouteMatchSort Default = new TreeRouteMatchSort();

            /// <summary>
            /// Negated ordinal compare gives descending template strings, so "b/x" sorts before
            /// "a/x". Equal templates compare as 0.
            /// </summary>
            public int Compare(TreeRouteMatch x, TreeRouteMatch y) {
                RouteTemplate a = x.entry.template;
                RouteTemplate b = y.entry.template;
                return -string.CompareOrdinal(a.template, b.template);
            }
        }

        private sealed class UrlMatchNodeSort : IComparer<UrlMatchNode> {
            public static readonly UrlMatchNodeSort Default = new UrlMatchNodeSort();

            /// <summary>
            /// Higher UrlMatchNodeType values sort first; equal types compare as 0.
            /// </summary>
            public int Compare(UrlMatchNode x, UrlMatchNode y) {
                if ( x.nodeType > y.nodeType ) return -1;
                if ( x.nodeType < y.nodeType ) return  1;
                return 0;
            }
        }

        #endregion
    }

    public class UrlMatchTree {
        /// <summary>
        /// Stored as given; nothing in this class reads it.
        /// </summary>
        public readonly int order;
        public readonly UrlMatchNode root;

        public UrlMatchTree(int order) {
            root = new UrlMatchNode();
            this.order = order;
        }
        
        public UrlMatchTree(UrlMatchNode root, int order) {
            this.root = root;
            this.order = order;
        }
    }
}
