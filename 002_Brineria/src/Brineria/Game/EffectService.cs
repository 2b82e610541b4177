/*
 * Gives out pooled effect objects keyed by resource path. Lookups by ID, name or event type
 * resolve to an effect entry whose Path selects a pool, and the pool dictionary creates that pool
 * on first use. Returned objects are parented under an inactive "[GFX]" root kept across scene
 * loads; acquired objects are detached from it.
 */
using CityBuilder;
using System;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class EffectService
    {
        #region Instance Members
        protected UnityEngine.Transform root;
        protected PoolDictionary<string, PoolComponent> effectsPoolDictionary;
        #endregion

        public EffectService()
        {
            effectsPoolDictionary = new AnonymousPoolDictionary<string, PoolComponent>(CreateEffectsPool);
        }

        /// <summary>
        /// An unknown ID throws, while the name and event lookups return null when nothing matches.
        /// </summary>
        public PoolComponent CreateEffectByID(int effectID)
        {
            var entity = GameData.Effects.GetByID(effectID);
            if (entity == null)
            {
                throw new Exception(String.Format("Effect entity with ID \"{0}\" does not exist!", effectID));
            }

            return effectsPoolDictionary.TryGetObject(entity.Path, true);
        }

        public PoolComponent CreateEffectByName(string effectName)
        {
            var entity = GameData.Effects.GetByKey2(effectName);
            if (entity != null)
            {
                return effectsPoolDictionary.TryGetObject(entity.Path, true);
            }
            return null;
        }

        public PoolComponent CreateEffectByEvent(string effectEventType)
        {
            var entity = GameData.EffectEvents.GetByName(effectEventType);
            if (entity != null)
            {
                // The event entry resolves to an effect ID, so an event pointing at a missing
                // effect throws here.
                return CreateEffectByID(entity.EffectID);
            }
            return null;
        }

        /// <summary>
        /// The root is created once, on the first pool, and is shared by all pools.
        /// </summary>
        protected Pool<PoolComponent> CreateEffectsPool(PoolDictionary<string, Pool<PoolComponent>, PoolComponent> creator, string path)
        {
            var pool = new EffectPool(path, new QueueRepository<PoolComponent>());

            if (root == null)
            {
                var rootGameObject = new UnityEngine.GameObject("[GFX]");
                // Children of an inactive object are inactive in the hierarchy, so parked effects
                // stay hidden.
                rootGameObject.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(rootGameObject);
                root = rootGameObject.transform;
            }

            pool.Acquired += OnObjectAcquire;
            pool.Returned += OnObjectReturn;
            return pool;
        }

        private void OnObjectAcquire(Pool<PoolComponent> pool, PoolComponent component)
        {
            component.transform.parent = null;
        }

        private void OnObjectReturn(Pool<PoolComponent> pool, PoolComponent component)
        {
            component.transform.parent = root;
        }
    }
}
