/*
 * Combines a mesh and its renderer's material into a UIWorldObject whose colour, alpha included,
 * is stored in a serialized field and written to the material whenever it changes or is validated.
 * On enable, the field is overwritten with the material's current colour, so the material is the
 * starting source of truth. The filter and renderer are cached through the base class's InitCache
 * and HasReadyCache hooks.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.UI;

namespace Brineria.UI
{
	/// <summary>
	/// Compositing a mesh and material. Simply control the color... */
	/// </summary>
	[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
	public class MeshTexture : Game.UI.UIWorldObject
	{
		/******************************************************************/
		/***
		/*** MeshTexture
		/***
		/******************************************************************/
		
		protected MeshFilter filter;
		protected MeshRenderer meshRenderer;
		
		[SerializeField]
		protected Color color = Color.white;
		
		/***
		/*** properties
		 */
		public MeshFilter Filter { get { return filter; } }
		public MeshRenderer MeshRenderer { get { return meshRenderer; } }
		
		public Mesh Mesh { get { return filter.mesh; } set { filter.mesh = value; } }
		/// <summary>
		/// Reading meshRenderer.material gives a per-renderer instance; the property returns null
		/// when no renderer is cached.
		/// </summary>
		public Material Material { get { return (meshRenderer) ? meshRenderer.material : null; } set { if(meshRenderer) meshRenderer.material = value; } }
		public Texture MainTexture { get { return (Material) ? Material.mainTexture : null; } set { if(Material) Material.mainTexture = value; } }
		
		public Color Color { get { return color; } set { if(Property.Set(ref color, value)) OnColorChanged(); } }
		/// <summary>
		/// Only the alpha channel of the colour field is changed, and it goes to the material only
		/// when Property.Set reports a change.
		/// </summary>
		public override float Alpha { get { return color.a; } set { if(Property.Set(ref color.a, value)) OnColorChanged(); } }
		
		/***
		/*** overrides
		 */
		public override void SetVisible(bool isVisible)
		{
			// Disables this component and the collider, not the GameObject.
			enabled = isVisible;
			
			if(collider) collider.enabled = isVisible;
		}
		
		protected virtual void OnEnable()
		{
			// Pulls the material's colour into the field, so values set on the material before
			// enable are kept.
			if(Material != null) color = Material.color;
		}
		
		protected virtual void OnValidate()
		{
			OnColorChanged();
		}
		
		protected override void InitCache()
		{
			base.InitCache();
			
			if(!filter) filter = GetComponent<MeshFilter>();
			if(!meshRenderer) meshRenderer = GetComponent<MeshRenderer>();
		}
		
		protected override bool HasReadyCache()
		{
			// The cache counts as ready only when both components and the base cache are present.
			return (meshRenderer && filter && base.HasReadyCache());
		}
		
		/***
		/*** methods
		 */

		protected virtual void OnColorChanged()
		{
			if(Material != null) Material.color = color;
		}
	}
}
