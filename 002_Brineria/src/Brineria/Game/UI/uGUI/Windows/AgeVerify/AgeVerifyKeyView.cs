/*
 * Renders one key of the age check keypad on an AnimatedButton, showing its label and switching
 * between normal and disabled color styles.
 */
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.AgeVerify
{
	using BRARIMEX;

	public class AgeVerifyKeyView : ItemRenderer<AgeVerifyKey>
	{
		public readonly AnimatedButton _ = new AnimatedButton();

		protected override void OnInitialize()
		{
			_.InitLinks(gameObject);
			base.OnInitialize();
		}

		public override void SetData(AgeVerifyKey value)
		{
			base.SetData(value);

			_.Value.SetText(GetDisplayText(value));
		}

		protected string GetDisplayText(AgeVerifyKey value)
		{
			// Digit keys show their underlying numeric value cast to a single char, and other keys
			// show the enum name; base.SetData sets Data first, so it matches value here.
			if(Data >= AgeVerifyKey.N0 && Data <= AgeVerifyKey.N9)
				return new string((char)value, 1);

			return value.ToString();
		}

		public void InitDisableStates()
		{
			_.RequireImageEffect = true;
			_.RequireColorBurn = true;
		}

		public void SetEnableState(bool isEnabled)
		{
			_.Style.SetState(isEnabled ? ColorState.NORMAL : ColorState.DISABLED);
		}
	}
}
