/*
 * Keeps a growing pool of buttons parallel to a locale list. SetData clones the template until
 * there are enough buttons, copies the values, then labels the first values.Count buttons and
 * hides the rest. Each button's click is bound to its index, and Select looks that index up in the
 * current list.
 */
using System.Collections.Generic;
using Brineria.Game.Commands;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.Settings
{
	/// <summary>
	/// Lists the locales as buttons made from the first button under "items", marking the current
	/// one; picking a locale sends a SwitchLanguageEvent on this view's dispatcher and hides the
	/// popup.
	/// </summary>
	public class LanguagePopup : View
	{
		public class Links : UILinksStore
		{
			public GameObject Items { get { return RequireContainer("items"); } }
		}

		public readonly Links @_ = new Links();

		protected readonly List<AnimatedButton> buttons = new List<AnimatedButton>();
		protected readonly List<string> locales = new List<string>();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(@_, gameObject);
		}

		public void SetData(IList<string> values, string current)
		{
			Initialize();

			var container = @_.Items.transform;
			// Without a template child there is nothing to build, so the popup is left unchanged.
			if (container.childCount == 0)
			{
				return;
			}

			var template = container.GetChild(0).gameObject;
			while (buttons.Count < values.Count)
			{
				var index = buttons.Count;
				// The template itself serves as button 0 and the rest are clones, so no unused
				// template is left in the list.
				var buttonObject = index == 0 ? template : Instantiate(template, container, false);
				var button = new AnimatedButton();
				UILinks.InitLinks(button, buttonObject);
				button.SubscribeClick(() => Select(index));
				buttons.Add(button);
			}

			locales.Clear();
			locales.AddRange(values);

			for (int i = 0; i < buttons.Count; i++)
			{
				var button = buttons[i];
				// With five buttons from an earlier call and three locales now, buttons 3 and 4
				// are hidden, not destroyed.
				var shown = i < locales.Count;
				button.GameObject.SetActive(shown);
				if (!shown)
				{
					continue;
				}

				button.Label.SetText(locales[i]);
				var selected = button["selected"];
				if (selected != null)
				{
					selected.SetActive(locales[i] == current);
				}
			}
		}

		protected void Select(int index)
		{
			// Ignores an index past the current list, such as one from a button kept after a
			// longer earlier list.
			if (index >= locales.Count)
			{
				return;
			}

			Dispatcher.Emit(new SwitchLanguageEvent { languageId = locales[index] });
			SetVisible(false);
		}
	}
}
