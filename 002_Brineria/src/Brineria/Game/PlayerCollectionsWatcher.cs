/*
 * Emits CollectionEvent.READY once for each collection that newly becomes ready, and PARTIAL for
 * each partial collection on every pass. A storage items update only sets Enabled. OnLateUpdate
 * clears it again and recalculates, so several updates before a late update lead to a single pass.
 * On a player switch both sets are reset and readyCollections is seeded with the collections
 * already full. The next pass then uses those as its baseline and does not announce them as new.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria;
using Brineria.MVCS;

namespace Brineria.Game
{
    public class PlayerCollectionsWatcher : RuntimeComponent, IInjectable, IEventInjection, IInitializingService
    {
        protected GameService game;
        protected HashSet<int> buffer;
        protected HashSet<int> wasReadyBefore;
        protected HashSet<int> readyCollections;

        public PlayerCollectionsWatcher()
        {
            buffer = new HashSet<int>(Int32Comparer.Default);
            wasReadyBefore = new HashSet<int>(Int32Comparer.Default);
            readyCollections = new HashSet<int>(Int32Comparer.Default);
        }

        public void InjectEvents(IEventDispatcher dispatcher)
        {
            dispatcher.Tie(Brineria.Game.Events.PlayerEvents.SWITCH, OnPlayerSwitch);
            dispatcher.Tie(PlayerStorage.ITEMS_UPDATE_EVENT, OnStorageUpdate);
        }

        public void Inject(IContext context)
        {
            context.AutoWire(ref game);
        }

        public void AfterPropertiesSet(IContext context)
        {
            // The component starts disabled until the first storage update.
            Enabled = false;
            Runtime.Submit(this);
        }

        public void RecalculateReadyCollections()
        {
            var player = game.Player;

            // The swap keeps the last pass's result as the baseline without allocating. The old
            // baseline, now in readyCollections, is then cleared for refilling.
            RefUtility.Swap(ref wasReadyBefore, ref readyCollections);
            readyCollections.Clear();

            var graciousCollections = DynamicArray<int>.Lazy.Get();
            CollectionItemTools.GetPartialCollections(player, readyCollections, graciousCollections);

            // buffer holds the ready collections minus the previous ones. Example: before {3,5},
            // now {5,7} gives READY for 7 only.
            buffer.Clear();
            buffer.UnionWith(readyCollections);
            buffer.ExceptWith(wasReadyBefore);

            if(buffer.Count > 0)
            {
                using(var enumerator = buffer.GetEnumerator())
                {
                    while(enumerator.MoveNext())
                    {
                        var collectionID = enumerator.Current;
                        var entity = GameData.Collections.GetByID(collectionID);
                        
                        CollectionEvent.READY.Emit(entity);
                    }
                }
            }

            // Let the world know the ones we're gracious with
            for(int i = 0; i < graciousCollections.size; ++i)
            {
                var entity = GameData.Collections.GetByID(graciousCollections.array[i]);
                CollectionEvent.PARTIAL.Emit(entity);
            }
        }

        public void OnLateUpdate()
        {
            Enabled = false;
            RecalculateReadyCollections();
        }

        private void OnStorageUpdate()
        {
            Enabled = true;
        }

        private void OnPlayerSwitch()
        {
            var player = game.Player;

            // Both sets are reset so the previous player's collections do not carry over.
            wasReadyBefore.Clear();
            readyCollections.Clear();
            
            CollectionItemTools.GetFullCollections(player, readyCollections);
        }
    }
}
