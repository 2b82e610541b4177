/*
 * Plain uGUI object that carries a CanvasLayer value assigned on the component.
 */
using Brineria.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class Layer : Brineria.UI.uGUI.uGUIObject
    {
        public CanvasLayer canvasLayer;
    }
}
