/*
 * An animated button that always turns on the image effect after initializing.
 */
namespace Brineria.Game.UI.Symbols
{
	public class AnimatedButtonWithEffect : AnimatedButton
	{
		public override void Initialize()
		{
			base.Initialize();
			this.RequireImageEffect = true;
		}
	}
}
