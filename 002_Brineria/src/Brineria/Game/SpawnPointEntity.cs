/*
 * Serializable record holding a spawn point's ID and a pet ID.
 */
using System;

namespace Brineria.Game
{
    [Serializable]
    public class SpawnPointEntity
    {
        public int ID;
        public int petID;
    }
}
