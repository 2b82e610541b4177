/*
 * Maps a construction setup to the path of the first ConstructionSiteEntity of the building that
 * Correspond accepts, so Ground and Base match on type alone and Floor on type and index. It
 * returns null when the building, its site list or a match is missing. A shared instance is kept
 * in Mono.
 */
using System;
using Brineria.Game;
using Brineria.ResourceSystem;
using BRARIMEX.Extensions;

namespace CityBuilder.Buildings.Wrappers
{
    public class ConstructionSiteResourceTools
    {
        protected static ConstructionSiteResourceTools mono;
        

        public static ConstructionSiteResourceTools Mono
        {
            get
            {
                return mono ?? (mono = new ConstructionSiteResourceTools());
            }
        }

        public String GetResourceName(BuildingEntity buildingEntity, ConstructionElementSetup setup)
        {
            if (buildingEntity == null) return null;
            var sizes = buildingEntity.ConstructionSites;
            if (sizes == null) return null;

            for (int i = 0; i < sizes.Count; i++)
            {
                var size = sizes[i];
                if (!ConstructionSiteAssemblyLogic.Correspond(setup, size)) continue;
                return size.path;
            }
            return null;
        }
    }
}
