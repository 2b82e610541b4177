// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		public Rect textureRect
		{
			get { return rect; }
		}

		public Vector2 pivot { get; private set; }

		public float pixelsPerUnit { get; private set; }

		public Vector4 border { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			// extrude and meshType are ignored here, and no sprite mesh is built.
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				border = border
			};
		}
	}
}
