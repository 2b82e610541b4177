/*
 * Puts a 3D model of a professional into a RectView3D UI container and starts an animation on it.
 * SetupProfAnimation takes the UI model of the player's last outfit for that professional, else
 * the outfit of the professional's NPC entity, else a view built by NpcViewManager. It turns the
 * model 180 degrees and picks the first reaction the animation player accepts. It then sets up the
 * animator and skinned meshes for display in the UI, and starts a coroutine that hands the model
 * to the container and plays the animation a frame later. It returns a key made from the id and
 * the reaction list. NextAsset loads a GameObject asset into the container through
 * AutoUnityRefrences.
 */
using CityBuilder.Buildings.Wrappers;
using Promises;
using System;
using System.Collections;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Rendering;
using Brineria;
using Brineria.Game;
using Brineria.UI;
using Brineria.ResourceSystem;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.Game.AI;

namespace Project.Game.UI.uGUI.Controllers
{
    public static class RectView3dExtensions
    {
        /// <summary>
        /// Сгинерировать строку-ключ для проигрывания анимации у профессионала
        /// </summary>
        /// <param name="profId">id profа</param>
        /// <param name="animations"> список, в порядке убывания приоритета, анимаций</param>
        public static string GetKey(this int profId, string[] animations)
        {
            // Example: id 7 with {"idle", "wave"} gives "7_idle-wave", and null animations give
            // "7_".
            string key = profId + "_";
            key += animations != null ? String.Join("-", animations) : String.Empty;
            return key;
        }

        /// <summary>
        /// Returns null when there is no active player or no staff data for the professional.
        /// Otherwise it looks up the outfit by the stored LastOutfitEntity ID.
        /// </summary>
        private static OutfitEntity GetCurrentOutfit(ItemEntity prof)
        {
            var player = GameService.ActivePlayer;
            if (player == null) return null;
            var profData = player.Staff.GetProf(prof);
            if (profData == null) return null;
            var outfitEntityId = profData.LastOutfitEntity;
            return GameData.OutfitEntities.GetByID(outfitEntityId);
        }

        /// <summary>
        /// Установить анимацию для профессионала из ItemEntity
        /// </summary>
        public static string SetupProfAnimation(this RectView3D container, int profId, params string[] reactions)
        {
            ItemEntity prof = GameData.GetProfessionalById(profId);
            var currentOutfit = GetCurrentOutfit(prof);        
            GameObject viewTemplate = null;
            CreatureEntity npcEntity = null;
            if (currentOutfit != null)
            {
                viewTemplate = Resources.Load<GameObject>(currentOutfit.uiModel);  
            }
            // Если такого outfit-а нет, то берем первый попавшийся
            if (viewTemplate == null)
            {
                // Returns null before creating anything when the professional has no NPC entity.
                // npcEntity stays set for the NpcViewManager fallback used when this outfit's
                // model also fails to load.
                npcEntity = NpcEntityTools.Mono.Get(prof);
                if (npcEntity == null) return null;
                currentOutfit = NpcOutfitTools.Mono.GetOutfit(npcEntity);
                viewTemplate = Resources.Load<GameObject>(currentOutfit.uiModel);
            }
            GameObject view;
            if (viewTemplate != null)
            {
                view = GameObject.Instantiate(viewTemplate);
            }
            else
            {
                view = NpcViewManager.Mono.CreateView(npcEntity).Model;
            }
            
            view.transform.localEulerAngles = new Vector3(0, 180, 0);
            string animationName = String.Empty;

            MecanimAnimationPlayer player = MecanimAnimationPlayer.Get(view);
            if (reactions != null)
            {
                // Reactions are tried in priority order. The first one for which ForceNext returns
                // animation info is used. If none does, animationName stays empty and a warning is
                // logged, but the model is still shown.
                for (int i = 0, count = reactions.Length; i < count; i++)
                {
                    var currentReaction = reactions[i];
                    var currentAnimationInfo = player.ForceNext(currentReaction);
                    if (currentAnimationInfo == null)
                    {
                        continue;
                    }
                    animationName = currentReaction;
                    break;
                }
            }

            if (String.IsNullOrEmpty(animationName))
            {
                Debug.LogWarning(string.Format("Missed animation \"{0}\" for prof: {1}", reactions, profId));
            }

            Animator animator = player.AnimatorComponent;
            // AlwaysAnimate keeps the animator running whatever the renderers' visibility, and
            // PlayAnimation disables the renderers for a frame.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            // The pooled list is returned when disposed. The true argument includes skinned meshes
            // on inactive children.
            using (var skinnedMeshRendererArray = DynamicArray<object>.Get())
            {
                view.transform.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true, skinnedMeshRendererArray);

                for (int i = 0; i < skinnedMeshRendererArray.size; i++)
                {
                    SkinnedMeshRenderer currentMesh = skinnedMeshRendererArray.array[i] as SkinnedMeshRenderer;

                    if (currentMesh == null)
                    {
                        continue;
                    }

                    // Keeps bounds updated off screen, turns off shadow casting and receiving, and
                    // skins with up to four bones per vertex.
                    currentMesh.updateWhenOffscreen = true;
                    currentMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    currentMesh.receiveShadows = false;
                    currentMesh.quality = SkinQuality.Bone4;
                }
            }            
            // The coroutine is started and not awaited, so the key is returned before the model
            // reaches the container.
            PromiseHelpers.AsPromise(PlayAnimation(animationName, player, container, view));
            return GetKey(profId, reactions);
        }

        /// <summary>
        /// The renderers are disabled before the view is handed to the container. One frame later
        /// the animation starts instantly and the renderers are restored, so the model is not seen
        /// before its animation begins. The container is then resized.
        /// </summary>
        static IEnumerator PlayAnimation(string animationName, MecanimAnimationPlayer player, RectView3D container, GameObject view)
        {
            var disableRenderers = view.DisableRenderers();
            if (view == null) yield break;
            container.SetNextView(view);
            yield return null;
            PromiseHelpers.AsPromise(player.Play(new MecanimPlaybackParams() { actionType = animationName, forceInstant = true, fireAndForget = true }));
            disableRenderers.TryDispose();
            container.Resize();
        }

        /// <summary>
        /// Default callback: instantiates the loaded asset as a GameObject and passes the copy to
        /// SetNextView.
        /// </summary>
        public readonly static Action<UnityEngine.Object, IResourceInfo> ModifyRectView3D = (o, x) => ((RectView3D)o).SetNextView(UnityEngine.Object.Instantiate((x.AsGameObject()))); 

        public static bool NextAsset(this RectView3D container, AssetUri uri, Action<UnityEngine.Object, IResourceInfo> callback = null)
        {
            // Passes "SetNextView" and the GameObject type to AutoUnityRefrences and returns the
            // result of Next.
            return AutoUnityRefrences.Default.Next(container, "SetNextView", uri, typeof(GameObject), callback ?? ModifyRectView3D);
        }
    }
}
