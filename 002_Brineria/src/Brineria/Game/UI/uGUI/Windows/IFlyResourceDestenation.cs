/*
 * Describes where a flying resource goes: a live-updating point, a rect transform and a callback
 * that takes an int.
 */
using System;
using BRARIMEX;


using Brineria.Game.UI.uGUI.Elements;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IFlyResourceDestenation
    {
		Action<int> FinishCallback{get;}
		ILiveValue<UnityEngine.Vector3> DestenationPoint {get;}
		UnityEngine.RectTransform DestenationTransform{get;}
    }
}
