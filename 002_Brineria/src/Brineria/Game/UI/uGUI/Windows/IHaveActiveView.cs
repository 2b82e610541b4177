/*
 * Implementers put their active view transforms into a buffer that the caller supplies.
 */
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows
{
    public interface IHaveActiveView
    {
        void FillActiveViews(DynamicArray<RectTransform> buffer);
    }
}
