/*
 * A VerticalLayoutGroup that, on each axis whose overflow flag is off, shrinks its children to fit
 * instead of letting them exceed the rect. The input pass computes a per-axis scale from the
 * available size and the total preferred size, then reports the capped preferred size. The layout
 * pass sizes and places the children using that scale. When a ContentSizeFitter sits on the same
 * object, sizes are measured against the parent rect.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX.Utility;

public class uGUIVerticalLayoutGroup : VerticalLayoutGroup
{
    public bool overflowY;
    public bool overflowX;

    /// <summary>
    /// Per-axis shrink factor in [0, 1], written by FixAxis and read by SetChildrenAlongAxis2; 1
    /// means the content fits.
    /// </summary>
    protected Vector2 scale = Vector2.one;

    public override void SetLayoutHorizontal()
    {
        if (this.overflowX)
        {
            base.SetLayoutHorizontal();
        }
        else
        {
            this.SetChildrenAlongAxis2(0, true);
        }
    }

    public override void SetLayoutVertical()
    {
        if (this.overflowY)
        {
            base.SetLayoutVertical();
        }
        else
        {
            this.SetChildrenAlongAxis2(1, true);
        }
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        if (!this.overflowX)
        {
            this.FixAxis(0);
        }
    }

    public override void CalculateLayoutInputVertical()
    {
        base.CalculateLayoutInputVertical();

        if (!this.overflowY)
        {
            this.FixAxis(1);
        }
    }

    /// <summary>
    /// Example: a 300-high rect with a total preferred height of 600 gives a scale of 0.5 and
    /// reports a preferred height of 300, so the group asks for no more than its rect.
    /// </summary>
    protected void FixAxis(int axis)
    {
        this.scale[axis] = 1;

        var target_min = this.GetTotalMinSize(axis);
        var target_preferred = this.GetTotalPreferredSize(axis);
        var target_flexible = this.GetTotalFlexibleSize(axis);

        var size = this.GetRectTransform().rect.size[axis];

        if(target_preferred > size)
        {
            // Taking the max with 1 keeps a zero size or a zero preferred size from dividing by
            // zero.
            this.scale[axis] = Mathf.Max(size, 1) / Mathf.Max(target_preferred, 1);
            this.scale[axis] = Mathf.Clamp(this.scale[axis], 0, 1);
            target_preferred = size;
        }

        this.SetLayoutInputForAxis(target_min, target_preferred, target_flexible, axis);
    }

    protected void SetChildrenAlongAxis2(int axis, bool vertical)
    {
        var rect = this.GetRectTransform().rect;
        float size = rect.size[axis];

        float combined_padding = axis == 0 ? this.padding.horizontal : this.padding.vertical;

        // Both overrides pass vertical as true, so axis 0 takes this cross-axis branch and axis 1
        // takes the stacking branch below.
        if (vertical ^ (axis == 1))
        {
            float target_size = size - combined_padding;

            for (int i = 0, count = this.rectChildren.Count; i < count; ++i)
            {
                var child = this.rectChildren[i];

                float min = LayoutUtility.GetMinSize(child, axis);
                float preferred = LayoutUtility.GetPreferredSize(child, axis);
                float flex = LayoutUtility.GetFlexibleSize(child, axis);

                if (axis == 0 ? childForceExpandWidth : childForceExpandHeight)
                    flex = Mathf.Max(flex, 1);

                // Each child fills the padded width, clamped to at least its min size and at most
                // its preferred size, or the full rect size when it is flexible.
                var final_size = Mathf.Clamp(target_size, min, flex <= 0 ? preferred : size);

                var start_offset = this.GetStartOffset(axis, final_size);

                this.SetChildAlongAxis(child, axis, start_offset, final_size);
            }
        }
        else
        {
            // Padding and spacing shrink by the same factor as the children.
            combined_padding *= this.scale[axis];

            float start_offset = this.GetStartOffset(axis, this.GetTotalPreferredSize(axis) - combined_padding);


            // When preferred equals min the denominator is zero; a resulting NaN is replaced by 0
            // and Clamp01 turns infinity into 1, so children get their min size.
            float t_x = Mathf.Clamp01((size - this.GetTotalMinSize(axis)) / (this.GetTotalPreferredSize(axis) - this.GetTotalMinSize(axis)));
            if (float.IsNaN(t_x))
                t_x = 0;

            float total_weight = 0;

            if (size > this.GetTotalPreferredSize(axis) && this.GetTotalFlexibleSize(axis) > 0)
            {
                // Space beyond the total preferred size is shared by flexible weight. For example,
                // 100 spare units over a flexible total of 2 give 50 per unit of weight.
                total_weight = (size - this.GetTotalPreferredSize(axis)) / this.GetTotalFlexibleSize(axis);
            }
            
            for (int i = 0, count = this.rectChildren.Count; i < count; ++i)
            {
                var child = this.rectChildren[i];

                float min = LayoutUtility.GetMinSize(child, axis);
                float preferred = LayoutUtility.GetPreferredSize(child, axis);
                float flex = LayoutUtility.GetFlexibleSize(child, axis);

                if (axis == 0 ? childForceExpandWidth : childForceExpandHeight)
                    flex = Mathf.Max(flex, 1);

                // Continuing the FixAxis example with zero min, padding and spacing: t_x is
                // 300/300 = 1, so three children preferring 200 each get 200 × 0.5 = 100 and stack
                // to exactly 300.
                float final_size = Mathf.Lerp(min, preferred, t_x);
                final_size += flex * total_weight;

                final_size *= this.scale[axis];

                this.SetChildAlongAxis(child, axis, start_offset, final_size);
                start_offset += final_size + this.spacing * this.scale[axis];
            }
        }
    }

    private RectTransform GetRectTransform()
    {
        RectTransform r = this.rectTransform;

        var content_size = this.GetComponent<ContentSizeFitter>();

        // With a ContentSizeFitter, the group's own rect follows its content, so the parent rect
        // is measured instead; the own rect is kept when that lookup yields null.
        if(content_size)
        {
            r = UnityTools.TryRectTransform(this.rectTransform.parent);
        }

        if (r == null)
        {
            r = this.rectTransform;
        }

        return r;
    }
}
