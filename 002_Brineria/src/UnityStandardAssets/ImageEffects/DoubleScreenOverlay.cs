/*
 * Full-screen image effect that blits the camera image through overlayShader with day and night
 * overlay textures. CheckResources runs on every OnRenderImage: it creates the material when
 * needed and points nightTween at it, so the tween's blended values are written into the overlay
 * material. When the check fails, the image is copied through unchanged.
 */
using System;
using UnityEngine;
using Brineria;
using Brineria.Game;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("Image Effects/Other/Double Screen Overlay")]
	[ExecuteInEditMode]
	public class DoubleScreenOverlay : PostEffectsBase
	{
		public enum OverlayBlendMode
		{
			Additive = 0,
			ScreenBlend = 1,
			Multiply = 2,
			Overlay = 3,
			AlphaBlend = 4,
		}

		public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;
		public float intensity = 1.0f;
		public Texture2D dayTexture;
		public Texture2D nightTexture;
		public NightShaderTween nightTween;
		public Shader overlayShader;
		private Material overlayMaterial;

		public override bool CheckResources()
		{
			CheckSupport(false);

			overlayMaterial = CheckShaderAndCreateMaterial(overlayShader, overlayMaterial);

			if(nightTween != null)
			{
				nightTween.material = overlayMaterial;
				nightTween.WriteValues();
				// Without a day texture, the effect is skipped while the tween value is below
				// 0.25.
				if(dayTexture == null && nightTween.normilizedValue < 0.25f) return false;
			}

			if(! isSupported)
				ReportAutoDisable ();
			return isSupported;                
		}

		void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			if(!CheckResources ()) {
				Graphics.Blit (source, destination);
				return;
			}

			Vector4 uvTransform = new Vector4 (1.0f, 0.0f, 0.0f, 1.0f);

			overlayMaterial.SetVector ("_UV_Transform", uvTransform);
			overlayMaterial.SetFloat ("_Intensity", intensity);

			if(dayTexture != null)
				overlayMaterial.SetTexture ("_Overlay", dayTexture);
			
			if(nightTexture != null)
				overlayMaterial.SetTexture ("_NightOverlay", nightTexture);

			// The enum value is used as the shader pass index, so the declared numbers 0 to 4
			// select passes in that order.
			Graphics.Blit (source, destination, overlayMaterial, (int)blendMode);
		}
	}
}
