/*
 * Base item view that stores its data item; the two-parameter form also creates a TLinker link
 * store and binds it to its game object on initialize.
 */
using Brineria.UI;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.UIComponents
{
	public class ItemRenderer<TData> : View, IItemRenderer<TData>
	{
		public TData Data { get; set; }

		public virtual void SetData(TData data)
		{
			Data = data;
		}

		/// <summary>
		/// Re-applies the stored Data through SetData, so an override of SetData redraws without
		/// new data.
		/// </summary>
		public void Render()
		{
			SetData(Data);
		}
	}

	public class ItemRenderer<TData, TLinker> : ItemRenderer<TData> where TLinker : UILinksStore, new()
	{
		public TLinker _;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_ = new TLinker();
			UILinks.InitLinks(_, gameObject);
		}
	}
}
