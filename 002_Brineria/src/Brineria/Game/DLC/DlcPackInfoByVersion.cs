/*
 * Orders DLC pack infos by unixTime, ascending. A null x compares as smaller; otherwise a null y
 * compares as larger.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brineria.Game.DLC
{
    public class DlcPackInfoByVersion : IComparer<DlcPackInfo>
    {
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static readonly DlcPackInfoByVersion Default = new DlcPackInfoByVersion();

        public int Compare(DlcPackInfo x, DlcPackInfo y)
        {
            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }

            if (x.unixTime > y.unixTime)
            {
                return 1;
            }

            if (x.unixTime < y.unixTime)
            {
                return -1;
            }

            return 0;
        }
    }

}
