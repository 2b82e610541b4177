/*
 * Graphic whose mesh stays empty unless an active, enabled Mask sits on the same object, in which
 * case the default Graphic mesh is built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class EmptyGraphic: Graphic
    {
        protected Mask mask;
        

        protected override void OnEnable() 
        {
            base.OnEnable();

            // The Mask is looked up only here, so one added or removed later takes effect only
            // after the component is enabled again.
            this.mask = this.GetComponent<Mask>();
        }


        protected virtual void OnPopulateMesh(Mesh m)
        {
            if (this.mask != null && this.mask.isActiveAndEnabled)
                base.OnPopulateMesh(m);
            else
                m.Clear();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (this.mask != null && this.mask.isActiveAndEnabled)
                base.OnPopulateMesh(vh);
            else
                vh.Clear();
        }
    }
}
