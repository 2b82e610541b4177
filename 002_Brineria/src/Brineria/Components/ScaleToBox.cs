/*
 * Fits the active renderers under container inside box by one uniform scale, then moves container
 * so the content's centre lands on the box centre. When no axis yields a usable factor, the scale
 * is left at 0 and isDirty makes LateUpdate retry every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Extensions;
namespace Brineria.Components
{
    public class ScaleToBox : MonoBehaviour
    {
        protected bool isDirty;
        protected List<Renderer> cacheRenderers;

        public BoxCollider box;
        public Transform container;

        public virtual void UpdateLayout()
        {
            if (box == null) box = GetComponent<BoxCollider>();
            if (box == null || container == null) return;
            if (container.childCount < 1) return;

            if (cacheRenderers != null) cacheRenderers.Clear();
            else cacheRenderers = new List<Renderer>();

            container.GetComponentsInChildren<Renderer>(false, cacheRenderers);
            if (cacheRenderers.IsNullOrEmpty()) return;


            var originRotation = container.rotation;

            // Measures the content unrotated at unit scale; the original rotation is restored
            // after scaling.
            container.localPosition = Vector3.zero;
            container.localScale = Vector3.one;
            container.rotation = Quaternion.identity;

            var a = GetRenderBounds(cacheRenderers);
            var aSize = a.size;

            // The box extent is box.size times the box transform's lossyScale, centred on that
            // transform's position.
            var b = GetObjectBounds(box.transform, box.size);
            var bSize = b.size;

            float? scale = null;

            for (int i = 0; i < 3; i++)
            {
                var factor = bSize[i] / aSize[i];
                if (factor.HasValue())
                    scale = BRARIMEXMath.Min(factor, scale == null ? float.MaxValue : scale.Value);
            }

            isDirty = scale == null;

            var value = scale == null ? 0f : scale.Value;
            container.localScale = new Vector3(value, value, value);
            container.rotation = originRotation;

            a = GetRenderBounds(cacheRenderers);
            // Moves the container by the offset from the content centre to the box centre.
            container.position += (b.center - a.center);

        }

        
        protected virtual void OnEnable() { UpdateLayout(); }
        protected virtual void LateUpdate() { if (!isDirty) return; isDirty = false; UpdateLayout(); }

        protected static Bounds GetRenderBounds(List<Renderer> renderers)
        {
            var count = renderers == null ? 0 : renderers.Count;

            // No renderers give a zero-size bounds at the origin.
            if (count < 1) return new Bounds();

            var bounds = renderers[0].bounds;

            for (int i = 1; i < count; i++)
                bounds.Encapsulate(renderers[i].bounds);

            return bounds;
        }

        protected static Bounds GetObjectBounds(Transform transform, Vector3 unitScale)
        {
            // unitScale is a struct copy, so scaling it leaves the caller's value unchanged.
            unitScale.Scale(transform.lossyScale);
            return new Bounds(transform.position, unitScale);
        }
    }
}
