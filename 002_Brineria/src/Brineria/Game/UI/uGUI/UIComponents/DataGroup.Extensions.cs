/*
 * Adds a helper that runs an action on each item view of a data group whose GameObject is active
 * in the hierarchy, skipping hidden views.
 */
using System;

namespace Brineria.Game.UI.uGUI.UIComponents
{
    public static class DataGroupExtensions
    {
        public static void EachActiveView<TElement, TData>(this GenericDataGroup<TElement, TData> dg, Action<TElement> action)
            where TElement: UnityEngine.Component, IView, IItemRenderer<TData>
        {
            foreach (var component in dg.itemViews)
            {
                if (component.gameObject.activeInHierarchy)
                {
                    action(component);
                }
            }
        }
    }
}
