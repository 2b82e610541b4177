/*
 * Keeps the active player's integer ID in Unity PlayerPrefs under a fixed key; a missing key or a
 * negative value counts as a new player, and GetPath joins names with dots.
 */
using UnityEngine;

using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
    public static class ActivePlayerPrefs
    {
        public const string KeyPrefix = "Moana.ActivePlayer";
        public const string IDKey = "Moana.ActivePlayer.ID";
        public static int ID {
            get { return PlayerPrefs.GetInt(IDKey, -1); }
            set { PlayerPrefs.SetInt(IDKey, value); }
        }
        public static bool IsNew { get { return !PlayerPrefs.HasKey(IDKey) || ID < 0; } }
        
        public static string GetPath(params string[] hierarchy) {
            return string.Join(".", hierarchy);
        }
    }
}
