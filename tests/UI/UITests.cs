using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Brineria.Tests.UI
{
	[Collection("Engine")]
	public class UITests
	{
		public UITests()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void ButtonClickRunsListenersAndToggleGroupKeepsOneOn()
		{
			var button = new GameObject("button").AddComponent<Button>();
			var clicks = 0;
			button.onClick.AddListener(() => clicks++);
			var click = new PointerEventData(null);
			Assert.True(ExecuteEvents.Execute(button.gameObject, click, ExecuteEvents.pointerClickHandler));
			Assert.Equal(1, clicks);

			button.interactable = false;
			ExecuteEvents.Execute(button.gameObject, click, ExecuteEvents.pointerClickHandler);
			Assert.Equal(1, clicks);

			var group = new GameObject("tools").AddComponent<ToggleGroup>();
			var road = new GameObject("road").AddComponent<Toggle>();
			var destroy = new GameObject("destroy").AddComponent<Toggle>();
			road.transform.SetParent(group.transform);
			destroy.transform.SetParent(group.transform);
			road.group = destroy.GetComponentInParent<ToggleGroup>();
			destroy.group = group;
			var roadStates = new List<bool>();
			road.onValueChanged.AddListener(roadStates.Add);

			road.isOn = true;
			ExecuteEvents.Execute(destroy.gameObject, click, ExecuteEvents.pointerClickHandler);

			Assert.True(destroy.isOn);
			Assert.False(road.isOn);
			Assert.Equal(new[] { true, false }, roadStates);
		}
	}
}
