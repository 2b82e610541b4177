/*
 * Maps sound ids to lists of audio clips from the serialized sounds list, building the lookup
 * dictionary on the first request. GetSound picks one clip at random from the list for the given
 * id.
 */
using System;
using System.Collections.Generic;
using Brineria.IO;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.Config
{
    [Serializable]
    public class SoundEntry
    {
        public string id;
        public List<AudioClip> clips;
    }

    [ConfigPath("Resources/Settings/SoundConfig")]
    public class SoundConfig : ConfigFile<SoundConfig>
    {
        public List<SoundEntry> sounds;

        private Dictionary<string, List<AudioClip>> _sounds;

        public AudioClip GetSound(string id)
        {
            var sounds = GetSounds(id);
            return sounds.GetRandom();
        }

        public List<AudioClip> GetSounds(string id)
        {
            if (_sounds == null)
            {
                Init();
            }
            return _sounds.TryGet(id);
        }

        public void Init()
        {
            // The dictionary is built only once. Dictionary.Add throws on a duplicate or null id,
            // so each entry's id must be set and unique.
            if (_sounds != null)
            {
                return;
            }
            _sounds = new Dictionary<string, List<AudioClip>>();
            sounds.ForEach(se => _sounds.Add(se.id, se.clips));
        }
    }
}
