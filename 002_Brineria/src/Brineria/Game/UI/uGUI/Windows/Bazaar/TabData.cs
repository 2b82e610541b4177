/*
 * Holds a tab's id and icon, ordered by id so that Tabs.Sort lists tabs in ascending id order.
 */
using System;
using Brineria.ResourceSystem;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar
{
    public struct TabData : IComparable<TabData>
    {
        public int id;
        public AssetUri icon;

        public int CompareTo(TabData other)
        {
            return this.id.CompareTo(other.id);
        }
    }
}
