/*
 * Orders PlayerBuildingModule instances by ascending IndexID; Default is one shared instance to
 * pass to sorts.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
    public class DataModuleComparer : IComparer<PlayerBuildingModule>
    {
        public static readonly DataModuleComparer Default = new DataModuleComparer();
        public int Compare(PlayerBuildingModule x, PlayerBuildingModule y)
        {
            return x.IndexID.CompareTo(y.IndexID);
        }
    }
}
