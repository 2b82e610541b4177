/*
 * A hint panel placed on a canvas and refreshed with arbitrary data.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Controllers
{
	public interface IHint : IVisibilitySwitch
	{
		Canvas Canvas { get; }

		RectTransform RectTransform { get; }

		void UpdateHint(object data);
	}
}
