/*
 * Links a player's job to its city, building, job definition and module point. Each reference is
 * kept as an ID plus a lazily resolved cache. Setting an object stores its ID. Setting an ID
 * clears the cache so the next get resolves it again. An ID of 0 or less means nothing is
 * assigned.
 */
namespace Brineria.Game.Jobs {
    using Game.Config;


    public class PlayerJob : IHavePlayer {
        protected PlayerBuilding building;
        protected int            buildingID;
        protected JobEntity      jobEntity;
        protected int            jobEntityID;

        protected ModulePointEntity pointEntity;
        protected int               pointEntityID;

        public PlayerCity city;
        public DecorState decorState;

        public Player Player { get { return city.Player; } }

        public PlayerBuilding Building {
            get {
                if (building != null) return building;

                if (buildingID > 0) {
                    // The building is looked up in the owning city, so city must be set before the
                    // first resolve.
                    building = city.Entity.GetConstructionByID(buildingID);
                }
                return building;
            }
            set {
                building = value;
                buildingID = value != null ? value.ID : 0;
            }
        }

        public int BuildingID {
            get {
                return buildingID;
            }
            set {
                buildingID = value;
                building = null;
            }
        }

        public JobEntity JobEntity {
            get {
                if (jobEntity != null) return jobEntity;

                if (jobEntityID > 0) {
                    jobEntity = GameData.Jobs.GetByID(jobEntityID);
                }
                return jobEntity;
            }
            set {
                jobEntity = value;
                jobEntityID = value != null ? value.ID : 0;
            }
        }

        public int JobEntityID {
            get {
                return jobEntityID;
            }
            set {
                jobEntityID = value;
                jobEntity = null;
            }
        }

        public ModulePointEntity PointEntity {
            get {
                if (pointEntity != null)
                    return pointEntity;

                if (pointEntityID > 0) {
                    // Points are resolved through the resolved Building, so a point can only be
                    // resolved once its building resolves.
                    pointEntity = Building.Building.GetPoint(pointEntityID);
                }
                return pointEntity;
            }
            set {
                pointEntity = value;
                pointEntityID = value != null ? value.ID : 0;
            }
        }

        public int PointEntityID {
            get {
                return pointEntityID;
            }
            set {
                pointEntityID = value;
                pointEntity = null;
            }
        }

        /// <summary>
        /// Resolves the point first, and so depends on both the point and the building IDs being
        /// valid.
        /// </summary>
        public DecorEntity DecorEntity { get { return PointEntity.DecorEntity; } }
    }
}
