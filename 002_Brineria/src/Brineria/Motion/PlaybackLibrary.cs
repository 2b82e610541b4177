/*
 * Looks up named sets of playback settings from two sources: a Unity-serialized array of saved
 * entries and a runtime dictionary of overrides. Lookups try the dictionary first and then scan
 * the array, and both ignore case in names. Replace writes only to the dictionary and blanks the
 * matching array slot. A name that has been replaced or removed therefore never falls back to its
 * serialized entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Stores access to animation settings' sets.
    /// </summary>
    [Serializable]
    public class PlaybackLibrary
    {
        [SerializeField]
        protected SaveMotionPlayback[] saves;

        protected Dictionary<string, IMotionPlayback> dictionary;

        public PlaybackLibrary()
        {
            
        }

        public bool Contains(string name)
        {
            if (dictionary != null && dictionary.ContainsKey(name))
            {
                return true;
            }
            // The array scan covers names that exist only in serialized data.
            var index = IndexOf(saves, name);
            if (index >= 0)
            {
                return true;
            }
            return false;
        }

        public IMotionPlayback Get(string name)
        {
            IMotionPlayback value;
            if (dictionary != null && dictionary.TryGetValue(name, out value))
            {
                return value;
            }
            int index = IndexOf(saves, name);
            if (index >= 0)
            {
                return saves[index];
            }
            return null;
        }

        public void Replace(string name, IMotionPlayback playback)
        {
            var index = IndexOf(saves, name);
            if (index >= 0)
            {
                // Clearing the slot lets Replace with null remove the name entirely; otherwise Get
                // would fall through to the serialized entry.
                saves[index] = null;
            }
            if (dictionary == null)
            {
                // Created on first write, using the same case-insensitive comparison as the array
                // scan.
                dictionary = new Dictionary<string, IMotionPlayback>(StringComparer.OrdinalIgnoreCase);
            }
            if (playback == null)
            {
                dictionary.Remove(name);
            }
            else
            {
                dictionary[name] = playback;
            }
        }

        protected int IndexOf(SaveMotionPlayback[] array, string name)
        {
            // Not-found results are negative: -1 for a null array, and -(length + 1) after a full
            // scan, e.g. -4 for three entries. Callers only test for >= 0.
            if (array == null)
            {
                return -1;
            }
            int length = array.Length;
            for (int i = 0; i < length; ++i)
            {
                // Null slots, such as those blanked by Replace, are skipped.
                if (array[i] == null)
                {
                    continue;
                }
                if (String.Equals(name, array[i].name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -length - 1;
        }

        [Serializable]
        protected class SaveMotionPlayback : IMotionPlayback
        {
            [SerializeField]
            public string name;
            [SerializeField]
            public PlaybackOptions options;
            [SerializeField]
            public UniversalEase ease;

            public SaveMotionPlayback()
            {
                options = new PlaybackOptions(1f, PlayStyle.Default, true, 0);
            }

            IEasing IMotionPlayback.Ease
            {
                get { return ease; }
            }

            PlaybackOptions IMotionPlayback.Options
            {
                get { return options; }
            }
        }
    }
}
