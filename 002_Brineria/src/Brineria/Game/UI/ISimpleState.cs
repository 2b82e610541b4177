/*
 * Disposable view with a visibility switch that receives its data of type T through SetData.
 */
using System;


namespace Brineria.Game.UI
{
	public interface ISimpleState<T> : IDisposable, IView, IVisibilitySwitch
	{
		void SetData(T value);
	}
}
