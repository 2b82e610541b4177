/*
 * Animates resource icons flying across a canvas from a world-space start to a destination. Burst
 * queues a batch. Each LateUpdate walks the queue, and for each batch whose delay has passed it
 * takes a chunk of the remaining count and launches one pooled FlyingResource for it through Shot.
 * Each FlyingResource plays its move motion and calls finishCallback with its count once progress
 * passes 0.95. It hides itself when the motion completes. Pooled objects are cloned under a
 * "#objects" child that is created along with the first pool.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using Brineria.ResourceSystem;
using Brineria.Motion;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows;

namespace Brineria.Game.UI.uGUI
{    
    public class uGUIFlyingResources : uGUIController
    {
        /// <summary>
        /// Named prefab links filled by UILinks.InitLinks. FactoryOf clones only CommonEntity, and
        /// uses Default when that link is null.
        /// </summary>
        public class Linker : UILinksStore
        {
            public GameObject Default { get { return this["PREFAB_DEFAULT"]; } }
            public GameObject People { get { return this["PREFAB_PEOPLE"]; } }
            public GameObject Electro { get { return this["PREFAB_ELECTRO"]; } }
            public GameObject Ecology { get { return this["PREFAB_ECOLOGY"]; } }
            public GameObject Coins { get { return this["PREFAB_COINS"]; } }
            public GameObject XP { get { return this["PREFAB_XP"]; } }
            
            public GameObject CommonEntity { get { return this["PREFAB_GENERIC"]; } }
        }
        public readonly Linker _ = new Linker();

        public class FlyingResource : uGUIElement
        {
            public class FlyLinker : ButtonLinks
            {
                /// <summary>
                /// Requires the motion component under the "MOVE_MOTION" link. Its callback sets a
                /// 1.5 s sine ease-out, and the setup callback passed to Burst later overrides the
                /// duration.
                /// </summary>
                public TransformMoveMotion MoveMotion
                {
                    get
                    {
                        return RequireComponent<TransformMoveMotion>("MOVE_MOTION", null, x =>
                        {
                            x.Playback.Options.Duration(1.5f);
                            x.Playback.Ease.UseSineEase(EasingMode.EaseOut);
                        });                        
                    }
                }
            }
            
            public readonly FlyLinker _ = new FlyLinker();
            protected Reference iconRef;
            /// <summary>
            /// Progress stage read by LateUpdate: 0 waits for 0.8, 1 waits for 0.95, and 2 or more
            /// means done. ExecuteFly resets it to 0.
            /// </summary>
            protected int countOfResourceUpdate;
            
            protected Tickets.Ticket forceResourceButtonTicket;
            
            /// <summary>
            /// Number of resources this one icon stands for. It is passed to finishCallback and
            /// shown as text when showCount is set.
            /// </summary>
            public int elementCount;
            
            public string CountText
            {
                // Read from viewData and written through ViewData. Shot clears ViewData before its
                // setup callback runs, so only a value set in that callback is used for the
                // flight.
                get { return viewData.GetObject("COUNT_TEXT") as string; }
                set
                {
                    ViewData["COUNT_TEXT"] = value;
                }
            }
            
            public GameEntity item;
            public bool showCount;
            
            /// <summary>
            /// Defaults to a no-op so LateUpdate can call it without a null check.
            /// </summary>
            public Action<int> finishCallback = a => { };
        
            /// <summary>
            /// Starts or resumes the motion and registers OnMoveMotionComplete to hide the icon.
            /// The stage reset happens in the same call, so the next LateUpdate starts from stage
            /// 0.
            /// </summary>
            public void ExecuteFly()
            {
                var motion = _.MoveMotion;
                AnimateVisibility(true);
                motion.ContinueOrPlay();
                motion.WaitMotionComplete().Done(OnMoveMotionComplete);                
                countOfResourceUpdate = 0;
            }

            protected override void OnInitialize()
            {
                iconRef = Reference.Create(x => _.Icon.SetOverrideSprite(x.AsSprite()));
                UILinks.InitLinks(_, gameObject);                
                base.OnInitialize();
            }

            protected override void OnRepaint()
            {
                base.OnRepaint();
                
                if (showCount == true)
                {
                    // An explicit CountText takes priority. Otherwise the number is shown only for
                    // counts above one, formatted with "N0", so 1500 becomes "1,500" under an
                    // English culture; a count of one gets null text.
                    _.Value.SetText(CountText ?? (elementCount > 1 ? elementCount.ToString("N0") : null));   
                }
                else
                {
                    _.Value.SetText(string.Empty);         
                }
                
                // The item's icon is loaded through iconRef, whose callback sets it as the
                // override sprite of the Icon link.
                GameResources.NextSprite(iconRef, item.AsObject() as IHaveIcon);
            }

            protected override void OnDisable()
            {
                base.OnDisable();
                ReleaseDelayValues();
            }

            protected override void OnDestroy()
            {
                base.OnDestroy();
                ReleaseDelayValues();
            }
        
            /// <summary>
            /// Stage 0 only advances the counter. The callback fires at 0.95 progress, before the
            /// motion ends, and only once per flight because the stage then reaches 2. elementCount
            /// is read by the callback before ReleaseDelayValues sets it to zero.
            /// </summary>
            protected override void LateUpdate()
            {                
                base.LateUpdate();
                
                if (countOfResourceUpdate >= 2)
                {
                    return;
                }
                
                var motion = _.MoveMotion;
                
                switch (countOfResourceUpdate)
                {
                    case 0:
                    {
                        if (motion.Normalized >= 0.8f)
                        {
                            countOfResourceUpdate++;
                        }
                    } break;
                    case 1:
                    {                        
                        if (motion.Normalized >= 0.95f)
                        {                            
                            finishCallback(elementCount);                            
                            countOfResourceUpdate++;
                            ReleaseDelayValues();
                        }
                    } break;
                }
            }
            
            /// <summary>
            /// Sets elementCount to zero, so it has to run after finishCallback has read the count;
            /// it also runs on disable and destroy.
            /// </summary>
            private void ReleaseDelayValues()
            {
                if (elementCount == 0)
                {
                    return;
                }
                elementCount = 0;                
            }
            
            /// <summary>
            /// Turns off the ticket if one is set, then hides the icon.
            /// </summary>
            private void OnMoveMotionComplete()
            {
                if (forceResourceButtonTicket != null)
                {
                    forceResourceButtonTicket.IsActive = false;
                }
                
                AnimateVisibility(false);
            }
        }
        
        /// <summary>
        /// Pools are keyed by entity ID and created on demand by CreateObjectPool; objectReceiver
        /// is the parent of every clone.
        /// </summary>
        protected BRARIMEX.Collections.PoolDictionary<int, PoolComponent> objectPools;
        protected GameObject objectReceiver;

        /// <summary>
        /// A pending batch. Because this is a struct, LateUpdate writes the changed copy back into
        /// the queue.
        /// </summary>
        protected struct FlyBurst
        {
            public GameEntity item;
            public int count;
            public int maxCountPerBurst;
            public Action<FlyingResource> setup;
            public float delay;
            public float previousTime;
            public bool showCount;
        }        
        protected List<FlyBurst> queue;

        protected uGUIFlyingResources()
        {
            queue = new List<FlyBurst>();
            objectPools = new AnonymousPoolDictionary<int, PoolComponent>(CreateObjectPool);
        }

        protected override bool RequireCanvas
        {
            get { return true; }
        }

        protected override void OnInitialize()
        {
            gameObject.SetActive(true);
            UILinks.InitLinks(_, gameObject);
            base.OnInitialize();
        }

        /// <summary>
        /// The zero-size RectTransform child anchored at the bottom-left corner is created once and
        /// shared by all pools. Each pool uses the same generic prefab whatever its key, so the key
        /// only keeps a separate pool per entity ID.
        /// </summary>
        private Pool<PoolComponent> CreateObjectPool(PoolDictionary<int, Pool<PoolComponent>, PoolComponent> creator, int key)
        {
            if (objectReceiver == null)
            {
                objectReceiver = new GameObject("#objects");
                RectTransform rt = objectReceiver.AddComponent<RectTransform>();
                rt.SetParent(transform);                
                rt.ResetLocalMatrix();
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                rt.sizeDelta = Vector2.zero;
            }
            // Initializes the controller so that its links are filled before FactoryOf reads
            // _.CommonEntity.
            Initialize();
            var pool = new UnityObjectPool<PoolComponent>(new StackRepository<PoolComponent>());
            pool.Factory = x => FactoryOf(_.CommonEntity);
            return pool;
        }

        private PoolComponent FactoryOf(GameObject source)
        {
            // Falls back to the Default prefab when the generic link is null. Each clone gets
            // CanFade set and Transparency 1.0.
            GameObject uObject = (source ?? _.Default).CloneTo(objectReceiver);
            var flyRes = uObject.RequireComponent<FlyingResource>();
            flyRes.CanFade = true;
            flyRes.Transparency = 1.0f;
            return uObject.RequireComponent<PoolComponent>();
        }

        /// <summary>
        /// Launches one icon at once without going through the queue, and does nothing if the pool
        /// returns no object. The setup callback runs after ViewData is cleared and the count
        /// fields are set, so it can override the count text, the motion and the callback before
        /// the flight starts.
        /// </summary>
        public void Shot(GameEntity item, int count, Action<FlyingResource> setup, bool showCount)
        {
            var flyResource = GetFlyResource(item);
            if (flyResource == null)
            {
                return;
            }
            
            flyResource.ViewData.Clear();
            flyResource.elementCount = count;
            flyResource.showCount = showCount;
            
            if (setup != null)
            {
                setup.Invoke(flyResource);
            }
            
            flyResource.ExecuteFly();
        }
        
        /// <summary>
        /// Only adds the batch to the queue, and nothing flies before the next LateUpdate. With
        /// previousTime at -1 the first chunk is due when time reaches delay - 1, which is almost
        /// always at once. maxCountPerBurst is a random value from Next(2, 4).
        /// </summary>
        protected void Burst(GameEntityCount item, Action<FlyingResource> setup, float delay = 0.15f, bool showCount = true)
        {
            Initialize();
            
            var burst = new FlyBurst {
                item = item.entity,
                setup = setup,
                count = item.count, 
                delay = delay, 
                previousTime = -1.0f, 
                maxCountPerBurst = BRARIMEXMath.Random.Next(2, 4), 
                showCount = showCount
            };
            
            queue.Add(burst);
        }
        
        /// <summary>
        /// The setup closure returns early when the icon is a destroyed Unity object, dest is null,
        /// or there is no motion, and the icon then flies with its current motion settings.
        /// Otherwise it sets the duration, fixed from and to points and world space. The
        /// destination point is read when each icon launches, not when the batch is queued.
        /// </summary>
        public void Burst(GameEntityCount item, Vector3 from, IFlyResourceDestenation dest, float delay = 0.15f, float duration = 2.0f, bool showCount = true)
        {
            Burst(item, (x) =>
            {
                if (!x)
                {
                    return;
                }
                if (dest == null)
                {
                    return;
                }
                
                TransformMoveMotion motion = x._.MoveMotion;

                if (motion == null)
                {
                    return;
                }

                motion.Playback.Options.duration = duration;
                motion.from.UseConstant(from);
                motion.to.UseConstant(dest.DestenationTransform.CenterPoint());
                motion.coordinates = Space.World;                                
                // A null FinishCallback becomes a no-op, so LateUpdate does not need a null check.
                x.finishCallback = dest.FinishCallback ?? (a => {});
            }, delay, showCount);
        }

        protected int CalculateMaxCountPerBurst(GameEntity item, int count)
        {
            return BRARIMEXMath.Random.Next(2, 4);
        }

        /// <summary>
        /// Returns null when the pool for the entity's ID gives no object; Shot then skips the
        /// launch.
        /// </summary>
        protected FlyingResource GetFlyResource(GameEntity type)
        {
            PoolComponent component = objectPools.TryGetObject(type.ID);
            if (component == null)
            {
                return null;
            }
            FlyingResource flyRes = component.RequireComponent<FlyingResource>();
            flyRes.item = type;
            return Safely(flyRes);
        }

        /// <summary>
        /// Walks the queue backwards so that RemoveAt does not shift entries that are still
        /// unvisited.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            
            if (queue.Count < 1) return;
            
            float time = UnityEngine.Time.time;
            for (int i = queue.Count - 1;  i >= 0; i--)
            {
                var burst = queue[i];
                if (burst.previousTime + burst.delay > time) continue;
                
                int maxCountPerBurst = burst.maxCountPerBurst;

                // maxCountPerBurst decreases with each large chunk, so it is clamped to 1 to keep
                // the division valid.
                if (maxCountPerBurst < 1)
                {
                    maxCountPerBurst = 1;
                }

                int currentCount = 1;

                if (burst.count > maxCountPerBurst)
                {
                    // Example with count 10 and max 3: ceil(10/3) = 4 leaves 6 with max 2. Then
                    // ceil(6/2) = 3 leaves 3 with max 1. Then ceil(3/1) = 3 leaves 0 and the batch
                    // is removed, giving icons of 4, 3 and 3.
                    currentCount = Mathf.CeilToInt((float)burst.count / (float)maxCountPerBurst);

                    if (currentCount > burst.count)
                    {
                        currentCount = burst.count;
                    }

                    burst.count -= currentCount;
                    burst.maxCountPerBurst--;
                    
                }
                else
                {
                    // Once the count is no larger than the max, each step sends a single item; for
                    // example, count 2 with max 3 gives two icons of 1.
                    currentCount = 1;
                    burst.count--;
                }
                
                Shot(burst.item, currentCount, burst.setup, burst.showCount);
                
                // The delay is measured between chunks of the same batch, starting from this
                // launch.
                burst.previousTime = time;
                
                if (burst.count <= 0)
                {
                    queue.RemoveAt(i);
                }
                else
                {
                    queue[i] = burst;
                }
            }
        }
    }
}
