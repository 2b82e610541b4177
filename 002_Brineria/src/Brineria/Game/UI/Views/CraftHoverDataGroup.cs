/*
 * Supplies the inspector-assigned CraftHoverView array to UViewGroup, which distributes craft
 * hover states across them.
 */
using System.Collections;
using UnityEngine;

namespace Brineria.Game.UI.Views
{
    public class CraftHoverDataGroup : UViewGroup<CraftHoverState>
    {
        public CraftHoverView[] views;

        protected override IList GetViews()
        {
            return views;
        }
    }
}
