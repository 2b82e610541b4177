/*
 * A generic, cloneable renderer contract that holds one data item and can be shown or hidden.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.UIComponents
{
    public interface IItemRenderer<TData> : ICloneable
    {
        TData Data {get; set;}

        void SetData(TData data);  
        void SetVisible(bool isActive);
    }
}
