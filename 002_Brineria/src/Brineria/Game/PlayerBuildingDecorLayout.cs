/*
 * Keeps the decorations placed on one building module, one DecorSave per module point id, and lets
 * each save reach back to its module, building layout and building. AddDecorSave and
 * RemoveDecorSave find saves by point id through GetDecorSave. Adding also sets the save's Layout.
 * DecorSave.PointEntity then uses that Layout to resolve its point from the module's own entity
 * instead of from global game data.
 */
using System;
using System.Collections.Generic;

using BRARIMEX.Data;

using UnityEngine;

namespace Brineria.Game
{
    [Serializable]
    public class PlayerBuildingDecorLayout
    {
        #region fields

        protected PlayerBuildingModule playerBuildingModule;
        private List<DecorSave> _decorSaves;

        #endregion

        #region constructor / destructor

        public PlayerBuildingDecorLayout() { }

        public PlayerBuildingDecorLayout(PlayerBuildingModule playerBuildingModule)
        {
            this.PlayerBuildingModule = playerBuildingModule;
        }
        #endregion

        #region properties

        public PlayerBuildingModule PlayerBuildingModule { get{ return playerBuildingModule; } set { playerBuildingModule = value; } }

        /// <summary>
        /// Created on first read, so callers can add to it without a null check; assigning null
        /// only makes the next read create a new empty list.
        /// </summary>
        public List<DecorSave> DecorSaves
        {
            get { return _decorSaves ?? (_decorSaves = new List<DecorSave>()); }
            set { _decorSaves = value; }
        }
        #endregion

        #region methods

        public void AddDecorSave(DecorSave decorSave, bool force)
        {
            if (decorSave == null)
            {
                Debug.LogError("save is null");
                return;
            }

            int pointId = decorSave.PointId;

            // An unresolved point is only logged, and the save is still added under its raw point
            // id. Reading PointEntity here can cache a point looked up through the save's current
            // Layout, or through global data when the save has no Layout.
            if (decorSave.PointEntity == null)
            {
                Debug.LogError("SAVE: unknown point in save " + decorSave);
            }

            // With force, a save already on the same point is replaced, so saves added through
            // here keep one save per point id. Without force, the new save is rejected.
            var tempDecor = GetDecorSave(pointId);
            if (tempDecor != null)
            {
                if (force)
                {
                    DecorSaves.Remove(tempDecor);
                }
                else
                {
                    Debug.LogError("There already exists an decor " + decorSave);
                    return;
                }
            }

            DecorSaves.Add(decorSave);
            
            // Module, BuildingLayout and PlayerBuilding on the save all go through this
            // back-reference.
            decorSave.Layout = this;
        }

        public void RemoveDecorSave(DecorSave decorSave)
        {
            if (decorSave == null)
            {
                Debug.LogError("save is null");
                return;
            }

            int pointId = decorSave.PointId;

            if (decorSave.PointEntity == null)
            {
                Debug.LogError("REMOVE: unknown point in save " + decorSave);
            }

            // The lookup by point id only decides whether to go on. The removal itself matches the
            // given instance, and the removed save's Layout is left as it was.
            var tempDecor = GetDecorSave(pointId);
            if (tempDecor != null)
            {
                DecorSaves.Remove(decorSave);
            }
            else
            {
                Debug.LogError("REMOVE DECOR: decor not found " + decorSave);
                return;
            }
        }

        /// <summary>
        /// Linear scan that returns the first save with that point id, or null.
        /// </summary>
        public DecorSave GetDecorSave(int pointId)
        {
            foreach (var decorSave in DecorSaves)
            {
                if (decorSave.PointId == pointId)
                {
                    return decorSave;
                }
            }

            return null;
        }

        public void RemoveAll()
        {
            DecorSaves.Clear();
        }

        #endregion
    }

    [Serializable]
    public class DecorSave
    {
        #region fields

        protected int pointId;
        protected ModulePointEntity pointEntity;
        #endregion

        #region constructor / destructor

        public DecorSave()
        {
        }

        #endregion

        #region properties

        public int PointId
        {
            get { return pointId > 0 ? pointId : pointId; }
            set { pointId = value; }
        }
        /// <summary>
        /// Resolved once and then cached. With a positive PointId it comes from the owning module's
        /// entity when the save belongs to a layout with a module, and otherwise from global module
        /// point data. A null result is not kept, so a later read tries again.
        /// </summary>
        public ModulePointEntity PointEntity
        {
            get
            {
                if (pointEntity != null)
                {
                    return pointEntity;
                }

                if (PointId > 0)
                {
                    return pointEntity = 
                            Module != null
                            ? Module.ModuleEntity.GetPoint(PointId)
                            : GameData.ModulePointEntities.GetValue(PointId);
                }

                return pointEntity;
            }
            // Setting the entity also sets PointId to its ID, or to 0 for null, which keeps the
            // two in step.
            set
            {
                pointEntity = value;
                PointId = value != null ? value.ID : 0;
            }
        }

        [Obsolete]
        public string name;
        public int state;
        public float tickTime;
        public int viewIndex;

        /// <summary>
        /// Each of these three goes one step further up from Layout and returns null as soon as a
        /// link is missing.
        /// </summary>
        public PlayerBuildingModule Module { get { return Layout != null ? Layout.PlayerBuildingModule : null; } }
        public PlayerBuildingLayout BuildingLayout { get { return Module != null ? Module.PlayerBuildingLayout : null; } }
        public PlayerBuilding PlayerBuilding { get { return BuildingLayout != null ? BuildingLayout.PlayerConstruction : null; } }

        public PlayerBuildingDecorLayout Layout;
        #endregion

        #region methods

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(name))
                return string.Format("DecorSave: pointId:{0}", PointId);
            return string.Format("DecorSave: {0}", PointId);
        }

        /// <summary>
        /// Copies only state and viewIndex; name and tickTime are not carried over.
        /// </summary>
        public DecorState ToState()
        {
            return new DecorState { stateIndex = state, viewIndex = viewIndex };
        }

        #endregion
    }
}
