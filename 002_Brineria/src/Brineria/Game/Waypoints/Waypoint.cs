using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.Config;
using Brineria.Game.Jobs;
using System;
using System.Collections.Generic;
using BRARIMEX.Extensions;

namespace Brineria.Game.Waypoints
{

    /// <summary>
    /// A waypoint of one building, placed from a config entry or made up from a bare position; the
    /// building owner is required, while the module and decor may be null.
    /// </summary>
    [Serializable]
    public class Waypoint : IDisposable, IObjectWithTags
    {
        /// <summary>
        /// Получить/Установить запись конфигурации о маршруте
        /// </summary>
        public ModulePointEntity Entity { get; protected set; }

        /// <summary>
        /// Получить слой маршрута
        /// </summary>
        public WaypointsLayerCode Layer { get { return Entity.WaypointLayer; } }
        /// <summary>
        /// Получить тип точки
        /// </summary>
        public WaypointType Type { get { return Entity.waypointType; } }
        /// <summary>
        /// Видна ли точка для NPC?
        /// </summary>
        public bool StateSwitch { get { return true; } }
        /// <summary>
        /// Unlike Interaction, this reads Entity without a null check, so it needs Entity to be
        /// set, which every constructor does.
        /// </summary>
        public Brineria.ObjectWithTags tags { get { return Entity.tags; } }
        public InteractionEntity Interaction { get { return Entity != null ? Entity.Interaction : null; } }
        public bool HasInteraction { get { return Interaction != null; } }
        public bool HasGreetingInteraction { get { return Interaction != null && Interaction.animation == InteractionEntity.Animations.Greeting; } }
        public bool HasSittingInteraction { get { return Interaction != null && Interaction.animation == InteractionEntity.Animations.Sitting; } }
        public bool IsOnRoad { get; protected set; }
        public UnityEngine.GameObject OverrideParent;
        public WaypointCategory category;

        /// <summary>
        /// Reads Entity.name directly, so debug output and comparer equality both depend on the
        /// entity name.
        /// </summary>
        public string Name { get { return this.Entity.name; } }

        /// <summary>
        /// Every public constructor funnels through here, so the group, owner, pose and road flag
        /// are always set before Module or Decor.
        /// </summary>
        private Waypoint(BuildingWaypoints owner, ModulePointEntity entity)
        {
            this.Entity = entity;

            // Only entries listing rest waypoints get a group, with this point as the one passed
            // in; without any, Group stays null and IsInGroup is false.
            if (entity.restWaypoints.IsNullOrEmpty() == false)
            {
                Group = new WaypointGroup(this);
            }

            Owner = owner;
            position = entity.position;
            // The entity keeps Euler angles, so they are turned into a quaternion once here rather
            // than on every read.
            rotation = UnityEngine.Quaternion.Euler(entity.rotation);
            // Worked out once from the tags at construction, so a later change to the entity tags
            // does not update IsOnRoad.
            IsOnRoad = TagUtility.HasTag(this, GameTags.ROAD_WAYPOINT);
        }

        int IObjectWithTags.Count
        {
            get
            {
                // A point whose entity has no tags counts as an empty tag set instead of throwing.
                return tags != null ? tags.Count : 0;
            }
        }

        bool IObjectWithTags.Contains(Tag value)
        {
            return tags != null && tags.Contains(value);
        }

        bool IObjectWithTags.IsSubsetOf(IObjectWithTags other)
        {
            return TagUtility.IsSubsetOf(tags, other);
        }

        bool IObjectWithTags.Overlaps(IObjectWithTags other)
        {
            return TagUtility.Overlaps(tags, other);
        }

        /// <summary>
        /// Builds a stand-alone point named fake_waypoint at a given pose; a default quaternion
        /// gives its own eulerAngles back as the stored rotation.
        /// </summary>
        public Waypoint(BuildingWaypoints owner, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation = default(UnityEngine.Quaternion))
            : this(owner, new ModulePointEntity() { name = "fake_waypoint", position = position, rotation = rotation.eulerAngles, type=ModulePointType.Waypoint })
        {
        }

        public Waypoint(BuildingWaypoints owner, ModulePointEntity entity, RuntimeBuildingModule module)
            : this(owner, entity)
        {
            Module = module;
        }

        public Waypoint(BuildingWaypoints owner, ModulePointEntity entity, Decor decor, RuntimeBuildingModule module)
            : this(owner, entity)
        {
            Decor = decor;
            Module = module;
        }

        /// <summary>
        /// Декорация к которой привязана точка
        /// </summary>
        public Decor Decor { get; protected set; }
        public bool IsOnDecor { get { return Decor != null; } }

        /// <summary>
        /// Фрагмент, к которому привязана точка
        /// </summary>
        public RuntimeBuildingModule Module { get; protected set; }
        public bool IsOnModule { get { return Module != null; } }

        /// <summary>
        /// Объект к которому привязана точка
        /// </summary>
        public BuildingWaypoints Owner { get; protected set; }

        /// <summary>
        /// Объект шаблона к которому привязана точка
        /// </summary>
        public CityBuilder.Buildings.Data.IPlacingBuilding Building { get { return Owner.Building; } }
        /// <summary>
        /// Объект обертки к которому привязана точка
        /// </summary>
        public CityBuilder.Buildings.Wrappers.PlacingWrapper Wrapper { get { return Owner.Wrapper; } }

        /// <summary>
        /// Позиция в мировых координатах
        /// </summary>
        public UnityEngine.Vector3 position;
        /// <summary>
        /// Ориентация мировых координатах
        /// </summary>
        public UnityEngine.Quaternion rotation;

        /// <summary>
        /// Походы в соседние вейпоинты
        /// </summary>
        [NonSerialized]
        public List<Waypoint> adjancent = new List<Waypoint>();

        public IAlphaContainer alphaContainer;

        /// <summary>
        /// Текущая работа
        /// </summary>
        public RuntimeJob RuntimeJob { get; set; }

        /// <summary>
        /// Точки в группе вейпоинтов
        /// </summary>
        public WaypointGroup Group { get; set; }

        /// <summary>
        /// Состоит ли точка в какой-либо группе
        /// </summary>
        public bool IsInGroup { get { return Group != null; } }

        /// <summary>
        /// True only for the point whose group names it as owner; group members other than the
        /// owner return false.
        /// </summary>
        public bool IsGroupOwner { get { return IsInGroup && Group.Owner == this; } }

        public bool Disposed { get; protected set; }
        public bool Busy { get; set; }

        /// <summary>
        /// Only sets a flag; lists that hold the point keep it, and CanBeWandered turns false so
        /// searches skip it.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
        }

        /// <summary>
        /// Портал
        /// </summary>
        public bool IsPortal { get { return (Type & WaypointType.Portal) != 0; } }
        /// <summary>
        /// Точка ведущая в зданиие
        /// </summary>
        public bool IsMainBuildingEntrance { get { return (Type & WaypointType.MainBuildingEntrance) != 0; } }
        /// <summary>
        /// Точка для взаимодействия NPC
        /// </summary>
        public bool IsProfWaypoint { get { return (Type & WaypointType.ProfessionalInteracion) != 0; } }
        /// <summary>
        /// A flag test like the others: one point may carry several types at once, so these
        /// properties can be true together.
        /// </summary>
        public bool IsWorkerWaypoint { get { return (Type & WaypointType.WorkerInteraction) != 0; } }
        /// <summary>
        /// Для прогулки NPC
        /// </summary>
        public bool IsPath { get { return (Type & WaypointType.Path) != 0; } }
        /// <summary>
        /// Маршрут выходящий из здания
        /// </summary>
        public bool IsExit { get { return (Type & WaypointType.Exit) != 0; } }
        /// <summary>
        /// Маршрут входящий в здание
        /// </summary>
        public bool IsEntarnce { get { return (Type & WaypointType.Entrance) != 0; } }
        /// <summary>
        /// Маршрут места появления
        /// </summary>
        public bool IsSpawn { get { return (Type & WaypointType.Spawn) != 0; } }
        /// <summary>
        /// Может ли NPC ходить 
        /// </summary>
        public bool CanBeWandered { get { return !Disposed && Owner != null && Owner.CanBeWandered; } }

        /// <summary>
        /// Получить отладочную информацию
        /// </summary>
        /// <returns></returns>
        public override string ToString() { return Name + " : " + Layer + " @ " + position; }
    }
}
