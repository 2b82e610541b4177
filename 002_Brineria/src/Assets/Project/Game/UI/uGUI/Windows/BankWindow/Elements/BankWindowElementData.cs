namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
	using Brineria.Game;
	using Brineria.Game.IAP;

	/// <summary>
	/// One bank item: the payment and, for real-money payments, the store's product for its SKU.
	/// </summary>
	public class BankWindowElementData
	{
		public readonly PaymentBountyEntity payment;
		public readonly IStoreProduct product;

		public BankWindowElementData(PaymentBountyEntity payment, IStoreProduct product)
		{
			this.payment = payment;
			this.product = product;
		}
	}
}
