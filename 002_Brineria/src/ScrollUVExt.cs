/*
 * Scrolls a texture offset on one of the renderer's materials every frame.
 */
using UnityEngine;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;

public class ScrollUVExt : MonoBehaviour 
{
    public float speed = 1;
    public Vector2 offset;
    public string textureName = "_MainTex";
    public int materialIndex;

    protected void Update()
    {
        // The local variable shadows the field, and this.offset is the direction. For example,
        // (1,0) at speed 0.5 after 4 s gives an offset of (2,0).
        float offset = Time.time * speed;
        var render = this.GetComponentQuick<Renderer>();
        if (render == null)
            return;
		
        Material m = render.materials.GetByIndex(materialIndex);

        if (m != null)
            m.SetTextureOffset(textureName, this.offset * offset);
    }
}
