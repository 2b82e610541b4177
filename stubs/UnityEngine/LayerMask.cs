// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(s_Names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < s_Names.Length ? s_Names[layer] ?? string.Empty : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
