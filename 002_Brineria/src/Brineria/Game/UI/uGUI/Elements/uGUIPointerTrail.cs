/*
 * A pooled marker that appears at a pointer position, shrinks to nothing over half a second, then
 * hides and returns itself to a static pool. Get pops a pooled instance or clones the registry's
 * prototype. Play initializes the trail, switches the visible child between DEFAULT and REJECT,
 * places it at the pointer and restarts the timeline. LateUpdate shrinks the trail from a default
 * size shared by all instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Elements
{
    public class uGUIPointerTrail : uGUIElement
    {
        public enum TextureType { Default, Reject }

        [System.Serializable]
        public struct KeyValue
        {
            public TextureType  key;
            public Sprite       value;
        }

        /// <summary>
        /// Captured from the first instance that initializes, after any mobile scaling, and shared
        /// by every trail.
        /// </summary>
        protected static System.Nullable<Vector2>			defaultSize;

        protected readonly UILinksStore 					_				= new UILinksStore();
        protected Timeline 									timeline;
        protected TextureType 								activeType;

        public uGUIPointerTrail()
        { }

        /// <summary>
        /// Shared by all trails. A trail pushes itself back here when its timeline stops advancing.
        /// </summary>
        protected static Stack<uGUIPointerTrail> objectPool = new Stack<uGUIPointerTrail>();
        public static uGUIPointerTrail Get()
        {
            if(objectPool.Count > 0)
                return objectPool.Pop();
            return uGUIRegistry.Mono.GetObject<uGUIPointerTrail>().CloneAsIs();
        }

        public void Play(PointerEventData pointer)
        {
            Play(pointer, TextureType.Default);
        }

        public void Play(PointerEventData pointer, TextureType textureType)
        {
            // Runs initialization first, so a freshly cloned trail has its links and the default
            // size before its children are toggled.
            Initialize();

            // Children are switched only on a change of type. activeType starts as Default, whose
            // child OnInitialize has already activated.
            if(textureType != activeType)
            {
                _[GetKey(activeType)].TrySetActive(false);
                _[GetKey(textureType)].TrySetActive(true);
                activeType			= textureType;
            }

            Visible = true;
            Position			= pointer.position;
            
            timeline.Play(true);
        }

        protected override void OnInitialize()
        {
            this._.InitLinks();
            base.OnInitialize();
            // On mobile the size grows 2.5 times before defaultSize is captured; 40 becomes 100,
            // for example.
            if(BRARIMEX.UI.UIScale.IsMobile)
                Size				*= 2.5f;

            // Добавляем компонент который подгоняет размер объекта под параметры канваса
            gameObject.RequireComponent<uGUIRectReferenceScale>(x =>
            {
                x.adjustDeltaSize	= false;
                x.ScaleType			= uGUIRectReferenceScale.Scaling.Physical;
            });
            uGUIRaycastExclude.CreateHierarchy(this);
            if(defaultSize == null)
                defaultSize = RectTransform.GetLocalSize();
            _[GetKey(TextureType.Default)].Activate(false);
            _[GetKey(TextureType.Reject)].Activate(false);
            _[GetKey(activeType)].Activate(true);
        }

        protected override void Awake()
        {
            base.Awake();
            timeline = new Timeline()
            {
                IsPlaying = false,
                Duration = 0.5f
            };
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // The size goes linearly from the default size to zero: a 100x100 trail is 50x50 at
            // normalized 0.5. If no default size was captured, it starts from 50x50.
            if(timeline.Advance(Time.deltaTime))
                Size = Motion.Tween.Lerp(defaultSize ?? (Vector2)(Vector3.one * 50f), Vector2.zero, timeline.Normalized);
            else
            {
                Visible = false;
                // Once the timeline stops advancing, the trail hides and becomes available to Get
                // again.
                objectPool.Push(this);
            }
        }

        // Hacky
        protected static string GetKey(TextureType textureType)
        {
            // Maps a texture type to the link name of its child object; unknown values give null.
            switch(textureType)
            {
                case TextureType.Default:		return "DEFAULT";
                case TextureType.Reject:		return "REJECT";
                default:						return null;
            }
        }
    }
}
