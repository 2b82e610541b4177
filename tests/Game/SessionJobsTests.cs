using System;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.AgeVerify;
using Brineria.MVCS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class SessionJobsTests : IDisposable
	{
		public void Dispose()
		{
			TestGame.Unload();
			CachedWindows.Forget();
		}

		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				ageVerifyUI = null;
			}
		}

		private static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform);
			foreach (var type in components)
				child.AddComponent(type);
			return child;
		}

		/// <summary>
		/// The age gate as its prefab holds it: texts and a keypad of twelve keys, kept over the
		/// city scene's load and hidden after its Start.
		/// </summary>
		private static AgeVerifyUI ArrangeAgeGate()
		{
			var root = new GameObject("age-verify", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			foreach (var name in new[] { "title-text", "license-text", "value-text" })
				Child(root, name, typeof(Text));
			var keys = Child(root, "keys");
			for (int i = 0; i < 12; i++)
				Child(Child(keys, "key" + i, typeof(Button), typeof(AgeVerifyKeyView)), "value", typeof(Text));
			var window = root.AddComponent<AgeVerifyUI>();
			EngineLoop.RunFrame();
			window.Visible = false;
			return window;
		}

		private static void Press(AgeVerifyUI window, string keys)
		{
			foreach (var key in keys)
			{
				var view = Array.Find(window.GetComponentsInChildren<AgeVerifyKeyView>(true), v => v.Data == (AgeVerifyKey)key);
				ExecuteEvents.Execute(view.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			}
			EngineLoop.RunFrame();
		}

		[Fact]
		public void AgeGateRefusesAnAgeUnderTheLimitAndPassesAnAllowedOne()
		{
			var player = TestGame.Load();
			var window = ArrangeAgeGate();
			int verified = 0;
			Context.Game.Tie(DateOfBirthEvent.VERIFY_SUCCESS, () => verified++);

			DateOfBirthEvent.INITIALIZE.Emit();
			EngineLoop.RunFrame();
			Assert.True(window.Visible);

			Press(window, "12O");
			Assert.True(window.Visible);
			Assert.Equal(0, verified);
			Assert.Null(player.Profile.birthDay);

			Press(window, "XX30O");
			Assert.Equal(1, verified);
			Assert.Equal(30, player.Profile.Years);
			// The gate closes through its hiding animation.
			EngineLoop.RunFrames(30);
			Assert.False(window.Visible);
		}
	}
}
