/*
 * Copies the pack's descriptive fields into the route tokens, one pack_ key for each field.
 */
using Brineria.Game.DLC;
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class DlcPackInfoTokenizer : Tokenizer<DlcPackInfo>
    {
        public override void Tokenize(ITokenizationContext context, DlcPackInfo value, IRouteValues tokens)
        {
            tokens[GameTokens.PACK_NAME] = value.name;
            tokens[GameTokens.PACK_SIZE] = value.size;
            tokens[GameTokens.PACK_TYPE] = value.packType;
            tokens[GameTokens.PACK_LEVEL] = value.level;
            // versionLimit is stored as its ToString() text, while the other fields are assigned
            // as they are.
            tokens[GameTokens.PACK_VERSION] = value.versionLimit.ToString();
            tokens[GameTokens.PACK_PLATFORM] = value.platform;
            tokens[GameTokens.PACK_FILENAME] = value.Filename;
            tokens[GameTokens.PACK_UNIX_TIME] = value.unixTime;
            tokens[GameTokens.PACK_USER_GROUP] = value.userGroup;
        }
    }
}
