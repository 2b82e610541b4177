/*
 * Holds one buff as applied in play: its BuffEntity definition, its BuffConfig values and an owner
 * object. DropSuccessful rolls a drop against config.probability read as a percentage. Buildings
 * and Jobs parse semicolon-separated ID lists from the entity's data on first access and cache
 * them. The static event templates come from the "game/buff" scope and cover apply, added, changed
 * and removed notifications.
 */
using System.Collections.Generic;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brineria.Game
{
    /// <summary>
    /// Player's buff instance.
    /// </summary>
    public class RuntimeBuff
    {

        #region Methods

        public static bool DropSuccessful(RuntimeBuff item)
        {
            // Probability is a percentage. For example, 25 gives 0.25, so the roll succeeds when
            // Random.value is at most 0.25; 100 always succeeds.
            float chanceOfDrop = item.config.probability / 100f;
            return Random.value <= chanceOfDrop;

        }

        public BuffType Type
        {
            // None when no entity is set.
            get { return entity != null ? entity.Type : BuffType.None; }
        }

        /// <summary>
        /// Only a PlayerPet owner yields an entity; a null owner or any other owner type gives
        /// Void.
        /// </summary>
        public GameEntity GetOwnerAsEntity()
        {
            if( owner == null ) 
            {
                return GameEntity.Void;
            }

            PlayerPet pet = owner as PlayerPet;
            if( pet != null)
            {
                return pet.PetEntity;
            }

            return GameEntity.Void;
        }

        public override string ToString()
        {
            return string.Format("Buff: {0} prob: {1} val: {2} own: {3}", entity, config.probability, config.value, GetOwnerAsEntity());
        }

        #endregion
        #region Fields

        public BuffEntity entity;
        public BuffConfig config;
        public object     owner;

        /// <summary>
        /// Null until the matching property is first read.
        /// </summary>
        protected HashSet<int> buildings, jobs;

        public HashSet<int> Buildings
        {
            get
            {
                // Parsed once from the entity's "BUILDING_ID" text; later changes to the entity
                // data are not picked up.
                if( buildings == null )
                {
                    buildings = new HashSet<int>();
                    ((TextPiece)entity.data.Text( "BUILDING_ID" )).ParseCSV<int>( ';', TextPiece.TryInt32, buildings );
                }
                return buildings;
            }
        }

        public HashSet<int> Jobs
        {
            get
            {
                // Parsed once from the entity's "JOB_ID" text, split on ';'.
                if( jobs == null )
                {
                    jobs = new HashSet<int>();
                    ((TextPiece)entity.data.Text( "JOB_ID" )).ParseCSV<int>( ';', TextPiece.TryInt32, jobs );
                }
                return jobs;
            }
        }

        private static readonly IEventScope routes = EventScopeFactory.OfType( typeof(RuntimeBuff), "game/buff" );

        /// <summary>
        /// The apply event is registered under the "/level-up" route and also carries a BuffState.
        /// </summary>
        public static readonly EventTemplate<RuntimeBuff,BuffState> APPLY = (EventTemplate<RuntimeBuff,BuffState>) routes.Require("/level-up");
        public static readonly EventTemplate<RuntimeBuff> ADDED   = (EventTemplate<RuntimeBuff>) routes.Require("/added");
        public static readonly EventTemplate<RuntimeBuff> CHANGED = (EventTemplate<RuntimeBuff>) routes.Require("/changed");
        public static readonly EventTemplate<RuntimeBuff> REMOVED = (EventTemplate<RuntimeBuff>) routes.Require("/removed");

        #endregion
    }
}
