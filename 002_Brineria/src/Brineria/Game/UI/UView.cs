using Brineria.MVCS;

namespace Brineria.Game.UI
{
	/// <summary>
	/// View of the application context, initialised on Awake.
	/// </summary>
	public class UView : View
	{
		public IContext ParentContext
		{
			get { return Domain.App; }
		}

		protected virtual void Awake()
		{
			Initialize();
		}
	}
}
