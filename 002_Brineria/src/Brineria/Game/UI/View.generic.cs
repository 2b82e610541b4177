using Brineria.UI;

namespace Brineria.Game.UI
{
	/// <summary>
	/// A view whose links store is filled from its own object before it initialises.
	/// </summary>
	public class View<T> : View where T : UILinksStore, new()
	{
		public readonly T @_ = new T();

		public T links
		{
			get { return @_; }
		}

		public override void Initialize()
		{
			if (!initialized && @_.GameObject == null)
			{
				UILinks.InitLinks(@_, gameObject);
			}

			base.Initialize();
		}
	}
}
