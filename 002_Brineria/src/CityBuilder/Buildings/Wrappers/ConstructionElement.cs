/*
 * Loads a construction asset through a persistent resource reference. It instantiates the asset
 * and prepares it for the build sequence: renderers, animation player, measured height, worker
 * spawn points taken from child names, retagged colliders and a view-blocking box. Every member
 * that touches gameObject or renderers depends on OnResourceLoaded having run with a non-null
 * asset. Appear and Disappear are coroutines: ground elements slide vertically by their measured
 * height, while base and floor elements play legacy Animation clips. Unload releases the reference
 * and destroys the instance.
 */
using Brineria;
using Brineria.Game;
using Brineria.ResourceSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brineria.Motion;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using MonobehaviorExtensions;

namespace CityBuilder.Buildings.Wrappers
{
    public class ConstructionElement
    {
        public GameObject gameObject;
        public List<ConstructionWorkerSpawn> spawnPoints;
        public Animation animationPlayer;
        public Renderer[] renderers;

        public float height;
        public float offsetHeight;
        public ConstructionElementSetup constructionElementSetup;
        public bool occupiedByWorkers;

        private GameObject viewBlocker;
        public readonly Reference.Persistent elementReference;

        /// <summary>
        /// The success callback is assigned before Active, so it is registered before the resource
        /// is handed to the reference.
        /// </summary>
        public ConstructionElement(ConstructionElementSetup setup, IResourceInfo resourceInfo)
        {
            constructionElementSetup = setup;
            elementReference = new Reference.Persistent();
            elementReference.success = OnResourceLoaded;
            elementReference.Active = resourceInfo;
        }

        public static string appearanceAnimationName = "appear";
        public static string disappearAnimationName = "disappear";
        public static string workerPrefix = "worker_";				//worker_A	...worker_Z

        #region Loading

        /// <summary>
        /// If the asset is null, it returns early and leaves gameObject, renderers and spawnPoints
        /// null. The order matters: renderers must be cached before GetConstructionFloorHeight and
        /// InitializeViewBlockers, which read the field rather than their parameter.
        /// </summary>
        private void OnResourceLoaded(Reference reference)
        {
            GameObject asset = reference.AsGameObject();
            if (asset == null)
            {
                return;
            }
            gameObject = GameObject.Instantiate(asset);
            animationPlayer = gameObject.transform.GetComponentInChildren<Animation>(true);
            renderers = gameObject.GetComponentsInChildren<Renderer>();
            height = GetConstructionFloorHeight(gameObject);
            offsetHeight = GetConstructionHeightOffset(gameObject);
            spawnPoints = GetSpawnPoints(gameObject);
            InitializeColliders(gameObject);
            InitializeViewBlockers(gameObject);
        }

        public void Unload()
        {
            elementReference.Active = null;
            gameObject.Destroy();
        }

        /// <summary>
        /// Null entries are skipped, which covers renderers destroyed since loading. Only the
        /// renderers cached at load time are affected.
        /// </summary>
        public void SetVisible(bool state)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                {
                    renderers[i].enabled = state;
                }
            }
        }

        #endregion

        #region Animating

        public virtual IEnumerator Appear()
        {
            // A child named exactly "C_R", searched with FindByMatch, is deactivated before any
            // appearance animation.
            Transform criticalChunk = gameObject.transform.FindByMatch((x) => x.name == "C_R");
            if (criticalChunk != null)
            {
                criticalChunk.gameObject.TrySetActive(false);
            }
            // The ground element is moved down by its own height, made visible, then slid back up
            // over 0.7 seconds. Example: at y = 10 with height 4, it starts at y = 6 and rises to
            // 10.
            if (constructionElementSetup.type == ConstructionElementType.Ground)
            {
                Vector3 from = this.gameObject.transform.position - Vector3.up * height;
                Vector3 to = this.gameObject.transform.position;
                this.gameObject.transform.position = from;
                this.SetVisible(true);
                yield return RoutineSyntax.AsProxy(gameObject.transform.LinearSmoothMove(from, to, 0.7f));
            }
            else if (constructionElementSetup.type == ConstructionElementType.Base || constructionElementSetup.type == ConstructionElementType.Floor)
            {
                // Without an Animation component or an "appear" clip, the element is shown at
                // once. Elements of type None fall through both branches and end without any
                // change in visibility.
                AnimationState animation = animationPlayer == null ? null : animationPlayer[appearanceAnimationName];
                if (animation == null)
                {
                    this.SetVisible(true);
                    yield break;
                }
                float animationDuration = animation.length;

                animationPlayer.Play(appearanceAnimationName);
                // Waits one frame after Play before enabling renderers, so they turn on only after
                // the clip has started.
                yield return null;

                SetVisible(true);

                // The coroutine ends after a fixed 0.3 seconds, independent of the clip length.
                yield return new WaitForSeconds(0.3f);
            }
        }

        public virtual IEnumerator Disappear()
        {
            // This mirrors Appear: the element slides down by its height over 0.7 seconds and only
            // then is hidden, so it ends up lowered and invisible.
            if (constructionElementSetup.type == ConstructionElementType.Ground)
            {
                Vector3 from = this.gameObject.transform.position;
                Vector3 to = this.gameObject.transform.position - Vector3.up * height;
                yield return RoutineSyntax.AsProxy(gameObject.transform.LinearSmoothMove(from, to, 0.7f));
                this.SetVisible(false);
                yield return null;
            }
            else if (constructionElementSetup.type == ConstructionElementType.Base || constructionElementSetup.type == ConstructionElementType.Floor)
            {
                AnimationState animation = animationPlayer == null ? null : animationPlayer[disappearAnimationName];
                if (animation == null)
                {
                    this.SetVisible(false);
                    yield break;
                }
                float animationDuration = animation.length;

                // The "disappear" clip plays for 0.3 seconds before the renderers are switched
                // off.
                animationPlayer.Play(disappearAnimationName);

                yield return new WaitForSeconds(0.3f);
                SetVisible(false);
                yield return null;
            }
        }

        #endregion Animating

        #region Utility

        protected List<ConstructionWorkerSpawn> GetSpawnPoints(GameObject constructionElement)
        {
            List<ConstructionWorkerSpawn> toReturn = new List<ConstructionWorkerSpawn>();
            // Searches the element's children and grandchildren. A name is split on '_':
            // "worker_A" gives animation "A", and "worker_A_x" also sets canReceiveSpeedup.
            // "worker_A_" has an empty third part, so canReceiveSpeedup stays false. Names with
            // more underscores are ignored.
            foreach (var trans in new TransformLevelByLevel(constructionElement.transform, TraverseDepth.DownToGrandchildren))
            {
                if (trans.name.StartsWith(workerPrefix))
                {
                    string[] nameSegments = trans.name.Split('_');
                    if (nameSegments.Length == 2)
                    {
                        ConstructionWorkerSpawn newItem = new ConstructionWorkerSpawn();
                        string workerSuffix = nameSegments[1];
                        newItem.animationName = workerSuffix;
                        // Offset and rotation are local to the spawn transform's parent, not to
                        // the element root.
                        newItem.offset = trans.localPosition;
                        newItem.eulerRotation = trans.localEulerAngles;
                        newItem.spawnTransform = trans;
                        toReturn.Add(newItem);
                    }
                    else if (nameSegments.Length == 3)
                    {
                        ConstructionWorkerSpawn newItem = new ConstructionWorkerSpawn();
                        string workerSuffix = nameSegments[1];
                        string isCapable = nameSegments[2];

                        newItem.animationName = workerSuffix;
                        newItem.canReceiveSpeedup = !string.IsNullOrEmpty(isCapable);
                        newItem.offset = trans.localPosition;
                        newItem.eulerRotation = trans.localEulerAngles;
                        newItem.spawnTransform = trans;
                        toReturn.Add(newItem);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Skinned renderers get updateWhenOffscreen so their bounds are current when measured; it
        /// is set back to false afterwards, whatever it was before.
        /// </summary>
        protected float GetConstructionFloorHeight(GameObject constructionFloor)
        {
            //turn on updateWhenOffscreen for skinned renderers so their bounds are up to date
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                SkinnedMeshRenderer skinned = r as SkinnedMeshRenderer;
                if (skinned != null)
                {
                    skinned.updateWhenOffscreen = true;
                }
            }
            //get height
            Bounds bounds = BoundsTools.GetRenderBounds(renderers, null);

            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                SkinnedMeshRenderer skinned = r as SkinnedMeshRenderer;
                if (skinned != null)
                {
                    skinned.updateWhenOffscreen = false;
                }
            }

            // The height is the vertical size of the combined render bounds. Ground elements move
            // by this value in Appear and Disappear.
            return bounds.size.y;
        }

        protected float GetConstructionHeightOffset(GameObject constructionFloor)
        {
            switch (constructionElementSetup.type)
            {
                case (ConstructionElementType.None): return 0;
                case (ConstructionElementType.Ground): return 0;
                // Base and Floor elements get the same fixed offset; the other types get zero.
                case (ConstructionElementType.Base): return 5.12f;
                case (ConstructionElementType.Floor): return 5.12f;
                default: return 0;
            }
        }

        protected void InitializeColliders(GameObject constructionFloor)
        {
            // Includes inactive children. Each GameObject carrying a collider is renamed
            // "clickarea" and moved to the UI layer.
            Collider[] list = gameObject.GetComponentsInChildren<Collider>(true);
            for (int i = 0, m = list.Length; i < m; i++)
            {
                var aCollider = list[i].gameObject;
                aCollider.name = "clickarea";
                aCollider.layer = (int)Layers.UI;
            }
        }

        /// <summary>
        /// ConstructionFloor gets a ViewBlocker with a collider around the structure
        /// </summary>
        protected void InitializeViewBlockers(GameObject gameObject)
        {
            // Elements without renderers get no view blocker.
            if (renderers.Length < 1) { return; }
            // The box starts from the first renderer's bounds; particle renderers after it are
            // skipped so particle spread does not enlarge the box.
            Bounds bigBounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                if (r is ParticleSystemRenderer)
                {
                    continue;
                }
                bigBounds.Encapsulate(r.bounds);
            }

            viewBlocker = new GameObject("ViewBlocker");
            viewBlocker.layer = (int)GameLayers.ViewBlocker;
            viewBlocker.transform.ChildTo(gameObject.transform);
            BoxCollider viewBlockerCollider = viewBlocker.AddComponent<BoxCollider>();
            viewBlockerCollider.center = bigBounds.center;
            viewBlockerCollider.size = bigBounds.size;

            // Only when construction alpha is enabled globally and the element type compares lower
            // than Base does it get an AlphaComponent, switched off and using the Override
            // enabling policy.
            if (AlphaComponent.ConstructionAlpha && constructionElementSetup.type < ConstructionElementType.Base)
            {
                AlphaComponent alphaComponent = AlphaComponent.Require(gameObject);
                alphaComponent.on = false;
                alphaComponent.enablingPolicy = AlphaComponent.EnablingPolicy.Override;
            }
        }

        #endregion Utility
    }

    /// <summary>
    /// One worker spawn point, filled in by GetSpawnPoints from a child named with the worker
    /// prefix; spawnTransform keeps the source child itself.
    /// </summary>
    public class ConstructionWorkerSpawn
    {
        public Vector3 offset;
        public Vector3 eulerRotation;
        public string animationName;
        public Transform spawnTransform;
        public bool canReceiveSpeedup;
    }
}
