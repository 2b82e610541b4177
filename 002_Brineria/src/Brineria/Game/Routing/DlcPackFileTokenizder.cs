/*
 * Writes only the packs file's base URL, under the config_base_url key.
 */
using Brineria.Game.DLC;
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class DlcPackFileTokenizder : Tokenizer<DlcPacksFile>
    {
        public override void Tokenize(ITokenizationContext context, DlcPacksFile value, IRouteValues tokens)
        {
            tokens[GameTokens.CONFIG_BASE_URL] = value.baseUrl;
        }
    }
}
