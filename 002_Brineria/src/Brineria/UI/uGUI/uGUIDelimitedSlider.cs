/*
 * Slider that draws evenly spaced delimiter marks, one per whole-number step. Separators are
 * children of the separator layout group. CloneDiscrete clones the first separator until there are
 * as many as GetRequireCount asks for, and each clone is added to the list and marks the view
 * dirty. On repaint, which value changes also trigger, it keeps the value off excluded ends, shows
 * only the needed separators and sets spacing and padding so the marks line up with value steps
 * along the slider's axis.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Engine;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
	public class uGUIDelimitedSlider : uGUIElement
	{
		public class Linker : UILinksStore
		{
			public Slider Slider => GetComponentByObject<Slider>("SLIDER");
			
			public RectTransform Back => GetComponentByObject<RectTransform>("BACKGROUND");
			
			public RectTransform SeparatorRect => GetComponentByObject<RectTransform>("SEPARATOR_LAYOUT");
			public HorizontalOrVerticalLayoutGroup SeparatorLayout => GetComponent<HorizontalOrVerticalLayoutGroup>("SEPARATOR_LAYOUT_GROUP", "SEPARATOR_LAYOUT");
		}

		public bool excludeMin;
		
		public bool excludeMax;

		public bool displayMinDelimiter;
		
		public bool displayMaxDelimiter;
		
		public bool halfCellOffset;
		
		protected CloneDiscrete cloneAsync;
		
		protected List<RectTransform> separators;

		public readonly Linker _ = new Linker();

		protected override void Awake()
		{
			base.Awake();

			if(separators == null) separators = new List<RectTransform>();
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			UILinks.InitLinks(_, gameObject);
			
			cloneAsync = new CloneDiscrete
			{
				Count = LiveValue.Create(GetCount),
				MaxCount = LiveValue.Create(GetRequireCount),
				Source = new UnityCloneableLive(GetSource)
			};
			
			cloneAsync.OnCreate += OnCreateClone;

			if(_.SeparatorLayout)
			{
				if(separators == null) separators = new List<RectTransform>();
				
				_.SeparatorLayout.GetComponentsInChildren(true, separators);
				// GetComponentsInChildren includes the layout object itself, so its own
				// RectTransform is removed to leave only separators.
				separators.Remove(_.SeparatorLayout.GetComponent<RectTransform>());
			}

			if(_.Slider)
			{
				_.Slider.onValueChanged.AddListener(OnValueChanged);
				// Marks the view dirty once so the first repaint lays everything out.
				OnValueChanged(_.Slider.value);
			}
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			var slider = _.Slider;
			
			if(slider == null) return;

			
			if(slider.wholeNumbers)
			{
				// Example: with range 0..5 and excludeMin, a value of 0 is moved to 1; excludeMax
				// moves 5 to 4.
				if(excludeMin && _.Slider.value <= _.Slider.minValue) _.Slider.value = _.Slider.minValue + 1;
				if(excludeMax && _.Slider.value >= _.Slider.maxValue) _.Slider.value = _.Slider.maxValue - 1;
			}

			switch (_.Slider.direction)
			{
				case Slider.Direction.RightToLeft:
				case Slider.Direction.LeftToRight:
					UpdateLayout(0);
					break;
				
				case Slider.Direction.TopToBottom:
				case Slider.Direction.BottomToTop:
					UpdateLayout(1);
					break;
			}
		}

		protected void UpdateLayout(int axis)
		{
			var backSize = _.Slider.maxValue - _.Slider.minValue;
				
			// The loop below clones separators until CloneDiscrete is done, and then only the
			// first requireCount of them stay active.
			var requireCount = GetRequireCount();

			while (!cloneAsync.IsDone) cloneAsync.CreateClone();

			for (var i = 0; i < separators.Count; i++)
			{
				var ins = separators[i];
				
				ins.TrySetActive(i < requireCount);
			}
				
			var aw = _.SeparatorRect.GetLocalSize()[axis];
			// Example: a layout 200 wide with range 0..5 gives a step of 40; with separators 4
			// wide, the spacing is 36 and the padding is 36 truncated to an int.
			var step = aw / backSize;
			var elWidth = separators.GetByIndex(0).GetLocalSize()[axis];
				
			var calculatedSpacing = step - elWidth;
			var calculatedPading = (int)calculatedSpacing;

			// A mark at the minimum sits at the start, so padding is dropped.
			if(displayMinDelimiter) calculatedPading = 0;
				
			if(_.SeparatorLayout)
			{
				var el = separators.GetByIndex(0);
				if(el)
				{
					_.SeparatorLayout.spacing = calculatedSpacing;

					var pading = _.SeparatorLayout.padding;
					switch (axis)
					{
						case 0: 
							pading.left = calculatedPading;
							break;
						case 1: 
							pading.top = calculatedPading;
							break;
					}

					_.SeparatorLayout.padding = pading;
				}
			}
			
			if(halfCellOffset && _.Slider.handleRect)
			{
				var vec = _.Slider.handleRect.anchoredPosition;
				
				// halfCellOffset shifts the handle back by half a step, e.g. -20 for a step of 40.
				vec[axis] = -(step / 2);
				
				_.Slider.handleRect.anchoredPosition = vec;
			}
		}

		private int GetCount()
		{
			return separators.Count;
		}

		private int GetRequireCount()
		{
			var s = _.Slider;
			if(s == null || !s.wholeNumbers) return 0;

			// Example: range 0..5 needs 4 inner marks, plus one for each displayed end;
			// non-whole-number sliders need none.
			var prepared = (int)(s.maxValue - s.minValue - 1);
			if(displayMinDelimiter) prepared++;
			if(displayMaxDelimiter) prepared++;
			
			return prepared;
		}

		private Object GetSource()
		{
			return separators.GetByIndex(0);
		}
		
		private void OnCreateClone(CloneDiscrete creator, object clone)
		{
			separators.Add(clone as RectTransform);
			
			SetDirty();
		}

		private void OnValueChanged(float value)
		{
			SetDirty();
		}
	}
}
