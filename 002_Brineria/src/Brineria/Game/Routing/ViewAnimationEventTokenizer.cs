/*
 * Writes an animation event's event type and animation type, plus a view type and view name
 * resolved from the event's view object.
 */
using Brineria.Game.AI.Runtime;
using Brineria.MVCS.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class ViewAnimationEventTokenizer : Tokenizer<ViewAnimationEvent>
    {
        public override void Tokenize(ITokenizationContext context, ViewAnimationEvent value, IRouteValues tokens)
        {
            tokens[GameTokens.EVENT_TYPE] = value.eventType;
            tokens[GameTokens.ANIMATION_TYPE] = value.animationType;
            tokens[GameTokens.VIEW_TYPE] = ResolveViewType(value.view, out string viewName);
            tokens[GameTokens.VIEW_NAME] = viewName;
        }

        /// <summary>
        /// Only an NpcComponent whose runtime NPC is a RuntimePet resolves, giving animal and the
        /// pet model's lowercased name. Any other view, including null and non-pet NPCs, gives
        /// unknown_type and unknown_name.
        /// </summary>
        public static string ResolveViewType(object view, out string viewName)
        {
            if (view is NpcComponent)
            {
                var npcV = view as NpcComponent;
                var npcM = npcV.runtimeNpc;

                if (npcM is RuntimePet)
                {
                    var petM = npcM as RuntimePet;
                    viewName = petM.model.Name.ToLowerCase();
                    return "animal";
                }
            }

            viewName = "unknown_name";
            return "unknown_type";
        }
    }
}
