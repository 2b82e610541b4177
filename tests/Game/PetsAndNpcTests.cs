using System;
using Brineria.Game;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class PetsAndNpcTests : IDisposable
	{
		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void HiringTheNextWorkerPaysItsCoinsAndAddsItFree()
		{
			var player = TestGame.Load();
			var staff = player.Staff;
			Assert.Equal(2, staff.FreeWorkersCount);
			Assert.Equal(20, player.Coins);

			Assert.Equal((int)PlayerStaff.ErrorCode.None, staff.BuyWorker(3));

			Assert.Equal(0, player.Coins);
			Assert.Equal(3, staff.FreeWorkersCount);
			Assert.True(staff.HasEmployedWorker(3));
		}

		[Fact]
		public void HiringIsRefusedForAnOwnedALockedOrAnUnaffordableWorkerWithoutPaying()
		{
			var player = TestGame.Load();
			var staff = player.Staff;

			Assert.Equal(1, staff.BuyWorker(2));
			Assert.Equal(-3, staff.BuyWorker(4));
			Assert.Equal(20, player.Coins);

			staff.BuyWorker(3);
			Assert.Equal(-4, staff.BuyWorker(4));
			Assert.False(staff.HasEmployedWorker(4));
			Assert.Equal(3, staff.WorkersCount);
		}
	}
}
