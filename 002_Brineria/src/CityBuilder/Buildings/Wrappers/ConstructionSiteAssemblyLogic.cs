/*
 * Decides which construction piece follows a given one, treating the building's ConstructionSites
 * list as the set of pieces that exist. Types advance one enum step at a time past unlisted ones.
 * Floor pieces then repeat with a rising index until one is missing, which ends the sequence.
 */
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.IO;
using BRARIMEX.Extensions;

namespace CityBuilder.Buildings.Wrappers
{
    public class ConstructionSiteAssemblyLogic
    {
        /// <summary>
        /// The shared instance behind Mono, created on first access with useConfig true.
        /// </summary>
        protected static ConstructionSiteAssemblyLogic mono;
        private ConstructionSiteConfig _constructionSiteConfig;

        public static ConstructionSiteAssemblyLogic Mono
        {
            get
            {
                return mono ?? (mono = new ConstructionSiteAssemblyLogic(true));
            }
        }

        public bool UseConfig { get; set; }

        public ConstructionSiteConfig ConstructionSiteConfig
        {
            // Loaded on first access and cached afterwards.
            get { return _constructionSiteConfig ?? (_constructionSiteConfig = ConfigFile<ConstructionSiteConfig>.SafeLoad()); }
        }

        public ConstructionSiteAssemblyLogic(bool useConfig)
        {
            UseConfig = useConfig;
        }

        /// <summary>
        /// Traces: after None comes the first listed type from Ground onward, at index 1. After
        /// Ground comes Base if it is listed. After Floor 2 comes Floor 3 if it is listed;
        /// otherwise the result is empty. Unlisted non-Floor types are skipped with index reset to
        /// 1, and reaching MaxValue gives empty.
        /// </summary>
        public ConstructionElementSetup GetNextByPrevious(ConstructionElementSetup previousSetup, BuildingEntity buildingEntity)
        {
            var type = previousSetup.type;
            var index = previousSetup.type == ConstructionElementType.Floor ? previousSetup.index + 1 : 1;

            while (type != ConstructionElementType.MaxValue)
            {
                if (type != ConstructionElementType.Floor) 
                    type += 1;
                var element = new ConstructionElementSetup { index = index, type = type };
                if (IsSetupValid(element, buildingEntity)) return element;
                // A missing floor index ends the sequence here without trying types after
                // Floor.
                if (type == ConstructionElementType.Floor) return new ConstructionElementSetup { empty = true };
                index = 1;
            }
            return new ConstructionElementSetup { empty = true};
        }


        /// <summary>
        /// The setup must match a listed site on both type and index; an empty or null list is
        /// never valid.
        /// </summary>
        public bool IsSetupValid(ConstructionElementSetup previousSetup, BuildingEntity buildingEntity)
        {
            if (buildingEntity.ConstructionSites.IsNullOrEmpty()) return false;
            
            for (int i = 0; i < buildingEntity.ConstructionSites.Count; i++)
            {
                var item = buildingEntity.ConstructionSites[i];
                if (item.constructionType == previousSetup.type && item.index == previousSetup.index) return true;
            }
            
            return false;
        }

        /// <summary>
        /// The index counts only for Floor, and types other than Ground, Base and Floor never
        /// match.
        /// </summary>
        public static bool Correspond(ConstructionElementSetup setup, ConstructionSiteEntity entity)
        {
            switch (setup.type)
            {
                case ConstructionElementType.Ground: return entity.constructionType == setup.type;
                case ConstructionElementType.Base: return entity.constructionType == setup.type;
                case ConstructionElementType.Floor: return entity.constructionType == setup.type && entity.index == setup.index; 
                default: return false;
            }
        }
    }
}
