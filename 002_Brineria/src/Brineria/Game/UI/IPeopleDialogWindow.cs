/*
 * A UI window showing people-dialog data, with a live 3D position to follow.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;
using UnityEngine;

namespace Brineria.Game.UI
{
	public interface IPeopleDialogWindow : IUIWindow
	{
		PeopleDialogWindowData Data { get; }

		BRARIMEX.LiveValueProxy<Vector3> Follow { get; }
	}
}
