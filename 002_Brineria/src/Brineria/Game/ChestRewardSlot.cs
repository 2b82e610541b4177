using BRARIMEX.Collections;

namespace Brineria.Game
{
    //--->> 数据结构 <<---//
    internal struct ChestRewardSlot
    {
        /// <summary>
        /// 所属物品
        /// </summary>
        public DynamicArray<ChestRewardItem> items;
    }
}
