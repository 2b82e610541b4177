using System;

namespace Brineria.Game
{
    [Serializable]
    public class MissionEntity
    {
        [UnityEngine.SerializeField]
        protected int moneyEarn;
        [UnityEngine.SerializeField]
        protected int xpEarn;
        [UnityEngine.SerializeField]
        protected int time;
        [UnityEngine.SerializeField]
        protected int moneyPrice;
        public int level;

        public int MoneyEarn
        {
            get { return moneyEarn; }
            set { moneyEarn = value; }
        }

        public int XpEarn
        {
            get { return xpEarn; }
            set { xpEarn = value; }
        }

        public int Time
        {
            get { return time; }
            set { time = value; }
        }

        public int MoneyPrice
        {
            get { return moneyPrice; }
            set { moneyPrice = value; }
        }

        /// <summary>
        /// Not serialized, unlike the fields above, so it has to be set at runtime.
        /// </summary>
        public int CoinsPrice { get; set; }

        /// <summary>
        /// Время жизни доступной миссии
        /// </summary>
        public int expire;
        /// <summary>
        /// Очки саги
        /// </summary>
        public int costXp;
        /// <summary>
        /// Кол-во получаемых очков популярности за выполнение миссии
        /// </summary>
        public int rewardPop;
        /// <summary>
        /// Кол-во получаемых кокосовых орехов за выполнение миссии
        /// </summary>
        public int rewardCb;
    }
}
