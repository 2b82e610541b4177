using Behave.Runtime;
using Brineria.Game.BehaveAutomation;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Behave
{
	[Collection("Engine")]
	public class SimpleAutomationTests
	{
		[Fact]
		public void SimpleTreeSucceedsOnceTheBotResolvesAShownNotEnoughResourcesWindow()
		{
			EngineLoop.Reset();
			var window = new GameObject("notEnough").AddComponent<uGUINotEnoughResourcesWindow>();
			var bot = new SimpleBehaveAutomation();
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.Simple, bot);
			tree.ActiveCollection = BLAutomation.InstantiateCollection(BLAutomation.CollectionType.NewCollection1);
			tree.Reset();

			window.Visible = false;
			Assert.Equal(BehaveResult.Failure, bot.TickResolveNotEnoughResourcesAction(tree));
			window.Visible = true;
			Assert.Equal(BehaveResult.Success, tree.Tick());
		}
	}
}
