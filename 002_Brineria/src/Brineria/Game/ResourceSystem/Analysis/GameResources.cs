/*
 * Builds sets of asset paths for game content, so callers can collect every resource that a kind
 * of entity needs. GameResourceQueries makes one GameResourceQuery per content kind and joins them
 * with the + operator. A GameResourceQuery holds a mixed list of GameDataQuery objects, literal
 * paths and path-producing delegates. Execute turns that list into a ResourceNode tree under a
 * "root" node, then gathers the tree's links into a case-insensitive set. Construction sites have
 * no plain data query, so their paths come from a delegate that walks each building's chain of
 * construction elements.
 */
namespace Brineria.Game.ResourceSystem.Analysis
{
    using CityBuilder.Buildings.Data;
    using CityBuilder.Buildings.Wrappers;
    using Brineria.Game.AI;
    using Brineria.ResourceSystem;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Data;
    using BRARIMEX.Data.Runtime;
    using UnityEngine;

    public static class GameResourceQueries
    {
        /// <summary>
        /// Starts from an empty query, whose list is null. The first += therefore returns the
        /// constructions query itself, and each later += appends the next query's entries to that
        /// same list.
        /// </summary>
        public static GameResourceQuery Fully()
        {
            GameResourceQuery query = new GameResourceQuery();
            query += ConstructionsQuery();
            query += DecorationsQuery();
            query += OutfitTexturesQuery();
            query += PeopleItemsQuery();
            query += VehiclesQuery();
            query += ItemsQuery();
            query += ConstructionSitesQuery();
            return query;
        }

        public static GameResourceQuery ConstructionsQuery()
        {
            // Construction entities tagged OLD are filtered out in the data query itself, so their
            // assets never reach the tree.
            return new GameResourceQuery(){
                GameDataQuery.Create()
                .OfType((int)GameEntityType.Construction)
                .WithoutTag(GameTags.OLD)
            };
        }

        public static GameResourceQuery ConstructionSitesQuery()
        {
            // Wraps the site-path walk in a delegate, so GetAllPossibleConstructionSites runs only
            // when CreateTree invokes it, not when the query is built.
            return new GameResourceQuery()
            {
                new Func<IEnumerable<string>>(() => {
                    return GetAllPossibleConstructionSites(true);
                })
            };
        }

        public static GameResourceQuery DecorationsQuery()
        {
            return new GameResourceQuery()
            {
                GameDataQuery.Create().OfType(Brineria.GameEntityType.Decoration)
            };
        }

        public static GameResourceQuery OutfitTexturesQuery()
        {
            return new GameResourceQuery()
            {
                GameDataQuery.Create().OfCollection(GameData.OutfitTextureEntities)
            };
        }

        public static GameResourceQuery PeopleItemsQuery()
        {
            return new GameResourceQuery()
            {
                GameDataQuery.Create().OfCollection<PeopleItemEntity>(GameData.PeopleItems.items)
            };

        }

        public static GameResourceQuery VehiclesQuery()
        {
            return new GameResourceQuery()
            {
                GameDataQuery.Create().OfCollection<VehicleEntry>(GameData.VehicleConfig.vehicles)
            };
        }

        public static GameResourceQuery ItemsQuery()
        {
            return new GameResourceQuery()
            {
                GameDataQuery.Create().OfType(GameEntityType.Item)
            };
        }

        /// <summary>
        /// Returns every distinct resource name that a construction site can use, across all
        /// buildings that are neither tagged OLD nor in the Recreation category. For each building
        /// it starts from a setup of type None and index 1. It repeatedly asks the assembly logic
        /// for the next setup and resolves that setup to a path. The walk stops at the first empty
        /// path or the first path already seen for this building. For example, if the names come
        /// out as A, B, A, the walk ends at the second A with {A, B} collected.
        /// </summary>
        [Obsolete("move to BuildingEntity")]
        public static List<string> GetAllPossibleConstructionSites(bool useConfig = false)
        {
            // Construction data is loaded from the remote source before GameData.Buildings is
            // enumerated, so the loop sees the loaded buildings.
            Main.LoadConstructions(Project.Game.Configuration.ConfigSourceType.Remote);
                        
            // Merges paths from all buildings without regard to case, so two buildings that give
            // the same path in different case add only one entry.
            HashSet<string> allPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Per-building set, cleared after each building. It only detects a repeated name
            // within one building's chain, which is what ends the do-while loop.
            HashSet<string> thisEntity = new HashSet<string>();
            
            ConstructionSiteAssemblyLogic cfg = new ConstructionSiteAssemblyLogic(useConfig);
            ConstructionSiteResourceTools resourceTools = ConstructionSiteResourceTools.Mono;
            foreach (BuildingEntity entity in GameData.Buildings)
            {
                if (entity.HasTag(GameTags.OLD)) continue;
                if (entity.Category == BuildingClass.Recreation) {
                    continue;
                }

                ConstructionElementSetup previous = new ConstructionElementSetup()
                {
                    type = ConstructionElementType.None,
                    index = 1
                };
                string path;
                do
                {
                    previous = cfg.GetNextByPrevious(previous, entity);
                    path = resourceTools.GetResourceName(entity, previous);
                }
                while (!TextUtils.IsNullOrEmpty(path) && thisEntity.Add(path));

                foreach (var item in thisEntity)
                {
                    allPaths.Add(item);
                }
                thisEntity.Clear();
            }

            return allPaths.ToList();
        
        }

        [Obsolete("do not delete cause might be needed to reexport")]
        public static List<ConstructionSiteEntity> GetAllConstructionSites(bool useConfig = false)
        {
            Main.LoadConstructions(Project.Game.Configuration.ConfigSourceType.Remote);
            Dictionary<string, ConstructionSiteEntity> dict = new Dictionary<string, ConstructionSiteEntity>();
            ConstructionSiteAssemblyLogic cfg = new ConstructionSiteAssemblyLogic(true);
            ConstructionSiteResourceTools resourceTools = ConstructionSiteResourceTools.Mono;
            foreach (BuildingEntity entity in GameData.Buildings)
            {
                if (entity.HasTag(GameTags.OLD)) continue;
                if (entity.Category == BuildingClass.Recreation)
                {
                    continue;
                }

                ConstructionElementSetup previous = new ConstructionElementSetup()
                {
                    type = ConstructionElementType.None,
                    index = 1
                };
                HashSet<string> processedPathsOnTheEntity = new HashSet<string>();
                string path;
              
                do
                {
                    previous = cfg.GetNextByPrevious(previous, entity);
                    path = resourceTools.GetResourceName(entity, previous);
                    // Ends this building's walk at the first empty name, or when the chain comes
                    // back to a name it already produced, so a cycle cannot loop forever.
                    if (TextUtils.IsNullOrEmpty(path)) break;
                    if (!processedPathsOnTheEntity.Add(path)) break;

                    // The dictionary uses the default comparer, so paths that differ only in case
                    // become separate entities here. GetAllPossibleConstructionSites merges them
                    // instead.
                    ConstructionSiteEntity csEntity = dict.TryGet(path);
                    if (csEntity == null)
                    {
                        csEntity = new ConstructionSiteEntity()
                        {
                            constructionType = previous.type,
                            index = previous.index,
                            path = path,
                            usedIn = new List<int>()
                        };
                        dict.Add(path, csEntity);
                    }

                    // A building adds its ID at most once per path, because a repeated path breaks
                    // out of the loop before reaching this line.
                    csEntity.usedIn.Add(entity.ID);

                }
                while (!TextUtils.IsNullOrEmpty(path));
            }

            return dict.Values.ToList();
        }
    }

    /// <summary>
    /// Implements IEnumerable only so that the collection-initializer syntax used in
    /// GameResourceQueries can call the Add overloads. Enumerating the query throws.
    /// </summary>
    public struct GameResourceQuery : IEnumerable
    {
        /// <summary>
        /// Created lazily by Queries. It stays null on a default or empty query, which the +
        /// operator and CreateTree treat as "no entries".
        /// </summary>
        private DynamicArray<object> _quaries;

        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reading this property allocates the list on first use. Because the struct is copied by
        /// value, the allocation sticks only on the variable or copy being accessed.
        /// </summary>
        public DynamicArray<object> Queries { get { return _quaries ?? (_quaries = new DynamicArray<object>()); } }

        public void Add(string path)
        {
            this.Queries.Add(path);
        }
        public void Add(GameDataQuery query)
        {
            this.Queries.Add(query);
        }
        public void Add(Func<IEnumerable<string>> func)
        {
            this.Queries.Add(func);
        }

        public HashSet<string> Execute()
        {
            HashSet<string> buffer = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            this.Execute(buffer);

            return buffer;
        }

        /// <summary>
        /// Rebuilds the whole tree on every call, so every delegate entry is invoked again each
        /// time the query runs.
        /// </summary>
        public void Execute(HashSet<string> buffer)
        {
            var root = CreateTree();
            root.GetTreeLinks(buffer);
        }

        /// <summary>
        /// Builds a fresh "root" node and attaches each stored entry by trying its types in order:
        /// GameDataQuery, then string, then delegate. Null entries, and entries of any other type,
        /// add nothing to the tree.
        /// </summary>
        public ResourceNode CreateTree()
        {
            var root = ResourceNode.Create("root");

            DynamicArray<object> queries = this._quaries;
            for (int i = 0, imax = queries != null ? queries.size : 0; i < imax; i++)
            {
                object query = queries[i];
                if (query == null) continue;

                if (Attach(root, query as GameDataQuery)) continue;
                if (Attach(root, query as string)) continue;
                if (Attach(root, query as Func<IEnumerable<string>>)) continue;
            }

            return root;
        }

        static bool Attach(ResourceNode node, GameDataQuery query)
        {
            if (query == null)
                return false;

            // The data query is executed right away, and ResourceAnalyze decides how its results
            // hang under the node.
            ResourceAnalyze.Attach(node, query.Execute());
            return true;
        }

        static bool Attach(ResourceNode node, Func<IEnumerable<string>> func)
        {
            if (func == null)
                return false;

            // Each delegate gets its own child node keyed by the delegate, and every path it
            // returns is written under that child rather than under root.
            node = node.CreateNode(func);
            var paths = func();
            // A null result from the delegate still counts as handled, so CreateTree does not try
            // the remaining casts on it.
            if (paths == null)
                return true;

            foreach (var path in paths)
                node.WritePath(path);

            return true;
        }

        static bool Attach(ResourceNode node, string text)
        {
            if (text == null)
                return false;


            // A literal path is written directly under the root node.
            node.WritePath(text);
            return true;
        }

        /// <summary>
        /// Combines two queries by appending y's entries onto x's list. When x has no list yet, y
        /// itself is returned. This mutates the list that x shares with any other copy of the same
        /// struct. After a + b, a's list therefore also holds b's entries.
        /// </summary>
        public static GameResourceQuery operator +(GameResourceQuery x, GameResourceQuery y)
        {
            if (x._quaries == null)
                return y;

            if (y._quaries == null)
                return x;

            x._quaries.AddRange(y._quaries);
            return x;
        }
    }
}
