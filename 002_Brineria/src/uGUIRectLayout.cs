using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BRARIMEX.Utility;

/// <summary>
/// uGUI Rect Layout
/// </summary>
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class uGUIRectLayout : UIBehaviour, ICanvasElement
{
    protected RectTransform rectTransform;
    protected Vector2 sanityPivot = new Vector2(0.5f, 0.5f);

    public bool autoUpdate = true;
    public bool realSize = true;
    
    #region ICanvasElement

    /// <summary>
    /// Rebuild the specified executing.
    /// </summary>
    /// <param name="executing">Executing.</param>
    public void Rebuild(CanvasUpdate executing)
    {
        if (!enabled)
        {
            return;
        }

        if (realSize)
        {
            FixStretch();
        }
    }

    /// <summary>
    /// Sets the layout dirty, adds the current to the CanvasUpdateRegistry's PerformingLayoutUpdate
    /// </summary>
    protected void SetLayoutDirty()
    {
        if (IsActive() && !CanvasUpdateRegistry.IsRebuildingLayout())
        {
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }
    }

    [ContextMenu("FixRect")]
    public void FixStretch()
    {
        if (rectTransform == null)
        {
            rectTransform = transform as RectTransform;
        }
        
        if(rectTransform == null)
        {
            return;
        }

        // Only a rect stretched over its whole parent (anchors 0,0 to 1,1) is corrected.
        if(rectTransform.anchorMin != Vector2.zero)
        {
            return;
        }

        if(rectTransform.anchorMax != Vector2.one)
        {
            return;
        }

        // A centred pivot makes the offsets below grow the same amount on each side.
        rectTransform.pivot = sanityPivot;

        //Clear Offsets
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        
        //Calculate current rect and our own localScale
        var fixRect = rectTransform.rect;
        var fixScale = rectTransform.localScale;

        //Find the difference between fixed sizes and add then our new offsets...
        var rectOffset = new Vector2(GetOffset(fixRect.width, fixScale.x), GetOffset(fixRect.height, fixScale.y));
        rectTransform.offsetMin = -rectOffset;
        rectTransform.offsetMax = rectOffset;
    }

    public void LayoutComplete()
    {
        //NO OP
    }

    public void GraphicUpdateComplete()
    {
        //NO OP
    }

    #endregion

    #region UIBehavior
    
    protected override void OnEnable()
    {
        base.OnEnable();
        FixStretch();
    }

    #endregion
    

    #region MonoBehavior

    protected virtual void LateUpdate()
    {
        if(!autoUpdate)
        {
            return;
        }

        if (realSize)
        {
            FixStretch();
        }
    }

    #endregion

    #region Static Methods

    protected static float GetOffset(float dimension, float scale)
    {
        // Scale 0.5 on width 200 gives an offset of 100 per side; scale 2 gives -50 per side.
        return Mathf.Approximately(scale, 1) || Mathf.Approximately(scale, 0) ? 0 : (dimension/scale - dimension)/2;
    }

    #endregion
}
