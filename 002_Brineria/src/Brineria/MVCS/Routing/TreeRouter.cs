/*
 * Dispatches a route context to the first registered route that accepts its URL. There is one tree
 * per route order, and the constructor sorts the trees by ascending order. Route searches them in
 * that order, walking each tree depth-first with TreeEnumerator, which picks literal children by
 * PathTokenizer segments. At each yielded node, every stored match is tried. The template matcher
 * writes URL values, the constraint matcher checks them, and the template's token matcher checks
 * data tokens, dynamic tokens and values. The first match passing all three runs its subscriber
 * and ends the search.
 */
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.MVCS.Routing.Template;

namespace Brineria.MVCS.Routing
{
    public class TreeRouter : IRouter
    {
        public readonly UrlMatchTree[] trees;

        /// <summary>
        /// One sequence per router, filled with the three value sources for each tree and emptied
        /// after it.
        /// </summary>
        protected readonly RouteValuesReadOnlySequence tokenSequence;
        
        public TreeRouter(UrlMatchTree[] trees)
        {
            this.tokenSequence = new RouteValuesReadOnlySequence();
            // A null array becomes empty, so Route simply finds nothing.
            this.trees = trees ?? Arrays<UrlMatchTree>.Empty;
            // Array.Sort is not stable, so trees sharing an order value have no fixed relative
            // position.
            System.Array.Sort(this.trees, UrlMatchTreeSort.Default);
            for (int i = 0, l = this.trees.Length; i < l; i++)
            {
                this.trees[i].root.SortNodes(true);
            }
        }

        class UrlMatchTreeSort : IComparer<UrlMatchTree>
        {
            public UrlMatchTreeSort() { }
            public static readonly UrlMatchTreeSort Default = new UrlMatchTreeSort();

            public int Compare(UrlMatchTree x, UrlMatchTree y)
            {
                if (x.order < y.order) return -1;
                if( x.order > y.order) return 1;
                return 0;
            }
        }
        



        struct TreeEnumerator
        {
            /// <summary>
            /// Pending nodes, taken from a shared pool and returned by Dispose, which every user
            /// must call.
            /// </summary>
            DynamicArray<UrlMatchNode> _stack;
            readonly PathTokenizer _tokenizer;
            public UrlMatchNode now;

            public TreeEnumerator(UrlMatchNode root, PathTokenizer tokenizer)
            {
                this._stack = DynamicArray<UrlMatchNode>.Lazy.Get();
                this._tokenizer = tokenizer;
                this.now = null;
                
                this._stack.Add(root);
            }

            public void Dispose()
            {
                DynamicArray<UrlMatchNode>.Lazy.Return(ref this._stack);
            }

            public bool MoveNext()
            {
                //Был инициализирован жестко default(...) и нету стека
                if (this._stack == null) return false;

                while (this._stack.size > 0)
                {
                    var node = this._stack.Pop();

                    var matchCount = node.matches != null ? node.matches.size : 0;
                    var catchAll = node.IsCatchAll;
                    // A catch-all node with matches is yielded as soon as it is popped, whatever
                    // its depth.
                    if (catchAll && matchCount > 0)
                    {
                        now = node;
                        return true;
                    }

                    // When the node's depth equals the segment count the URL is used up: the node
                    // is yielded if it has matches, otherwise its branch is dropped. For
                    // "hello/create" (2 segments), only depth-2 nodes and catch-all nodes get
                    // yielded.
                    if (node.depth == this._tokenizer.Count)
                    {
                        if (matchCount > 0)
                        {
                            now = node;
                            return true;
                        }
                        continue;
                    }

                    var tn = node.nodes;

                    // Parameter children are pushed before the literal child matching the segment
                    // at this depth. The stack therefore pops the literal first, so literal routes
                    // are tried before parameter routes.
                    _stack.AddRange(tn);
                    var ln = node.literals;
                    if (ln != null && ln.Count > 0)
                    {
                        UrlMatchNode child;
                        var part = this._tokenizer[node.depth];
                        if (ln.TryGetValue(part, out child))
                        {
                            _stack.Add(child);
                        }
                    }
                    // A node of type CatchAll is yielded after its children are queued, even
                    // without matches; Route skips it when its match list is null.
                    if (node.nodeType == UrlMatchNodeType.CatchAll)
                    {
                        now = node;
                        return true;
                    }

                }
            
                return false;
            }

            public void Reset()
            {
                this._stack.Clear();
                this.now = null;
            }
        }




        public void Route(IRouteContext context)
        {
            var url = context.Url;
            var data = context.Data;

            var values = data.Values;
            var dataTokens = data.DataTokens;
            var dynamicTokens = data.DynamicTokens;

            var tokenSequence = this.tokenSequence;

            for (int t = 0,c = trees.Length; t < c; t++)
            {
                var tree = trees[t];

                // The token matcher sees data tokens, dynamic tokens and values in this order.
                tokenSequence.items.Add(dataTokens);
                tokenSequence.items.Add(dynamicTokens);
                tokenSequence.items.Add(values);

                var currentNode = tree.root;
                // Snapshot of the route data taken per tree; each attempt's finally restores it,
                // so values written by a failed TryMatch do not leak into the next match.
                var state = context.Data.SaveState();
                var enumerator = new TreeEnumerator(currentNode, new PathTokenizer(url));
                try
                {
                    while (enumerator.MoveNext())
                    {
                        currentNode = enumerator.now;
                        var arr = currentNode.matches;
                        if (arr == null)
                            continue;

                        for (int i = 0, l = arr.Count; i < l; i++)
                        {
                            var match = arr[i];

                            var te = match.entry;
                            var tm = match.matcher;
                            var cm = te.constraints;
                            var tt = te.template;
                            var tts = tt != null ? tt.tokens.matcher : null;

                            try
                            {
                                // TryMatch parses the URL into values, which the constraint and
                                // token checks then read; failing any step moves on to the next
                                // match.
                                if (tm != null && !tm.TryMatch(context.Url, values)) continue;
                                if (cm != null && !cm.Match(this, values)) continue;
                                if (tts != null && !tts.Match(this, tokenSequence)) continue;

                                te.subscriber.Execute(context);
                                // Returning still runs the finally blocks, which restore the state
                                // after the subscriber has finished, dispose the enumerator and
                                // empty the token sequence.
                                return;
                            }
                            finally
                            {
                                state.Restore();
                            }
                        }
                    }
                }
                finally
                {
                    enumerator.Dispose();
                    state.Dispose();
                    // Without this, each tree would append another three sources to the sequence.
                    this.tokenSequence.items.Clear();
                }
            }
        }



    }
}
