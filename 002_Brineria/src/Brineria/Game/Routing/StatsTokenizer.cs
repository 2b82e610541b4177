/*
 * Copies every entry of a stats object's session pack, then of its persistent pack, into the
 * tokens, keyed by each pack key's name.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class StatsTokenizer : Tokenizer<IStats>
    {
        public override void Tokenize(ITokenizationContext context, IStats value, IRouteValues tokens)
        {
            // Persistent entries are written after session ones, so for a key name both packs
            // share, the persistent write comes last.
            CopyPackToTokens(value.Session(false), tokens);
            CopyPackToTokens(value.Persistent(false), tokens);
        }

        private static void CopyPackToTokens(IPackObject pack, IRouteValues tokens)
        {
            if (pack == null) { return; }

            int count = pack.Count;
            if (count < 1) { return; }

            foreach (PackKey key in pack.Keys)
            {
                tokens[key.name] = pack[key];
            }
        }
    }
}
