using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing.CameraEvent
{
	/// <summary>
	/// Writes what the camera went to show as the name token.
	/// </summary>
	public class CameraEventTokenizer : Tokenizer<Brineria.Game.CameraEvent>
	{
		public override void Tokenize(ITokenizationContext context, Brineria.Game.CameraEvent value, IRouteValues tokens)
		{
			tokens[GameTokens.NAME] = value.name;
		}
	}
}
