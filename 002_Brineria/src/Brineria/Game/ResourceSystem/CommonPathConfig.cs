/*
 * Holds a list of directory paths, normalized each time the config is saved.
 */
namespace Brineria.Game.ResourceSystem
{
    using Brineria.ResourceSystem;
    using System;
    using System.Collections.Generic;
    using BRARIMEX;
    using UnityEngine;

    public class CommonPathConfig : ScriptableConfig
    {
        [BRARIMEX.PathView(defaultPath = "assets", isFile = false, backslash = false, useLower = true), HideInInspector]
        public List<string> paths;

        [SerializeField]
        protected ReorderableListView commonPathView;

        public CommonPathConfig()
        {
            InitializeViews();
        }

        /// <summary>
        /// On save, "assets" is always added. Each non-empty entry is normalized and trailing-slash
        /// trimmed, empty entries are dropped, and duplicates are removed without regard to case.
        /// The list is then sorted longest first, with ties in ordinal order. For example,
        /// {"assets", "assets/art/"} ends as ["assets/art", "assets"].
        /// </summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            if (this.paths == null) this.paths = new List<string>();
            // Added on every save. The case-insensitive set below keeps only one "assets" however
            // many saves have run.
            this.paths.Add("assets");

            HashSet<string> unique = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < paths.Count; i++)
            {
                string path = paths[i];
                if (string.IsNullOrEmpty(path)) continue;
                this.FixDirectoryPath(ref path);
                unique.Add(path);
            }
            this.paths.Clear();
            this.paths.AddRange(unique);
            this.paths.Sort((x, y) =>
            {
                int result = y.Length.CompareTo(x.Length);
                return result != 0 ? result : string.CompareOrdinal(x, y);
            });
        }

        /// <summary>
        /// Lets ResourceUtility.FixPath normalize the path, then strips one trailing '/', if any.
        /// </summary>
        protected void FixDirectoryPath(ref string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            ResourceUtility.FixPath(ref path, true);
            int last = path.LastIndexOf('/');
            if (last == path.Length - 1)
            {
                path = path.Substring(0, path.Length - 1);
            }
        }

        protected void InitializeViews()
        {

        }
    }
}
