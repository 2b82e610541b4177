/*
 * Describes a view for routing: its game object, a slash-separated path of transform names from
 * its enclosing UI window down to itself, and a coarse type name.
 */
using Brineria.UI;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS.Routing;
using Brineria.UI.uGUI;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    public class ViewTokenizer : Tokenizer<IView>
    {
        public override void Tokenize(ITokenizationContext context, IView value, IRouteValues tokens)
        {
            var gameObject = value.GetGameObject();
            // A view with no game object adds no tokens at all.
            if (gameObject == null) { return; }

            tokens.Set(Routing.GameTokens.GAME_OBJECT, PackValue.Object(gameObject), true);

            Component root = UnityTools.GetComponentInParent(gameObject.transform, typeof(IUIWindow), true);
            Transform rootTransform = root != null ? root.transform : null;

            DynamicArray<object> path = DynamicArray<object>.Lazy.Get();
            Transform currentNode = gameObject.transform;

            // Walks upward collecting transforms and stops after adding the window root, or at the
            // top of the hierarchy when no window was found.
            while (currentNode)
            {
                path.Add(currentNode);

                if (currentNode == rootTransform) { break; }

                currentNode = currentNode.parent;
            }

            using (MemoryWriter writer = MemoryWriter.Get())
            {
                // Names are written from the last collected node back to the first; for BuyButton
                // under Shop, a window under Canvas, the path is Shop/BuyButton.
                for (int i = path.size - 1; i >= 0; --i)
                {
                    currentNode = path.array[i] as Transform;

                    writer.Write(currentNode.name);

                    if (i > 0) { writer.Write('/'); }
                }

                tokens[Routing.GameTokens.PATH] = writer.AsText();
            }

            tokens["type"] = ResolveViewType(value);
        }

        /// <summary>
        /// The checks run in order, so a view that is both a ButtonLinks and a window reports
        /// button.
        /// </summary>
        public static string ResolveViewType(IView view)
        {
            if (view is ButtonLinks) { return "button"; }

            if (view is IUIWindow) { return "window"; }

            if (view is uGUIElement) { return "other"; }

            return "view";
        }
    }
}
