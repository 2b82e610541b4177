using Brineria.Datapack.Definition;
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing.CameraEvent
{
	/// <summary>
	/// Writes the cutscene's name as the name token.
	/// </summary>
	public class CinematicEventTokenizer : Tokenizer<CinematicEvent>
	{
		public override void Tokenize(ITokenizationContext context, CinematicEvent value, IRouteValues tokens)
		{
			tokens[GameTokens.NAME] = value.name;
		}
	}
}
