/*
 * Miscellaneous settings: save-file text assets, job retry types for loading and for tutorial
 * loading (both Now by default), an artists-mode flag, the current save version, and a list that
 * pairs save versions with resource paths.
 */
using System;
using System.Collections.Generic;
using Brineria.IO;
using Brineria.ResourceSystem;
using UnityEngine;

namespace Brineria.Game.Config
{
    [ConfigPath("Resources/Settings/MiscConfig")]
    public class MiscConfig : ConfigFile<MiscConfig>
    {
        public TextAsset defaultSave;
        public TextAsset level50Save;
        public TextAsset gangnamCitySave;
        public TextAsset pressTour15Save;
        public JobRetryType loadingType = JobRetryType.Now;
        public JobRetryType tutorialLoadingType = JobRetryType.Now;
        public bool artistsMode;
        public int currentSaveVersion;
        public List<VersionedTextAsset> defaultSaves;
    }

    [Serializable]
    public class VersionedTextAsset
    {
        public int version;
        public string resourcePath;
    }
}
