/*
 * Exercises window behaviour inside the engine loop these tests drive: the quit dialog the
 * hardware input controller opens, back-key closing of the topmost of two dialogs, a missing
 * button link failing the open, the window queue moving past a failed entry, pointer events on
 * listeners and market tiles, guarded commands and a window logic changing subject. The
 * constructor and Dispose reset the engine loop around each test, and Dispose also clears the
 * cached info dialog, so each test arranges its own. The Engine collection keeps these tests from
 * running in parallel with others in it.
 */
using System;
using System.Collections.Generic;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Trading.World.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Brineria.Tests.UI
{
	[Collection("Engine")]
	public class GameWindowTests : IDisposable
	{
		public GameWindowTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			CachedWindows.Forget();
		}

		/// <summary>
		/// Derives from WindowService only to reach its static infoDialog field; left set, the next
		/// test would find an earlier test's dialog instead of its own, and the Assert.Same check
		/// would fail.
		/// </summary>
		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				infoDialog = null;
			}
		}

		private static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform);
			return child;
		}

		/// <summary>
		/// Builds the dialog's hierarchy by child names: title and description texts, and for each
		/// name given, a button with a text label beneath it. Leaving a name out lets a test see
		/// how the dialog handles a missing link.
		/// </summary>
		private static InfoDialogWindow ArrangeDialog(params string[] buttons)
		{
			var root = new GameObject("info-dialog", typeof(RectTransform));
			Child(root, "title-text").AddComponent<Text>();
			Child(root, "description-text").AddComponent<Text>();
			foreach (var name in buttons)
			{
				var button = Child(root, name);
				// Adding RectTransform replaces the child's plain Transform with a UI one, as a
				// button in a UI prefab has.
				button.AddComponent<RectTransform>();
				button.AddComponent<Button>();
				Child(button, "label").AddComponent<Text>();
			}

			return root.AddComponent<InfoDialogWindow>();
		}

		[Fact]
		public void QuitDialogOpensThroughWindowServiceAndItsButtonQuits()
		{
			var dialog = ArrangeDialog("blue-button", "orange-button", "x-button");
			var controller = new HardwareInputContoller();

			controller.CloseApp();
			EngineLoop.RunFrame();

			Assert.Same(dialog, WindowService.InfoDialogWindow);
			Assert.True(dialog.Visible);
			Assert.Equal("Quit", dialog.transform.Find("title-text").GetComponent<Text>().text);
			Assert.True(dialog._.BlueButton.GameObject.activeSelf);
			Assert.False(dialog._.OrangeButton.GameObject.activeSelf);
			Assert.True(dialog._.xButton.GameObject.activeSelf);

			var blue = dialog.transform.Find("blue-button").gameObject;
			TestGame.Tap(blue);
			// Thirty frames give the tap's quit request and the dialog's hiding time to finish
			// before the checks.
			for (int i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.True(EngineLoop.QuitRequested);
			Assert.False(dialog.Visible);
			controller.Dispose();
		}

		/// <summary>
		/// The back key closes the dialog drawn on top: the later one in the canvas, here one level
		/// deeper than the canvas's children.
		/// </summary>
		[Fact]
		public void BackKeyClosesTheTopmostOfTwoOpenDialogs()
		{
			var canvas = new GameObject("canvas", typeof(RectTransform)).AddComponent<Canvas>();
			var lower = ArrangeDialog("blue-button", "orange-button", "x-button");
			var upper = ArrangeDialog("blue-button", "orange-button", "x-button");
			// Each dialog sits under its own child of the canvas, so which one is drawn on top
			// follows the order of layer-a and layer-b, one level above the dialogs.
			lower.transform.SetParent(Child(canvas.gameObject, "layer-a").transform);
			upper.transform.SetParent(Child(canvas.gameObject, "layer-b").transform);
			foreach (var dialog in new[] { lower, upper })
				dialog.SetButton(ButtonType.Close).Open();
			EngineLoop.RunFrame();
			var controller = new HardwareInputContoller();

			// True means a window was closed; only upper, the later one in the canvas, should end
			// up hidden.
			Assert.True(controller.TryPopWindow());
			for (int i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.True(lower.Visible);
			Assert.False(upper.Visible);
			controller.Dispose();
		}

		[Fact]
		public void DialogWithoutItsCloseButtonFailsToOpenNamingTheMissingLink()
		{
			ArrangeDialog("blue-button", "orange-button");
			var controller = new HardwareInputContoller();

			// The missing x-button makes the throw surface from CloseApp itself, and its message
			// names the missing child.
			var error = Assert.Throws<KeyNotFoundException>(() => controller.CloseApp());

			Assert.Contains("x-button", error.Message);
			controller.Dispose();
		}

		[Fact]
		public void QueuedWindowThatFailsToOpenDoesNotHoldBackTheNext()
		{
			ArrangeDialog("blue-button", "orange-button");
			var controller = new HardwareInputContoller();
			var queue = WindowSystem.Mono.Queue;
			// What an earlier test queued never ends.
			while (queue.Count > 0)
				queue.Dequeue();
			var opened = false;
			// This entry's CloseApp throws, since its dialog lacks x-button, and it never calls
			// Complete; the second entry only records that it ran and completes.
			queue.Enqueue(new GameQueueObject { Priority = 0, Func = x => controller.CloseApp() });
			queue.Enqueue(new GameQueueObject { Priority = 1, Func = x => { opened = true; x.Complete(); } });

			// Four updates give the queue the chance to drop the failed entry and start the next.
			for (int i = 0; i < 4; i++)
				WindowSystem.Mono.OnUpdate();

			Assert.True(opened);
			// Emptying the queue again leaves nothing for a later test to wait on.
			while (queue.Count > 0)
				queue.Dequeue();
			controller.Dispose();
		}

		/// <summary>
		/// A pan over a listener, as the event system hands it on: ten drags of five pixels, then
		/// the release, and a tap only while the press is still eligible for one.
		/// </summary>
		[Fact]
		public void PanOfFiftyPixelsOverAListenerIsNoTap()
		{
			var target = new GameObject("city-back", typeof(RectTransform));
			var taps = 0;
			uGUIEventListener.Get(target).AddEvent(EventTriggerType.PointerClick, x => taps++);
			// One pointer object is reused for every event, so a handler that clears
			// eligibleForClick during the drags decides whether the click below is sent; ten drags
			// of 5 pixels make 50 pixels in all.
			var pointer = new PointerEventData(EventSystem.current) { eligibleForClick = true, delta = new Vector2(5f, 0f) };

			ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
			for (int i = 0; i < 10; i++)
				ExecuteEvents.Execute(target, pointer, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
			// Mirrors the event system, which sends a click only while the press is still eligible
			// for one.
			if (pointer.eligibleForClick)
				ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);

			Assert.Equal(0, taps);
		}

		/// <summary>
		/// A drag over a world market tile, as the event system hands it on, reaches the list that
		/// holds the tile.
		/// </summary>
		[Fact]
		public void DragOverAWorldMarketTileScrollsItsList()
		{
			var list = new GameObject("items-data-group", typeof(RectTransform));
			var drags = 0;
			// The listener sits on the list, the tile's parent; a count of 1 shows that the tile
			// passed its drag up to the list.
			uGUIEventListener.Get(list).AddEvent(EventTriggerType.Drag, x => drags++);
			var tile = Child(list, "item");
			tile.AddComponent<RectTransform>();
			tile.AddComponent<WorldMarketItemView>().Initialize();
			var pointer = new PointerEventData(EventSystem.current) { delta = new Vector2(0f, 5f) };

			ExecuteEvents.Execute(tile, pointer, ExecuteEvents.dragHandler);

			Assert.Equal(1, drags);
		}

		/// <summary>
		/// A button's command with its guard set after it was made, run as a click runs it.
		/// </summary>
		[Fact]
		public void ButtonCommandRunsOnlyWhileItsGuardAllows()
		{
			var runs = 0;
			var allowed = false;
			var command = Command.Create(() => runs++);
			// The guard is set after creation: the first TryExecute finds it false and must not
			// run the action, the second finds it true and runs it once.
			command.SetCanExecute(() => allowed);

			command.TryExecute();
			allowed = true;
			command.TryExecute();

			Assert.Equal(1, runs);
		}

		/// <summary>
		/// Records each subscribe as "on" and each unsubscribe as "off" in the subject list itself,
		/// so a test can read which calls each subject received.
		/// </summary>
		private sealed class ListLogic : Logic<List<string>>
		{
			protected override void Subscribe(List<string> obj) { obj.Add("on"); }
			protected override void Unsubsctibe(List<string> obj) { obj.Add("off"); }
		}

		[Fact]
		public void WindowLogicLeavesItsOldSubjectAndListensToTheNew()
		{
			var first = new List<string>();
			var second = new List<string>();
			// Setting Subject in the initializer subscribes to first; replacing it adds "off" to
			// first and "on" to second.
			var logic = new ListLogic { Subject = first };

			logic.Subject = second;

			Assert.Equal(new[] { "on", "off" }, first);
			Assert.Equal(new[] { "on" }, second);
		}
	}
}
