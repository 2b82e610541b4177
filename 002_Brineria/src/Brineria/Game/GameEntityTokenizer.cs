/*
 * Writes the entity's ID as item_id, and writes item_name only when the entity's object implements
 * IHaveName; otherwise no name token is set.
 */
using Brineria.MVCS.Routing;
using Brineria.Game.Routing;

namespace Brineria.Game
{
    public class GameEntityTokenizer : Tokenizer<GameEntity>
    {
        public override void Tokenize(ITokenizationContext context, GameEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.ITEM_ID] = value.ID;

            var item = value.AsObject() as IHaveName;
            if (item == null)
                return;

            tokens[GameTokens.ITEM_NAME] = item.Name;
        }
    }
}
