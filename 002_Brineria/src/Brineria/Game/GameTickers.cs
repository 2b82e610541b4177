/*
 * Builds one Ticker with Ticker.Create(1f) on the first EverySecond read and returns that same
 * instance after that.
 */
using BRARIMEX;

namespace Brineria.Game
{
    public static class GameTickers
    {
        static Ticker _everySecond;

        public static Ticker EverySecond
        {
            get { return _everySecond ?? (_everySecond = Ticker.Create(1f)); }
        }
    }
}
