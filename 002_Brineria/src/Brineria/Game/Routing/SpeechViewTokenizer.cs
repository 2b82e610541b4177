/*
 * Tokenizes a speech view by first handing its dialog to the context, then adding the speech id on
 * top.
 */
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.MVCS.Routing;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class SpeechViewTokenizer : Tokenizer<SpeechView>
    {
        public override void Tokenize(ITokenizationContext context, SpeechView value, IRouteValues tokens)
        {
            context.Tokenize(value.dialog, tokens);
            tokens[GameTokens.SPEECH_ID] = value.speechID;
        }
    }
}
