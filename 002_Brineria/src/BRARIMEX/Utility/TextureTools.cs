/*
 * Combines two textures through a lazily created blit material, and turns textures into sprites,
 * by default through one shared SpriteCache.
 */
using UnityEngine;

namespace BRARIMEX.Utility
{
	public static class TextureTools
	{
		public readonly static SpriteCache SpriteCache = new SpriteCache();

		static Material blitMaterial;
		static Material BlitMaterial
		{
			get
			{
				if(blitMaterial == null)
				{
					blitMaterial = new Material(Shader.Find("Custom/BlitShader"));
					blitMaterial.hideFlags = HideFlags.HideAndDontSave;
				}
				return blitMaterial;
			}
		}

		public static Texture2D Blend(Texture2D txt1, Texture2D txt2)
		{
			// If either texture is null the other is returned as is, and no new texture is made.
			if(txt1 == null)
				return txt2;
			if(txt2 == null)
				return txt1;

			int w = Mathf.Max(txt1.width, txt2.width);
			int h = Mathf.Max(txt1.height, txt2.height);
			RenderTexture rt = RenderTexture.GetTemporary(w, h, 0, RenderTextureFormat.ARGB32);
			// ReadPixels reads from the active render texture, so rt is made active before drawing
			// and released only after reading back. The output takes the larger width and height
			// of the two inputs.
			RenderTexture.active = rt;
			GL.Clear(true, true, new Color(0, 0, 0, 0));
			Material mtr = BlitMaterial;
			mtr.SetTexture("_MainTex2", txt2);
			Graphics.Blit(txt1, rt, mtr);

			Texture2D output = new Texture2D(w, h);
			output.ReadPixels(new Rect(0, 0, w, h), 0, 0);
			output.Apply();
			RenderTexture.ReleaseTemporary(rt);
			RenderTexture.active = null;
			return output;
		}

		public static Sprite AsSprite(this Texture2D texture, bool cache = true)
		{
			if(cache)
				return SpriteCache.GetByTexture(texture);
			// Without caching, every call makes a new sprite.
			return texture != null ? SpriteCache.CreateSprite(texture) : null;
		}
	}
}
