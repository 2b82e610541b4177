/*
 * A generated trader's display name and level, printed readably by ToString.
 */
using System;

namespace Brineria.Game.Trades
{
    public class PlayerInfo
    {
        public string name;
        public int level;

        public override string ToString()
        {
            return String.Format("PlayerInfo: {0} lvl:{1}", name, level);
        }
    }
}
