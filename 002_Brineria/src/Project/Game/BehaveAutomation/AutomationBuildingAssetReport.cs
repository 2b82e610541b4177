/*
 * Builds an automation report that checks whether each buyable business, industry and pet building
 * unlocked at the player's level has been placed up to its maximum count, and whether its placed
 * instances show a model. Initialize ties a construction-start event that records started
 * buildings. Prepare scans the building catalog against the active player's city to fill
 * outputData, and GetReport, Success and WriteToFile all read those rows. outputData is never
 * cleared, so each Prepare call appends another full set of rows.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.MVCS;
using Project.Game.BehaveAutomation.Configs;
using System;
using System.IO;
using System.Linq;
using System.Text;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

namespace Project.Game.BehaveAutomation
{
    /// <summary>
    /// Requirements Output:
    ///     add report for each builidng of type bussines and industry if it has enough производств in the city
    /// 
    /// </summary>
    public class AutomationBuildingAssetReport : IAutomationReporter, IInizializable
    {
        /// <summary>
        /// One report row per building type. ToString gives lines such as "OK Level: 5 ID: 12 Name:
        /// X 3/3 HasView: True".
        /// </summary>
        protected struct OutputData
        {
            public int level;
            public int buildingID;
            public string buildingName;
            public int count;
            public int maxCount;
            public bool ok;
            public bool hasView;

            public override string ToString()
            {
                return string.Format("{0} Level: {1} ID: {2} Name: {3} {4}/{5} HasView: {6}", ok?"OK":"FAIL",level, buildingID, buildingName, count, maxCount,hasView);
            }
        }
        protected DynamicArray<PlayerBuilding> builtBuildings;
        protected DynamicArray<OutputData> outputData;

        /// <summary>
        /// A building type is reported only if its construction-window category is one of these.
        /// </summary>
        private readonly Brineria.Game.UI.ConstructionsWindowTools.Category[] allowedCategories = new ConstructionsWindowTools.Category[]
        {
            Brineria.Game.UI.ConstructionsWindowTools.Category.Business,
            Brineria.Game.UI.ConstructionsWindowTools.Category.Industry,
            Brineria.Game.UI.ConstructionsWindowTools.Category.Pets
        };

        private CityBuilder.Managers.IBuildingManager buildingManager;
        /// <summary>
        /// Building types that carry this tag are left out of the report.
        /// </summary>
        private Brineria.Tag tag = new Brineria.Tag("ART_TAG");

        public AutomationBuildingAssetReport()
        {
            builtBuildings = new DynamicArray<PlayerBuilding>();
            outputData = new DynamicArray<OutputData>();
            buildingManager = BRARIMEX.ServiceLocation.Services.Get<CityBuilder.Managers.IBuildingManager>();
            StartWhenNotTutor = true;
        }

        public bool StartWhenNotTutor
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing while the primary tutorial is active, unless StartWhenNotTutor has been set
        /// to false.
        /// </summary>
        public void Prepare()
        {
            Player player = Brineria.GameService.ActivePlayer;
            if (StartWhenNotTutor && player.Tutorial.IsPrimaryTutorial())
            {
                return;
            }
            foreach(var buildingEntity in  GameData.Buildings)
            {
                // Skips types that cannot be bought or that unlock above the player's level.
                if (!buildingEntity.AllowBuy)
                    continue;

                if (buildingEntity.Level > player.Level)
                    continue;

                if (!AllowedConstruction(buildingEntity))
                    continue;

                int max = buildingEntity.GetMaxCount(player.Level);

                // hasView starts true and is ANDed with every placed instance, so a type with no
                // placed buildings reports true.
                bool hasView = true;
                var entity = buildingEntity;
                var buildings = player.City.Entity.GetBuildings((PlayerBuilding x) => x.GetBuilding() == entity);
                foreach (var b in buildings)
                {
                    var ib = buildingManager.GetByEntity(b);

                    var childCount = ib.PlacingWrapper.BuildingModelGameObject.transform.childCount;
                    var childCountHasView = childCount > 0;


                    // A building with a ready construction contract counts as visible when its
                    // layout has modules. Any other building counts as visible when its model
                    // object has at least one child.
                    if (b.contractQueue.HasReadyContract() && b.Contract.IsConstructionContract()){
                        var modules = b.Layout.Modules.Count > 0;

                        hasView &= modules;

                        
                    }else
                    {
                        hasView &= childCountHasView;
                    }


                }

                var count = player.City.Entity.GetBuildingCount(buildingEntity.ID);

                // With max 3, a count of 2 gives FAIL, while 3 or 4 gives OK.
                bool ok = count >= max;

                outputData.Add(new OutputData() {
                    buildingID = buildingEntity.ID,
                    buildingName = buildingEntity.Name,
                    count = count,
                    level = player.Level,
                    maxCount = max,
                    ok = ok,
                    hasView = hasView
                });
            }
        }

        /// <summary>
        /// The tag check comes first, so a tagged building is excluded even if its category is
        /// allowed.
        /// </summary>
        private bool AllowedConstruction(BuildingEntity buildingEntity)
        {
            if (Brineria.TagUtility.HasTag(buildingEntity, tag))
            {
                return false;
            }
            var category = WindowTools.constructions.GetCategory(buildingEntity);
            for(int i=0; i < allowedCategories.Length; ++i)
            {
                var acategory = allowedCategories[i];
                var isInBussiness = category == acategory;
                
                if (isInBussiness)
                    return true;
            }
            
            return false;
        }

        private void OnConstructionStart(PlayerBuilding playerBuilding)
        {
            builtBuildings.Add(playerBuilding);
        }

        #region IInizializable implementation

        public bool Initialized
        {
            get;
            private set;
        }

        #endregion

        #region IAutomationReporter implementation

        public string ReportName
        {
            get
            {
                return "BUILDING_RESOURCES";
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Only the first call ties the construction-start handler.
        /// </summary>
        public void Initialize()
        {
            if (Initialized)
            {
                return;
            }
            Initialized = true;

            Brineria.MVCS.Domain.App.Tie<PlayerBuilding>(PlayerBuilding.CONSTRUCTION_START, OnConstructionStart);
        }

        public string GetReport()
        {
            StringBuilder sb = new StringBuilder();
            for(int i=0; i < outputData.size; i++)
            {
                var output = outputData[i];

                sb.AppendLine(output.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// True only when there is at least one row and every row is ok. hasView does not affect
        /// it.
        /// </summary>
        public bool Success
        {
            get
            {
                return outputData.Count > 0 && outputData.All(x =>x.ok);
            }
        }

        /// <summary>
        /// Appends ".txt" to path and returns false if writing throws for any reason.
        /// </summary>
        public bool WriteToFile(string path)
        {
            bool success;
            try
            {
                File.WriteAllText(path + ".txt", GetReport());
                success = true;
            }catch(Exception e)
            {
                success = false;
            }

            return success;
        }
        #endregion
    }
}
