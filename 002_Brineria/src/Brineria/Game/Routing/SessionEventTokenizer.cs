/*
 * Copies a scene view event's views and scene into the route tokens under the views and scene
 * keys.
 */
using Brineria.MVCS.Routing;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class SessionEventTokenizer : Tokenizer<SceneViewEvent>
    {
        public override void Tokenize(ITokenizationContext context, SceneViewEvent value, IRouteValues tokens)
        {
            tokens[GameTokens.VIEWS] = value.views;
            tokens[GameTokens.SCENE] = value.scene;
        }
    }
}
