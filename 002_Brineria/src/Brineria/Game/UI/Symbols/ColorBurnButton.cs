/*
 * A button whose extra behaviours (image effect, colour burn, blink, blink autoplay) are flags
 * packed into one bitfield. Setting a flag to true sets up its component right away, and
 * Initialize sets up all flags in turn.
 */
namespace Brineria.Game.UI.Symbols
{
	using UnityEngine.Assertions;
	using BRARIMEX.Utility;
	using UG = UnityEngine;
	using Brineria.Game.UI.uGUI;
	using Brineria.Motion;

	public class ColorBurnButton : ButtonLinks
	{

		/// <summary>
		/// Bits 0 and 2 read directly, while bits 1 and 3 are stored inverted. So with all four
		/// bits clear, colour burn and blink autoplay are on, and image effect and blink are off.
		/// </summary>
		protected BRARIMEX.Bit8 options;

		public bool RequireImageEffect
		{
			get { return this.options[0]; }
			set
			{
				this.options[0] = value;
				if (value) this.InitializeImageEffect();
			}
		}

		public bool RequireColorBurn
		{
			get { return this.options[1] == false; }
			set
			{
				this.options[1] = value == false;
				// Turning colour burn off disables the colour motion instead of removing it.
				if (value) this.InitializeColorBurn();
				else this.ColorMotion.TryEnable(false);
			}
		}

		public bool RequireColorBlink
		{
			get { return this.options[2]; }
			set
			{
				this.options[2] = value;
				if (value) this.InitializeColorBlink();
			}
		}

		public bool AutoPlayBlink
		{
			get { return this.options[3] == false; }
			set
			{
				this.options[3] = value == false;
				// Turning autoplay on also forces colour burn on. The blink is then set up only if
				// RequireColorBlink is already set.
				if (value == false) return;

				this.RequireColorBurn = true;
				this.InitializeColorBlink();
			}
		}

		public uGUIColorBurnMotion ColorMotion
		{
			get { return this.RequireComponent<uGUIColorBurnMotion>("COLOR-MOTION"); }
		}

		public UG.UI.Toggle Toggle
		{
			get { return this.GetComponentByObject<UG.UI.Toggle>("TOGGLE"); }
		}

		public override void Initialize()
		{
			base.Initialize();
			// Colour burn is set up before the blink, which configures the ColorMotion that the
			// burn setup relies on.
			this.InitializeColorBurn();
			this.InitializeColorBlink();
			this.InitializeImageEffect();
		}

		// MARK: - Initialization

		private void InitializeImageEffect()
		{
			if (this.RequireImageEffect == true)
			{
				var effect = this.RequireComponent<uGUIMaterialImageEffect>("IMAGE-EFFECT");
				// Desaturates the image to 0.2.
				if (effect != null) effect.Saturation = 0.2f;
			}
		}

		private void InitializeColorBurn()
		{
			if (this.RequireColorBurn == true)
			{
				UICreationTools.SetupButtonWithColorBurn(this.GameObject, isActive: true);
			}
		}

		private void InitializeColorBlink()
		{
			if (this.RequireColorBlink == true)
			{
				UICreationTools.SetupColorBurnBlink(this.ColorMotion, this.AutoPlayBlink);
			}
		}
	}
}
