namespace Brineria.Game
{
    using System;
    using Brineria.Game.Config;
    using Brineria.IO;

    /// <summary>
    /// Global configuration class.
    /// <remarks>Lives under Moana.Game, but clients across the bundle makes use of it.</remarks>
    /// </summary>
    public class ConfigService
    {
        #region Global configs

        /// <summary>
        /// Gets UI config (shared by UI modules, loaded only once when accessed first time).
        /// </summary>
        public static UIConfig UIConfig
        {
            // Each property reads a static member of ConfigFile<T> closed over its own config
            // type. Every config type therefore has its own independent value, and the getters
            // share no state with one another.
            get { return ConfigFile<UIConfig>.Lazy; }
        }

        /// <summary>
        /// Gets miscellaneous config (for assorted settings).
        /// </summary>
        public static MiscConfig MiscConfig
        {
            get { return ConfigFile<MiscConfig>.Lazy; }
        }

        /// <summary>
        /// Gets motion config (for playing animations).
        /// </summary>
        public static MotionConfig MotionConfig
        {
            get { return ConfigFile<MotionConfig>.Lazy; }
        }

        /// <summary>
        /// Gets roads config (for locomotion).
        /// </summary>
        /// <value>The roads config.</value>
        public static RoadSettingConfig RoadsConfig
        {
            // The property name differs from its type, RoadSettingConfig. Callers search by
            // RoadsConfig, but the settings come from the RoadSettingConfig type.
            get { return ConfigFile<RoadSettingConfig>.Lazy; }
        }

        /// <summary>
        /// Gets NPC outlook config.
        /// </summary>
        public static NpcOutlookConfig NpcOutlookConfig
        {
            get { return ConfigFile<NpcOutlookConfig>.Lazy; }
        }

        /// <summary>
        /// Gets spawner rule config (for spawn rule assignment)
        /// </summary>
        public static SpawnerConfig SpawnerConfig
        {
            get { return ConfigFile<SpawnerConfig>.Lazy; }
        }

        /// <summary>
        /// Gets Alpha Shader replacement config (for replacing alpha shaders)
        /// </summary>
        public static AlphaShaderReplacements AlphaShaderReplacements
        {
            get { return ConfigFile<AlphaShaderReplacements>.Lazy; }
        }

        /// <summary>
        /// Gets Mecanim animation config (for mecanim rule assignment)
        /// </summary>
        public static MecanimAnimationConfig MecanimAnimationConfig
        {
            // This class keeps no backing fields. A new global config only needs another getter
            // like these, with its own type argument for ConfigFile.
            get { return ConfigFile<MecanimAnimationConfig>.Lazy; }
        }

        #endregion
    }
}
