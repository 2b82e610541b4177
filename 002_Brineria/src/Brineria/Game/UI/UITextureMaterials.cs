using System;
using System.Collections.Generic;
using UG = UnityEngine;

namespace Brineria.Game.UI
{
	using UG = UnityEngine;
	using BRARIMEX.Utility;

	public class UITextureMaterials
	{
		/// <summary>
		/// Shaders are looked up lazily; Unity's null test makes the getters look them up again if
		/// a shader object is destroyed.
		/// </summary>
		protected static UG.Shader unlitTexture;
		protected static UG.Shader spritesDefault;
		protected static UG.Shader unlitTransparent;

		/// <summary>
		/// Cache for creating a material that points to an
		/// existing texture.
		/// </summary>
		public static Dictionary<int, UG.Material> materials = new Dictionary<int, UG.Material>();

		/// <summary>
		/// The minimal shader for rendering a texture.
		/// </summary>
		public static UG.Shader UnlitTexture
		{
			get
			{
				if(!unlitTexture) unlitTexture = UG.Shader.Find("Unlit/Texture");
				return unlitTexture;
			}
		}

		/// <summary>
		/// The shader that produces transparent, unlit surfaces. Can optionally
		/// specify a main texture.
		/// </summary>
		public static UG.Shader UnlitTransparent
		{
			get
			{
				if(!unlitTransparent) unlitTransparent = UG.Shader.Find("Custom/Unlit/Transparent");
				return unlitTransparent;
			}
		}

		public static UG.Shader SpritesDefault
		{
			get
			{
				if(!spritesDefault) spritesDefault = UG.Shader.Find("Sprites/Default");
				return spritesDefault;
			}
		}

		/// <summary>
		/// Gets a material that uses the given texture, by lazily
		/// creating one if necessary.
		/// </summary>
		/// <param name="texture">Texture.</param>
		public static UG.Material GetMaterial(UG.Texture texture)
		{
			UG.Material result;
			// A null or destroyed texture maps to Int32.MinValue, so all such calls share a single
			// material.
			var id = texture ? texture.GetInstanceID() : Int32.MinValue;
			if(!materials.TryGetValue(id, out result))
			{
				// Every cached material uses Sprites/Default, whatever the other shader properties
				// offer.
				result = new UG.Material( SpritesDefault ) { mainTexture = texture };
				materials[id] = result;
			}
			return result;
		}
	}

}
