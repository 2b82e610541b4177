/*
 * Which dimension drives scaling; values start at 1.
 */
using Brineria;
using BRARIMEX;

using UnityEngine;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
	public enum ScaleByDimensionType
	{ 
		Min = 1, 
		Width, 
		Height 
	}
}
