// Stand-in for Unity Standard Assets (UnityStandardAssets.ImageEffects), plain.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		public virtual bool CheckResources()
		{
			return isSupported;
		}

		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			return isSupported;
		}

		/// <summary>
		/// Without a shader the effect turns itself off; a material already made from the shader is
		/// kept.
		/// </summary>
		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (s == null)
			{
				enabled = false;
				return null;
			}
			if (m2Create != null && m2Create.shader == s)
				return m2Create;
			return new Material(s) { hideFlags = HideFlags.DontSave };
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
