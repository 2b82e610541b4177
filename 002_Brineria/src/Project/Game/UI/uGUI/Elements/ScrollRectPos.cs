/*
 * Applies a requested scroll position one frame late, on the second dirty LateUpdate. Setting
 * either normalized position stores it and marks that axis dirty. LateUpdate counts dirty frames,
 * writes the dirty axes to the ScrollRect on the second one, then resets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Elements
{
    /// <summary>
    /// Скролл, который можно автомтически позиционировать в нужном положении в долгую из-за неизвестной внешней зависимости
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectPos : MonoBehaviour
    {
        protected bool vDirtyFlag = false;
        protected bool hDirtyFlag = false;
        protected int frames = 0;

        protected float horizontalNormalizedPosition;
        protected float veriticalNormalizedPosition;

        protected ScrollRect scroll;

        protected void Awake()
        {
            scroll = gameObject.GetComponent<ScrollRect>();
        }

        public float HorizontalNormalizedPosition
        {
            get { return horizontalNormalizedPosition; }
            set
            {
                horizontalNormalizedPosition = value;
                hDirtyFlag = true;
            }
        }

        public float VerticalNormalizedPosition
        {
            get { return veriticalNormalizedPosition; }
            set
            {
                veriticalNormalizedPosition = value;
                vDirtyFlag = true;
            }
        }

        protected bool IsDirty
        {
            get
            {
                return vDirtyFlag || hDirtyFlag;
            }
        }

        protected void LateUpdate()
        {
            if (!IsDirty) return;

            frames++;
            // Example: a value set during frame N makes frames 1 in that frame's LateUpdate, which
            // returns; frame N+1 makes it 2 and applies. A value set again before then is simply
            // overwritten.
            if (frames < 2) return;

            if (hDirtyFlag)
                scroll.horizontalNormalizedPosition = horizontalNormalizedPosition;
            if (vDirtyFlag)
                scroll.verticalNormalizedPosition = veriticalNormalizedPosition;

            // Only the axes set since the last apply are written; the other axis keeps its current
            // position.
            vDirtyFlag = hDirtyFlag = false;
            frames = 0;
        }
    }
}
