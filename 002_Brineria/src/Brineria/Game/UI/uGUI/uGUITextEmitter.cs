/*
 * Shows short floating texts at a screen point. Each emit takes a pooled copy of the FLY_TEXT
 * template, sets its text and size, and moves it 125 units upward in world space. A FlyText fades
 * out when its move ends and releases its GameObject through TryRelease once it turns invisible.
 * Copies are built on demand under a lazily made #objects child of the emitter.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI
{
    /// <summary>
    /// Контроллер высылающий по одному объекту с текстом
    /// </summary>
    public class uGUITextEmitter : uGUIController
    {
        #region static

        protected static readonly Vector3 DefaultOffset = new Vector3(0f, 125, 0);

        #endregion

        #region properties

        protected override bool RequireCanvas { get { return true; } }

        #endregion

        #region fields

        protected readonly Linker _ = new Linker();

        #endregion

        #region UIController

        protected uGUITextEmitter()
        {
            // The stack-backed pool builds new entries through CreateFlyText when it has none to
            // hand out.
            objectPool = new UnityObjectPool<PoolComponent>(new StackRepository<PoolComponent>())
            {
                Factory = CreateFlyText
            };
        }

        protected override void OnInitialize()
        {
            gameObject.SetActive(true);
            UILinks.InitLinks(_, gameObject);
            base.OnInitialize();
            // Ensures a reference scaler that uses physical scaling and leaves delta size alone.
            UnityTools.RequireComponent(this, (uGUIRectReferenceScale x) =>
            {
                x.adjustDeltaSize = false;
                x.ScaleType = uGUIRectReferenceScale.Scaling.Physical;
            });
        }

        #endregion

        #region send text

        /// <summary>
        /// Отправить текст, указанный в параметре <paramref name="text"/>, из позиции указателя <paramref name="pointer"/>.
        /// </summary>
        public void EmitByPointer(string text, PointerEventData pointer)
        {
            // A null pointer emits nothing.
            if (pointer != null) Emit(text, pointer.position);
        }

        public void EmitByMouse(string text)
        {
            // Input.mousePosition is in screen pixels, the same space as pointer positions.
            var position = Input.mousePosition;
            Emit(text, position);
        }

        public void EmitByPosition(string text, Vector3 position)
        {
            Emit(text, position);
        }

        private void Emit(string text, Vector3 position)
        {
            var obj = GetFlyText();
            // Nothing is shown when the pool hands back no object.
            if (obj == null) return;

            obj.Position = position;
            obj.AnimateVisibility(true);
            obj._.Label.SetText(text);
            // The size is fitted after the text is set, so the box matches the new string.
            uGUITools.FitSizeToText(obj._.Label as Text);

            var motion = obj._.MoveMotion;
            motion.coordinates = Space.World;
            motion.from.UseConstant(position);
            // Start and end are fixed constants; for example, a text emitted at (100, 200, 0)
            // travels to (100, 325, 0).
            motion.to.UseConstant(position + DefaultOffset);

            obj.Emit();
        }

        #endregion

        #region internal

        public class FlyText : uGUIElement
        {
            public readonly FlyLinker _ = new FlyLinker();

            public class FlyLinker : ButtonLinks
            {
                public TransformMoveMotion MoveMotion
                {
                    get
                    {
                        // When the component is added here, it is given a 1.5 duration and a sine
                        // ease-out.
                        return this.RequireComponent<TransformMoveMotion>("MOVE_MOTION", null,
                            (x) =>
                            {
                                x.Playback.Options.Duration(1.5f);
                                x.Playback.Ease.UseSineEase(EasingMode.EaseOut);
                            });
                    }
                }
            }

            public void Emit()
            {
                var motion = _.MoveMotion;

                AnimateVisibility(true);
                motion.PlayMotion(true);
                motion.WaitMotionComplete().Done(OnMoveMotionComplete);
                // Moving it to the last sibling draws it above earlier texts under the same
                // parent.
                transform.SetAsLastSibling();
            }

            protected override void OnInitialize()
            {
                UILinks.InitLinks(_, gameObject);
                base.OnInitialize();
            }

            protected override void OnVisibleChanged()
            {
                base.OnVisibleChanged();
                if (Visible) return;
                // Once hidden, the object is released through TryRelease, which ends this text's
                // run.
                gameObject.TryRelease();
            }

            private void OnMoveMotionComplete()
            {
                AnimateVisibility(false);
            }
        }

        protected readonly Pool<PoolComponent> objectPool;
        protected GameObject objectReceiver;

        private FlyText GetFlyText()
        {
            var obj = objectPool.Get();
            if (obj == null) return null;
            var flyText = obj.RequireComponent<FlyText>();
            // Reused objects come back hidden from their last run, so fading and transparency are
            // reset here.
            flyText.CanFade = true;
            flyText.Transparency = 1f;
            return Safely(flyText);
        }

        private PoolComponent CreateFlyText(UnityObjectPool<PoolComponent> pool)
        {
            // The container is made once and reused for every later copy.
            if (objectReceiver == null)
            {
                objectReceiver = new GameObject("#objects");
                var objectReceiverTransform = objectReceiver.transform;
                objectReceiverTransform.SetParent(transform);
                objectReceiverTransform.localPosition = Vector3.zero;
                objectReceiverTransform.localScale = Vector3.one;
            }

            // Initialize binds the links so FlyTextSource can be read even when the pool asks for
            // an object before this emitter has initialized.
            Initialize();
            var source = UnityTools.CloneTo(_.FlyTextSource, objectReceiver);
            source.RequireComponent<FlyText>();

            return source.RequireComponent<PoolComponent>();
        }
        #endregion

        #region Unity

        public class Linker : UILinksStore
        {
            public GameObject FlyTextSource
            { get { return this["FLY_TEXT"]; } }
        }

        #endregion
    }
}
