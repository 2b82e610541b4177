using System.Diagnostics;
using System.Threading;
using BRARIMEX;
using Brineria.Game.IAP;
using Promises;
using Process = BRARIMEX.Process;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Store
{
	[Collection("Engine")]
	public class GooglePlayStoreTests
	{
		[Fact]
		public void PurchaseOnTheBillingStandInIsCancelledAndLeavesNoTransaction()
		{
			Process.Main.Tick();
			var store = new GooglePlayStore();
			store.AfterPropertiesSet(null);
			object reason = null;
			IStoreTransaction paid = null;

			var purchase = store.Purchase("coins_pack");
			purchase.Done(t => paid = t);
			purchase.Fail((object r) => reason = r);
			Assert.True(store.HasActiveTransaction);
			var clock = Stopwatch.StartNew();
			while (purchase.IsPending() && clock.ElapsedMilliseconds < 3000)
			{
				Thread.Sleep(20);
				Process.Main.Tick();
			}

			Assert.True(purchase.IsRejected());
			Assert.Null(paid);
			Assert.Equal("User canceled", reason);
			Assert.False(store.HasActiveTransaction);
			store.Dispose();
		}
	}
}
