/*
 * Keeps one registry of spawn points, created lazily through Mono, and finds them by GlobalKey
 * alone or together with the spawn point entity's ID. Register ignores a point that is already
 * present, so each point appears once. Lookups scan the whole list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class SpawnPointManager
    {
        protected static SpawnPointManager mono;
        protected DynamicArray<ISpawnPoint> spawnPoints;

        public SpawnPointManager()
        {
            spawnPoints = new DynamicArray<ISpawnPoint>();
        }

        public static SpawnPointManager Mono
        {
            get { return (mono ?? (mono = new SpawnPointManager ())); }
        }

        public void Register(ISpawnPoint spawnPoint)
        {
            if (spawnPoints.Contains(spawnPoint))
                return;

            spawnPoints.Add(spawnPoint);
        }

        public void Unregister(ISpawnPoint spawnPoint)
        {
            spawnPoints.Remove (spawnPoint);
        }

        /// <summary>
        /// Returns the first point whose GlobalKey equals primary and whose entity ID equals
        /// secondary, or null when no point matches both.
        /// </summary>
        public ISpawnPoint FindSpawn(int primary, int secondary)
        {
            for (var i = 0; i < spawnPoints.Count; i++)
            {
                var point = spawnPoints [i];
                if (point.GlobalKey == primary && point.SpawnPointEntity.ID == secondary)
                    return point;
            }

            return null;
        }

        public List<ISpawnPoint> FindSpawns(int primay)
        {
            return spawnPoints.Where (x => x.GlobalKey == primay).ToList ();
        }

        /// <summary>
        /// Appends the matches to the caller's buffer without clearing it first, which avoids the
        /// new list that FindSpawns allocates.
        /// </summary>
        public void FillSpawns(int primary, IList<ISpawnPoint> buffer)
        {
            for (var i = 0; i < spawnPoints.Count; i++)
            {
                var point = spawnPoints[i];
                if (point.GlobalKey == primary)
                    buffer.Add(point);
            }
        }
    }
}
