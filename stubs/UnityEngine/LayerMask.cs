// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		/// <summary>
		/// Only Unity's built-in layer names resolve here; user layer names give -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(s_Names, layerName);
		}
	}
}
