/*
 * Caches one sprite per texture, keyed by instance ID and made on first request; nothing here
 * removes entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX.Utility
{
	public class SpriteCache
	{
		public readonly Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();

		public SpriteCache()
		{}
		
		public Sprite GetByTexture(Texture2D texture)
		{
			if(texture == null)
				return null;
			
			int textureId = texture.GetInstanceID();
			Sprite sprite;
			if(sprites.TryGetValue(textureId, out sprite))
				return sprite;

			sprite = CreateSprite(texture);
			sprites[textureId] = sprite;
			return sprite;
		}
		
		public static Sprite CreateSprite(Texture2D texture)
		{
			// The sprite rect is inset half a pixel on each side, with a centered pivot, 100
			// pixels per unit and a 0.5 border.
			return Sprite.Create(texture, new Rect(0.5F, 0.5F, texture.width-1, texture.height-1), Vector2.one/2, 100, 0U, default(SpriteMeshType), new Vector4(0.5F, 0.5F, 0.5F, 0.5F));
		}
	}
}
