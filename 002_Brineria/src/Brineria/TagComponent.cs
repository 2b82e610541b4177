/*
 * Exposes a set of tags on a component; the tags are stored in a hidden serialized array and
 * rebuilt into container after deserialization.
 */
using UnityEngine;

namespace Brineria
{
	public class TagComponent : MonoBehaviour, ISerializationCallbackReceiver, IObjectWithTags
	{
		protected ObjectWithTags container;
		[SerializeField][HideInInspector]
		protected string[] tags;
		public int Count { get { return container == null? 0 : container.Count; } }

		public void Add(Tag value) { container += value; }

		public bool Contains(Tag value) { return TagUtility.HasTag(container, value);}

		public bool IsSubsetOf(IObjectWithTags other)
		{ return TagUtility.IsSubsetOf(container, other);}

		public bool Overlaps(IObjectWithTags other)
		{ return TagUtility.Overlaps(container, other);}

		/// <summary>
		/// Nothing is written back, so tags added through Add are not stored in the serialized
		/// array.
		/// </summary>
		public void OnBeforeSerialize() { }

		public void OnAfterDeserialize()
		{
			if (container != null)
				container.Clear();
			container += tags;
		}

	}
}
