/*
 * Defines two enums for UI elements: a canvas layer with fixed values 0 and 1, and a choice of
 * numeric value format.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using PP = ParadoxNotion.Design;

using Brineria.UI.uGUI;

using Brineria;



namespace Brineria.Game.UI.uGUI.Elements
{
	public enum CanvasLayer
    {
        Hints = 0,
        UI = 1
    }

    public enum ValueFormat
    {
        CrossNumber,
        PlusNumber,
        RawNumber
    }

}
