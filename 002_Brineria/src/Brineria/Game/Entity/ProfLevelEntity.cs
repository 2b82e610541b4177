/*
 * Plain data record for one profession level: its id, level, xp, dialog id and rewards.
 */
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Entity
{
    public class ProfLevelEntity{
        public int id;
        public int level;
        public int xp;
        public int dialogId;
        public DynamicArray<GameEntityTransfer> rewards;
    }
}
