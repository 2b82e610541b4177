/*
 * Searches building data for waypoint interaction points and collects the hits into a buffer the
 * caller supplies. One set of overloads walks static model data: buildings, their modules, module
 * points and the states and views of decor entities. Those hits go into pooled ModelSearchResult
 * objects. Another set walks the active player's city, using module layouts and DecorSave records,
 * to build SaveSearchResult objects. FillRuntimeData then maps each save result onto the live UI
 * building control, its runtime module and its decor. Reusable filter objects carry the predicates
 * and flags; a null predicate lets everything through, and results are only ever appended to the
 * buffer, never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Config;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using BRARIMEX.Extensions;
using UnityEngine;
using CityBuilder.Managers;
using BRARIMEX;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
    public class DecorTools
    {
        /// <summary>
        /// Created on first access to Mono and shared by every later caller.
        /// </summary>
        private static DecorTools _mono;
        protected IBuildingManager buildingManager;

        protected DecorTools()
        {
            // The building manager is looked up once, when the shared instance is built.
            this.buildingManager = Services.Get<IBuildingManager>( null );
        }

        public static DecorTools Mono
        {
            get { return ( _mono ?? ( _mono = new DecorTools() ) ); }
        }

        public void GetModelInteractions( BuildingEntitiesFilter filter, IList<ModelSearchResult> buffer )
        {
            GetModelInteractions( filter, GameData.Buildings, buffer );
        }

        /// <summary>
        /// Null buildings and buildings rejected by buildingFilter are skipped. Each remaining
        /// building is searched with the same filter, so matches from all buildings end up in one
        /// buffer.
        /// </summary>
        public void GetModelInteractions( BuildingEntitiesFilter filter, IEnumerable<BuildingEntity> buildings, IList<ModelSearchResult> buffer )
        {
            foreach( var building in buildings )
            {
                if( building == null ) 
                {
                    continue;
                }

                if( filter.buildingFilter != null && !filter.buildingFilter( building ) ) continue;

                GetModelInteractions( filter, building, buffer );
            }
        }

        /// <summary>
        /// For each module that passes moduleFilter, the OnModule flag collects the module's own
        /// waypoint points and the OnDecor flag descends into decor attached to module points. Each
        /// part is tested separately, so both, either or neither can contribute.
        /// </summary>
        public void GetModelInteractions( BuildingEntityFilter filter, BuildingEntity building, IList<ModelSearchResult> buffer )
        {
            for( var i = 0; i < building.ModuleEntities.Count; i++ )
            {
                var module = building.ModuleEntities[i];
                if( module == null ) continue;

                if( filter.moduleFilter != null && !filter.moduleFilter( module ) ) continue;

                // add waypoint points
                if( ( ( filter.interactionFlags & InteractionFlags.OnModule ) == InteractionFlags.OnModule ) )
                {
                    var points = module.Points;

                    if( points != null )
                    {
                        foreach( var point in points )
                        {
                            // Only points marked as waypoints count here; decor-hosting points are
                            // handled in the OnDecor pass below.
                            if( !point.IsWaypoint ) continue;
                            if( filter.waypointFilter != null && !filter.waypointFilter( point ) ) continue;

                            var interaction = point.Interaction;

                            if( !CheckInteraction( interaction, filter.interactionFlags ) )
                                continue;

                            var result = ModelSearchResult.Lazy.Get();
                            result.building = building;
                            result.module = module;
                            result.waypoint = point;
                            result.point = null;
                            result.decorState = null;
                            result.interactionFlags = InteractionFlags.OnModule;

                            buffer.Add( result );
                        }
                    }
                }

                if( ( ( filter.interactionFlags & InteractionFlags.OnDecor ) == InteractionFlags.OnDecor ) )
                {
                    // Points is read again on each pass, and a null list simply ends the loop.
                    for( int j = 0; module.Points != null && j < module.Points.Count; j++ )
                    {
                        var point = module.Points[j];
                        if( point == null ) continue;
                        // A point is searched only if it has a decor view and a non-null decor
                        // entity.
                        if( !point.HasDecorView ) continue;

                        var entity = point.DecorEntity;
                        if( entity == null ) continue;

                        if( filter.decorFilter != null && !filter.decorFilter( point ) ) continue;

                        // Records where the buffer ended so that only the entries the decor search
                        // adds next can be patched.
                        var count = buffer.Count;

                        // The decor overload fills in the waypoint and decorState but leaves
                        // building, module and point null. The loop below sets them afterwards.
                        // Example: with 3 entries already in the buffer, if the decor adds 2, only
                        // indices 3 and 4 get this building, module and point.
                        GetModelInteractions( filter, entity, buffer );

                        for( int k = count; k < buffer.Count; k++ )
                        {
                            var value = buffer[k];
                            if( value == null ) continue;

                            value.building = building;
                            value.module = module;
                            value.point = point;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Walks every state of the decor, then every view of that state, then the waypoint group
        /// of that view. A point is added when it passes waypointFilter and the interaction flags.
        /// Null states and empty view or point lists are skipped.
        /// </summary>
        public void GetModelInteractions( DecorEntityFilter filter, DecorEntity decorEntity, IList<ModelSearchResult> buffer )
        {
            var states = decorEntity.states;

            for( var i = 0; i < states.Count; i++ )
            {
                var state = states[i];

                if( state == null ) continue;
                if( filter.stateFilter != null && !filter.stateFilter( state ) ) continue;

                var views = state.views;

                if( views.IsNullOrEmpty() ) continue;

                for( int j = 0; j < views.Count; j++ )
                {
                    // viewFilter is given the view's index j, not the view object.
                    if( filter.viewFilter != null && !filter.viewFilter( j ) ) continue;

                    var view = views[j];
                    var waypointGroup = state.GetViewWaypoint( j );

                    if( waypointGroup == null ) continue;

                    var points = waypointGroup.points;

                    if( points.IsNullOrEmpty() ) continue;

                    for( int k = 0; k < points.Count; k++ )
                    {
                        var point = points[k];

                        if( filter.waypointFilter != null && !filter.waypointFilter( point ) ) continue;

                        var interaction = point.Interaction;

                        if( !CheckInteraction( interaction, filter.interactionFlags ) )
                            continue;

                        var result = ModelSearchResult.Lazy.Get();
                        result.building = null;
                        result.module = null;
                        result.waypoint = point;
                        result.point = null;
                        result.interactionFlags = InteractionFlags.OnDecor;
                        // Records which state index and view index hold the waypoint, so a caller
                        // knows which decor configuration exposes it.
                        result.decorState = new DecorState { stateIndex = state.index, viewIndex = j };

                        buffer.Add( result );
                    }
                }
            }
        }

        /// <summary>
        /// Searches every building in the active player's city, taking the values of the buildings
        /// collection. The using block disposes the enumerator once the loop ends.
        /// </summary>
        public void FindSaveInteractions( SaveSearchFilter filter, IList<SaveSearchResult> buffer )
        {
            using( var buildingsEnum = GameService.ActivePlayer.City.Entity.buildings.GetEnumerator() )
            {
                while( buildingsEnum.MoveNext() )
                {
                    FindSaveInteractions( filter, buildingsEnum.Current.Value, buffer );
                }
            }
        }

        /// <summary>
        /// Same two-part search as the model overload, but over the player's saved layout. Modules
        /// without a ModuleEntity are skipped, and decor comes from the module's DecorSave records
        /// instead of from points with decor views.
        /// </summary>
        public void FindSaveInteractions( SaveSearchFilter filter, PlayerBuilding building, IList<SaveSearchResult> buffer )
        {
            // handling building
            if( building == null ) return;
            if( filter.buildingFilter != null && !filter.buildingFilter( building ) ) return;

            for( var i = 0; i < building.Layout.Modules.Count; i++ )
            {
                var module = building.Layout.Modules[i];
                if( module == null ) continue;
                if( module.ModuleEntity == null ) continue;
                if( filter.moduleFilter != null && !filter.moduleFilter( module ) ) continue;

                // add waypoint points
                if( ( ( filter.interactionFlags & InteractionFlags.OnModule ) == InteractionFlags.OnModule ) )
                {
                    var points = module.ModuleEntity.Points;

                    if( points != null )
                    {
                        for( int j = 0; j < points.Count; j++ )
                        {
                            var point = points[j];
                            if( !point.IsWaypoint ) continue;
                            if( filter.waypointFilter != null && !filter.waypointFilter( point ) ) continue;

                            var interaction = point.Interaction;

                            if( !CheckInteraction( interaction, filter.interactionFlags ) )
                                continue;

                            // Module hits are freshly allocated here, while decor hits below come
                            // from the SaveSearchResult pool.
                            buffer.Add( new SaveSearchResult
                            {
                                building = building,
                                module = module,
                                waypoint = point,
                                currentDecorState = null,
                                requiredDecorState = null,
                                interactionFlags = InteractionFlags.OnModule
                            } );
                        }
                    }
                }

                if( ( ( filter.interactionFlags & InteractionFlags.OnDecor ) == InteractionFlags.OnDecor ) )
                {
                    // filling decors
                    var decorSaveList = module.PlayerBuildingDecorLayout.DecorSaves;

                    for( int j = 0; j < decorSaveList.Count; j++ )
                    {
                        var decorSave = decorSaveList[j];

                        if( decorSave == null ) continue;

                        // validating interaction points
                        var interactionPoint = decorSave.PointEntity;

                        if( interactionPoint == null ) continue;

                        // validating decor
                        var decorEntity = interactionPoint.DecorEntity;

                        if( decorEntity == null ) continue;
                        // decorSaveFilter sees the whole save record, so a predicate such as
                        // SatisfyZeroState can pick decor by its saved state.
                        if( filter.decorSaveFilter != null && !filter.decorSaveFilter( decorSave ) ) continue;

                        for( int k = 0; k < decorEntity.states.Count; k++ )
                        {
                            var decorState = decorEntity.states[k];

                            if( decorState == null ) continue;
                            // A state that matches the saved state is kept only with the
                            // InActiveState flag. Every other state needs NotInActiveState. With neither
                            // flag set, no decor state is returned.
                            if( decorSave.state == decorState.index )
                            {
                                if( ( filter.decorFlags & DecorFlags.InActiveState ) != DecorFlags.InActiveState )
                                    continue;
                            }
                            else
                            {
                                if( ( filter.decorFlags & DecorFlags.NotInActiveState ) != DecorFlags.NotInActiveState )
                                    continue;
                            }

                            if( filter.stateFilter != null && !filter.stateFilter( decorState ) ) continue;

                            var views = decorState.views;
                            if( views.IsNullOrEmpty() ) continue;
                            for( int l = 0; l < views.Count; l++ )
                            {
                                // With CurrentView set, only the view index stored in the save is
                                // searched, for matching and non-matching states alike. Example: a
                                // save at state 1, view 0, with InActiveState and CurrentView set,
                                // yields only points of state 1, view 0.
                                if( ( filter.decorFlags & DecorFlags.CurrentView ) == DecorFlags.CurrentView )
                                {
                                    if( l != decorSave.viewIndex ) continue;
                                }

                                var waypointGroup = decorState.GetViewWaypoint( l );
                                if( waypointGroup == null ) continue;

                                var points = waypointGroup.points;
                                if( points.IsNullOrEmpty() ) continue;

                                for( int m = 0; m < points.Count; m++ )
                                {
                                    var point = points[m];

                                    if( filter.waypointFilter != null && !filter.waypointFilter( point ) ) continue;

                                    var interaction = point.Interaction;
                                    if( !CheckInteraction( interaction, filter.interactionFlags ) ) continue;

                                    var result = SaveSearchResult.Lazy.Get();
                                    result.building = building;
                                    result.module = module;
                                    result.waypoint = point;
                                    result.currentDecorSave = decorSave;
                                    // currentDecorState is what the save holds now, while
                                    // requiredDecorState is the state and view that expose this
                                    // waypoint. When the two differ, the decor must change before
                                    // the point can be used.
                                    result.currentDecorState = decorSave.ToState();
                                    result.modulePointEntity = interactionPoint;
                                    result.requiredDecorState = new DecorState { stateIndex = decorState.index, viewIndex = l };
                                    result.interactionFlags = InteractionFlags.OnDecor;

                                    buffer.Add( result );
                                }
                            }
                        }
                    }
                }
            }
        }

        // Inflate entity search results for runtime functions.
        public void FillRuntimeData( IList<SaveSearchResult> data, IList<RuntimeSearchResult> buffer )
        {
            // Null entries and entries that cannot be resolved are dropped, so the buffer may gain
            // fewer items than data holds.
            for( int i = 0; i < data.Count; i++ )
            {
                FillRuntimeData( data[i], buffer );
            }
        }

        public void FillRuntimeData( SaveSearchResult data, IList<RuntimeSearchResult> buffer )
        {
            if( data == null ) return;

            RuntimeSearchResult result = FillRuntimeData( data );

            if( result != null ) buffer.Add( result );
        }

        /// <summary>
        /// Resolves a save result to live objects in three steps: the UI building control for the
        /// building, then the runtime module whose module is the same object as data.module.Module,
        /// then either a runtime waypoint or a decor. It returns null as soon as any step finds
        /// nothing.
        /// </summary>
        public RuntimeSearchResult FillRuntimeData( SaveSearchResult data )
        {
            if( data == null ) return null;
            var buildingControl = UIBuildingControl.ByEntity(data.building);

            if( buildingControl == null ) return null;

            var complexBuilding = buildingControl.BuildingWrapper.complexBuilding;
            RuntimeBuildingModule buildingModule = null;
            var complexModules = complexBuilding.modules;
            var module = data.module.Module;

            // Linear search by reference equality; the first matching runtime module wins.
            for( int j = 0; j < complexModules.Count; j++ )
            {
                var it = complexModules[j];

                if( it.module != module ) continue;

                buildingModule = it;
                break;
            }

            if( buildingModule == null ) return null;

            // Only an exact OnModule value takes this branch; any other flag value is treated as a
            // decor hit.
            if( data.interactionFlags == InteractionFlags.OnModule )
            {
                // This only confirms that the runtime module has a waypoint built from this
                // entity. The result carries the entity, not the runtime waypoint.
                Waypoint waypoint = System.Linq.Enumerable.FirstOrDefault( buildingModule.waypoints, it => data.waypoint == it.Entity );

                if( waypoint == null ) return null;

                return new RuntimeSearchResult
                {
                    building = buildingControl,
                    module = buildingModule,
                    decor = null,
                    requiredDecorState = null,
                    waypointEntity = data.waypoint
                };
            }

            // Decor hits are resolved through the module point that hosts the decor, not through
            // the waypoint itself.
            var decor = buildingModule.GetDecor( data.modulePointEntity );

            if( decor == null ) return null;

            return new RuntimeSearchResult
            {
                building = buildingControl,
                module = buildingModule,
                decor = decor,
                requiredDecorState = data.requiredDecorState,
                waypointEntity = data.waypoint
            };
        }

        /// <summary>
        /// A null interaction passes only when EmptyInteraction is set, and a non-null one only
        /// when FilledInteraction is set. With both flags set, every point passes; with neither,
        /// none does.
        /// </summary>
        static bool CheckInteraction( InteractionEntity interaction, InteractionFlags flags )
        {
            bool isEmpty;

            if( interaction == null ) isEmpty = true;
            else isEmpty = false;

            if( isEmpty )
                return ( flags & InteractionFlags.EmptyInteraction ) == InteractionFlags.EmptyInteraction;

            return ( flags & InteractionFlags.FilledInteraction ) == InteractionFlags.FilledInteraction;
        }

        public static Predicate<PlayerBuilding> SatisfyDistance( Vector3 position, float distance )
        {
            // The bound is inclusive and measured from the building's PivotPoint. Example: a pivot
            // 5 units away passes with distance 5. Null buildings fail.
            return i => i != null && Vector3.Distance( i.PivotPoint, position ) <= distance;
        }

        public static Predicate<ModulePointEntity> SatisfyProf( ItemEntity itemEntity )
        {
            // Matches points whose interaction needs the professional whose ID equals the item's
            // ID. Points with no interaction fail.
            return entity => entity.Interaction != null && entity.Interaction.professionalID == itemEntity.ID;
        }

        public static Predicate<ModulePointEntity> SatisfyProfs( List<PlayerProf> profs )
        {
            // ids is a deferred query, so every call re-reads profs; changes to the list after the
            // predicate is made are seen, and each test scans the whole list.
            var ids = profs.Select( it => it.Entity.ID );
            return it => it.Interaction != null && ids.Contains( it.Interaction.professionalID );
        }

        public static Predicate<PlayerBuilding> SatisfyUnlocked()
        {
            // Binds to the map of whichever player is active when this is called, not when the
            // predicate is later used.
            return GameService.ActivePlayer.City.Map.IsTerritoryUnlocked;
        }

        /// <summary>
        /// Check if DecorStateEntity index is equal in parameters
        /// </summary>
        public static Predicate<DecorStateEntity> SatisfyState( int stateIndex )
        {
            return state => state.index == stateIndex;
        }
        /// <summary>
        /// Shaped to fit as a method group for SaveSearchFilter.decorSaveFilter, where it keeps
        /// saves in state 0.
        /// </summary>
        public static bool SatisfyZeroState( DecorSave save )
        {
            return save.state == 0;
        }

        public static bool SatisfyNonZeroState( DecorSave save )
        {
            return save.state != 0;
        }
    }

    /// <summary>
    /// Adds a per-building predicate on top of the module and decor filters, for the overload that
    /// walks many buildings.
    /// </summary>
    public class BuildingEntitiesFilter : BuildingEntityFilter
    {
        private static BuildingEntitiesFilter _lazy;

        public Predicate<BuildingEntity> buildingFilter;

        /// <summary>
        /// Hides the base Lazy with its own instance. The first access creates it, and every later
        /// access resets and returns that same object, so a filter taken earlier is cleared by the
        /// next access.
        /// </summary>
        public static new BuildingEntitiesFilter Lazy
        {
            get
            {
                if( _lazy == null ) _lazy = new BuildingEntitiesFilter();
                else _lazy.Reset();

                return _lazy;
            }
        }

        public override void Reset()
        {
            base.Reset();

            this.buildingFilter = null;
        }
    }

    /// <summary>
    /// Filters for a single building's modules. It also serves as the decor filter when the search
    /// descends into decor, since it derives from DecorEntityFilter.
    /// </summary>
    public class BuildingEntityFilter : DecorEntityFilter
    {
        private static BuildingEntityFilter _lazy;

        /// <summary>
        /// Tests the module point that hosts a decor before that decor is searched.
        /// </summary>
        public Predicate<ModulePointEntity> decorFilter;
        public Predicate<BuildingModuleEntity> moduleFilter;

        public static new BuildingEntityFilter Lazy
        {
            get
            {
                if( _lazy == null ) _lazy = new BuildingEntityFilter();
                else _lazy.Reset();

                return _lazy;
            }
        }

        /// <summary>
        /// Calls base.Reset first so the inherited predicates and flags are cleared too.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.decorFilter = null;
            this.moduleFilter = null;
        }
    }

    /// <summary>
    /// Base filter for decor searches, holding the predicates and the interaction flags.
    /// </summary>
    public class DecorEntityFilter
    {
        private static DecorEntityFilter _lazy;

        public Predicate<DecorStateEntity> stateFilter;
        public Predicate<ModulePointEntity> waypointFilter;
        public Predicate<int> viewFilter;
        /// <summary>
        /// Checked both for the OnModule/OnDecor parts and for the empty or filled interaction
        /// test.
        /// </summary>
        public InteractionFlags interactionFlags;

        public static DecorEntityFilter Lazy
        {
            get
            {
                if( _lazy == null ) _lazy = new DecorEntityFilter();
                else _lazy.Reset();

                return _lazy;
            }
        }

        public virtual void Reset()
        {
            this.waypointFilter = null;
            this.stateFilter = null;
            this.viewFilter = null;
            // After a reset, every predicate is null and the flags are set back to
            // InteractionsEverywhere.
            this.interactionFlags = InteractionFlags.InteractionsEverywhere;
        }
    }

    /// <summary>
    /// Filter for searches over the player's saved city. Each predicate applies at one level:
    /// building, module, decor save, decor state and waypoint. decorFlags chooses which states and
    /// views of saved decor are searched.
    /// </summary>
    public class SaveSearchFilter
    {
        protected static SaveSearchFilter _lazy;

        public Predicate<PlayerBuilding> buildingFilter;
        public Predicate<PlayerBuildingModule> moduleFilter;
        public Predicate<DecorSave> decorSaveFilter;
        public Predicate<DecorStateEntity> stateFilter;
        public Predicate<ModulePointEntity> waypointFilter;

        public InteractionFlags interactionFlags;

        public DecorFlags decorFlags;

        /// <summary>
        /// Shared instance: it is created on first access and reset on each later access, so only
        /// one search should use it at a time.
        /// </summary>
        public static SaveSearchFilter Lazy
        {
            get
            {
                if( _lazy == null )
                    _lazy = new SaveSearchFilter();
                else
                    _lazy.Reset();

                return _lazy;
            }
        }

        public void Reset()
        {
            this.buildingFilter = null;
            this.moduleFilter = null;
            this.decorSaveFilter = null;
            this.waypointFilter = null;
            this.stateFilter = null;

            this.interactionFlags = InteractionFlags.InteractionsEverywhere;
            // By default decorFlags is CurrentStateAndView and interactionFlags is
            // InteractionsEverywhere, with no predicates.
            this.decorFlags = DecorFlags.CurrentStateAndView;
        }

    }

    /// <summary>
    /// One search hit from saved data. requiredDecorState is the decor configuration that exposes
    /// the waypoint, and currentDecorState is the one stored in the save. For module hits, both are
    /// null.
    /// </summary>
    public class SaveSearchResult : BRARIMEX.Collections.INativePoolObject
    {
        /// <summary>
        /// Shared pool that DecorTools draws decor hits from.
        /// </summary>
        public static readonly BRARIMEX.Collections.NativeObjectPool<SaveSearchResult> Lazy
            = new BRARIMEX.Collections.NativeObjectPool<SaveSearchResult>();

        public PlayerBuilding building;
        public PlayerBuildingModule module;
        public ModulePointEntity waypoint;
        public InteractionFlags interactionFlags;
        public ModulePointEntity modulePointEntity;
        public DecorState? currentDecorState;
        public DecorState? requiredDecorState;
        public DecorSave currentDecorSave;

        /// <summary>
        /// Registers a creation delegate for this type with BRARIMEX.Factory when the type is first
        /// used.
        /// </summary>
        static SaveSearchResult()
        {
            BRARIMEX.Factory.Initialize<SaveSearchResult>( () => new SaveSearchResult() );
        }

        public void Reset()
        {
            this.building = null;
            this.module = null;
            this.waypoint = null;
            this.currentDecorSave = null;
            this.currentDecorState = null;
            this.modulePointEntity = null;
            this.interactionFlags = InteractionFlags.None;
        }

        public void OnAcquire()
        {
            
        }

        /// <summary>
        /// Returned objects are reset so that stale references do not carry over into the next use.
        /// </summary>
        public void OnReturn()
        {
            Reset();
        }
    }

    /// <summary>
    /// A save hit resolved to live scene objects. decor and requiredDecorState are set only for
    /// decor hits.
    /// </summary>
    public class RuntimeSearchResult
    {
        public UIBuildingControl building;
        public RuntimeBuildingModule module;
        public ModulePointEntity waypointEntity;
        public InteractionFlags interactionFlags;
        public Decor decor;
        public DecorState? requiredDecorState;

        /// <summary>
        /// False whenever no state is required, as for module hits. Otherwise the live decor is
        /// asked whether it is in the required state and view.
        /// </summary>
        public bool IsInRequiredState { get { return requiredDecorState != null && decor.IsInState( requiredDecorState.Value ); } }
    }

    /// <summary>
    /// One search hit from static model data. For decor hits, point is the module point hosting the
    /// decor and decorState is the state and view holding the waypoint.
    /// </summary>
    public class ModelSearchResult : BRARIMEX.Collections.INativePoolObject
    {
        public static readonly BRARIMEX.Collections.NativeObjectPool<ModelSearchResult> Lazy
            = new BRARIMEX.Collections.NativeObjectPool<ModelSearchResult>();

        public BuildingEntity building;
        public BuildingModuleEntity module;
        public ModulePointEntity waypoint;
        public InteractionFlags interactionFlags;
        public ModulePointEntity point;
        public DecorState? decorState;

        /// <summary>
        /// Registers a creation delegate for this type with BRARIMEX.Factory when the type is first
        /// used.
        /// </summary>
        static ModelSearchResult()
        {
            BRARIMEX.Factory.Initialize<ModelSearchResult>( () => new ModelSearchResult() );
        }

        public void Reset()
        {
            building = null;
            module = null;
            waypoint = null;
            point = null;
            decorState = null;
            interactionFlags = InteractionFlags.None;
        }

        public void OnAcquire()
        {

        }
        /// <summary>
        /// Clears every field when the object goes back to the pool.
        /// </summary>
        public void OnReturn()
        {
            Reset();
        }
    }
}
