/*
 * Pairs a route entry with the TemplateMatcher built for it when the entry is placed in a url
 * match tree; TreeRouter reads both when trying a node's matches.
 */
using UnityEngine;
using BRARIMEX;
using Brineria.MVCS.Routing.Template;

namespace Brineria.MVCS.Routing
{
    public struct TreeRouteMatch
    {
        public readonly TreeRouteEntry entry;
        public readonly TemplateMatcher matcher;

        public TreeRouteMatch(TreeRouteEntry entry,TemplateMatcher matcher)
        {
            this.entry = entry;
            this.matcher = matcher;
        }
    }
}
