/*
 * Wraps a people item entity with a lazily loaded prefab instance that can be attached to a
 * transform and recycled through a pool. Load starts loading once, by assigning a resource from
 * GameResources to the nested PrefabReference. Its OnReferenceUpdate instantiates the prefab,
 * applies any pending attachment, sets LoadingStatus and settles the deferred handed out by
 * Promise. Attach may come before or after loading finishes: the parent is stored and applied
 * either at once or in OnSuccessfulLoad. OnAcquire reactivates the instance, while OnReturn
 * detaches, hides and resets it and rejects a waiting promise.
 */
using System;
using Brineria.ResourceSystem;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using MonobehaviorExtensions;
using Pool = BRARIMEX.Collections.Pool;

namespace Brineria.Game.AI {
    public class RuntimePeopleItem : IHavePool, IPoolObject {
        public class PrefabReference : Reference {
            /// <summary>
            /// Owning item; the reference writes load results straight into it.
            /// </summary>
            public readonly RuntimePeopleItem _;

            public PrefabReference(RuntimePeopleItem owner) {
                _ = owner;
            }

            /// <summary>
            /// When AsGameObject yields null, the load is marked Error and any waiting promise is
            /// rejected.
            /// </summary>
            protected override void OnReferenceUpdate() {
                var obj = active.AsGameObject();
                if (obj != null) {
                    _.GameObject = UnityEngine.Object.Instantiate(obj);
                    if (_.GameObject != null) {
                        _.OnSuccessfulLoad();
                    }

                    // Status becomes Loaded even if Instantiate returned null, so
                    // ResourceLoadingDone is true while GameObjectReady stays false.
                    _.LoadingStatus = LoadingStatus.Loaded;
                }
                else {
                    _.LoadingStatus = LoadingStatus.Error;
                }

                // Only a caller that asked for Promise before loading finished has a deferred to
                // settle.
                if (_.promise == null) return;

                if (_.promise.IsPending()) {
                    if (obj != null) {
                        _.promise.Resolve(_);
                    }
                    else {
                        _.promise.Reject("FAILED_TO_LOAD_OBJECT " + _.PeopleItemEntity.name);
                    }
                }

                // Cleared so a later Promise call either gets an already resolved promise or makes
                // a fresh deferred.
                _.promise = null;
            }
        }

        /// <summary>
        /// Created lazily by Promise and shared by all callers until the load settles or the item
        /// is returned or destroyed.
        /// </summary>
        protected Deferred<RuntimePeopleItem> promise;


        public readonly Reference resource;

        public RuntimePeopleItem(PeopleItemEntity peopleItemEntity) {
            PeopleItemEntity = peopleItemEntity;
            resource = new PrefabReference(this);
        }

        public Transform AttachedTo { get; protected set; }

        public string Position { get; protected set; }

        public PeopleItemEntity PeopleItemEntity { get; protected set; }

        public GameObject GameObject { get; protected set; }

        /// <summary>
        /// Resolved when resource loading is finished, with success or error.
        /// When successfully loaded GameObjectReady() will be true. 
        /// </summary>
        public IPromise<RuntimePeopleItem> Promise() {
            // After loading, on success or error, an already resolved promise is returned; callers
            // check GameObjectReady to tell the two apart.
            if(ResourceLoadingDone)
                return Defer.Resolve(this);

            // Repeated calls while loading reuse the same deferred.
            return promise ?? (promise = new Deferred<RuntimePeopleItem>());
        }
        
        /// <summary>
        /// Indicates if resource is loaded or error occurred while loading.
        /// </summary>
        public bool ResourceLoadingDone => LoadingStatus == LoadingStatus.Loaded || LoadingStatus == LoadingStatus.Error;

        public LoadingStatus LoadingStatus { get; protected set; }

        public bool IsAttached => AttachedTo != null;

        /// <summary>
        /// Null keeps the prefab's active state; a value is applied to the instance in
        /// OnSuccessfulLoad.
        /// </summary>
        public bool? ForceChangeStateOnLoad { get; protected set; }
        

        public void Attach(string peopleItemPosition, Transform parent) {
            Position = peopleItemPosition;
            Attach(parent);
        }

        public void Attach(Transform parent) {
            AttachedTo = parent;
            // Before the instance exists only AttachedTo is stored; OnSuccessfulLoad parents the
            // instance later.
            if (ResourceLoadingDone && GameObject != null) {
                GameObject.transform.ChildTo(AttachedTo, Vector3.zero, Vector3.zero);
                // Local scale one makes the instance take on its parent's scale.
                GameObject.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Unparents the instance but keeps it; clearing AttachedTo makes IsAttached false.
        /// </summary>
        public void DeAttach() {
            if (GameObject != null) {
                GameObject.transform.SetParent(null);
            }
            Position = null;
            AttachedTo = null;
        }

        public void Load() {
            // Loading starts only from None; in any other status, including Error, the call
            // returns.
            if(LoadingStatus != LoadingStatus.None)
                return;
            LoadingStatus = LoadingStatus.Loading;
            var assetUri = PeopleItemEntity.GetPrefabPath();
            // The result arrives through PrefabReference.OnReferenceUpdate.
            resource.Active = GameResources.RequireByUri(assetUri);
        }

        public void OnAcquire() {
            if (GameObject != null) {
                GameObject.SetActive(true);
            }
        }

        public void OnReturn() {
            DeAttach();
            if (GameObject != null) {
                GameObject.SetActive(false);
                // Alpha is reset so the next user gets the instance without leftover fading.
                var alpha = AlphaComponent.Require(GameObject);
                alpha.Reset();
            }

            // A caller still waiting on Promise is rejected rather than left pending.
            promise.TryReject("item returned in pool");
            promise = null;
        }

        public void OnDestroy() {
            // Drops the instance, the resource and the pending deferred; the deferred is not
            // rejected here.
            UnityEngine.Object.Destroy(GameObject);
            resource.Active = null;
            promise = null;
        }

        public Pool Pool { get; set; }

        public void Release() {
            if (Pool != null) {
                Pool.ReturnObject(this);
            }
        }

        /// <summary>
        /// Applies state set while loading was in progress: the pending parent and the forced
        /// active flag. It then rewinds animation and restores alpha; unlike Attach, scale is not
        /// reset.
        /// </summary>
        protected void OnSuccessfulLoad() {
            if (AttachedTo != null) {
                GameObject.ChildTo(AttachedTo, Vector3.zero, Vector3.zero);
            }

            if (ForceChangeStateOnLoad.HasValue) {
                GameObject.SetActive(ForceChangeStateOnLoad.Value);
            }
            
            var animation = GameObject.GetComponentInChildren<Animation>();

            if (animation != null) {
                animation.Rewind();
            }
            
            var alphaComponent = GameObject.GetRemoteComponent<AlphaComponent>();
            if (alphaComponent != null) {
                alphaComponent.RestoreAll();
                alphaComponent.shadowPolicy = AlphaComponent.ShadowPolicy.MoreZero;
            }
        }
    }
}
