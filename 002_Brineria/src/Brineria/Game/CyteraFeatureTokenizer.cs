/*
 * Adds the player's progress toward the next level as a percentage in the TYPE token, on top of
 * the base defaults.
 */
using Brineria.MVCS;
using Brineria.MVCS.Routing;

namespace Brineria.Game
{
    public class CyteraFeatureTokenizer : CyteraTokenizer
    {
        protected override void TokenizeDefaults(IRouteValues tokens)
        {
            base.TokenizeDefaults(tokens);
            if (game == null)
            {
                return;
            }
            var player = game.Player;
            if (player == null)
            {
                return;
            }
            // For example, XP 250 with next-level XP 1000 gives 25, formatted "25.0" with the
            // current culture's separators. A non-positive next-level XP gives "0.0".
            var result = GetLevelProgress(player) * 100f;
            tokens[CyteraTokens.TYPE] = result.ToString("N1");
        }

        private float GetLevelProgress(Player player)
        {
            int nextLevelXP = player.GetNextLevelXP();
            if (nextLevelXP <= 0)
            {
                return 0;
            }
            return player.XP / (float)nextLevelXP;
        }
    }
}
