/*
 * Editable settings for collecting game entities: whether scenes are included, which built-in
 * scenes and entity types to collect, a resource provider, and an optional cap on the number of
 * paths.
 */
namespace Brineria.Game.ResourceSystem
{
    using Brineria.ResourceSystem;
    using System;
    using System.Collections.Generic;
    using BRARIMEX;
    using UnityEngine;

    public class GameEntityCollectorConfig : ScriptableConfig
    {
        public bool scenes;
        [HideInInspector, UnitySceneByPathView]
        public List<string> builtinScenes;
        public List<GameEntityCollectEntry> entities;
        public ResourceProviderRouterScriptable resourceProvider;

        [Line(20)]
        [SerializeField]
        protected ReorderableListView entitiesView;
        [SerializeField]
        protected ReorderableListView builtinScenesView;
        /// <summary>
        /// A negative value means no cap, and -1 is the default.
        /// </summary>
        public int maxPathCount = -1;

        public GameEntityCollectorConfig()
        {
            InitializeViews();
        }

        /// <summary>
        /// With maxPathCount 100, a count of 99 returns false and 100 returns true. With 0, every
        /// non-negative count is already at the limit.
        /// </summary>
        public bool IsPathLimit(int count)
        {
            if (this.maxPathCount < 0) return false;
            return count >= this.maxPathCount;
        }

        private void InitializeViews()
        {
        }
    }

    [Serializable]
    public class GameEntityCollectEntry
    {
        public GameEntityCollectType type;
        public bool enabled = true;
    }
}
