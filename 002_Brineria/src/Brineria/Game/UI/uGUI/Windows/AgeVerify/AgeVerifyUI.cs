using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.AgeVerify
{
	/// <summary>
	/// Age gate: the player types an age of up to two digits on the keypad; X takes back the last
	/// digit and OK submits the age for verification.
	/// </summary>
	public class AgeVerifyUI : uGUIWindow
	{
		/// <summary>
		/// The keypad's keys in the order of its buttons.
		/// </summary>
		protected static readonly AgeVerifyKey[] keypad =
		{
			AgeVerifyKey.N1, AgeVerifyKey.N2, AgeVerifyKey.N3,
			AgeVerifyKey.N4, AgeVerifyKey.N5, AgeVerifyKey.N6,
			AgeVerifyKey.N7, AgeVerifyKey.N8, AgeVerifyKey.N9,
			AgeVerifyKey.X, AgeVerifyKey.N0, AgeVerifyKey.OK,
		};

		protected const int MaxDigits = 2;

		public class Links : UILinksStore
		{
			public IUIText Title { get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); } }
			public IUIText License { get { return RequireCacheByObject<IUIText>("license-text", UIFactory.GetTextFunc); } }
			public IUIText Value { get { return RequireCacheByObject<IUIText>("value-text", UIFactory.GetTextFunc); } }
			public GameObject Keys { get { return RequireContainer("keys"); } }
		}

		public readonly Links @_ = new Links();

		protected AgeVerifyKeyView[] keys;
		protected string input = string.Empty;

		public string Input
		{
			get { return input; }
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);

			keys = @_.Keys.GetComponentsInChildren<AgeVerifyKeyView>(true);
			for (int i = 0; i < keys.Length && i < keypad.Length; i++)
			{
				var view = keys[i];
				view.Initialize();
				view.SetData(keypad[i]);
				view.InitDisableStates();
				view._.SubscribeClick(() => Press(view.Data));
			}
		}

		protected override void OnRepaintStatic()
		{
			base.OnRepaintStatic();

			@_.Title.SetText(TextService.AgeGate.Title);
			@_.License.SetText(TextService.AgeGate.License);
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			@_.Value.SetText(input);

			for (int i = 0; i < keys.Length; i++)
			{
				var key = keys[i].Data;
				var enabled = key == AgeVerifyKey.OK || key == AgeVerifyKey.X ? input.Length > 0 : input.Length < MaxDigits;
				keys[i].SetEnableState(enabled);
			}
		}

		protected override void OnEnable()
		{
			input = string.Empty;
			base.OnEnable();
		}

		/// <summary>
		/// Digits beyond the second are ignored, as is OK with nothing typed.
		/// </summary>
		public void Press(AgeVerifyKey key)
		{
			switch (key)
			{
				case AgeVerifyKey.X:
					if (input.Length > 0)
					{
						input = input.Substring(0, input.Length - 1);
					}

					break;

				case AgeVerifyKey.OK:
					if (input.Length > 0)
					{
						DateOfBirthEvent.SUBMIT.Emit(new DateOfBirthForm { years = int.Parse(input) });
					}

					break;

				default:
					if (input.Length < MaxDigits)
					{
						input += (char)key;
					}

					break;
			}

			SetDirty();
		}
	}
}
