/*
 * Contract for effects that modify a DynamicArray of UI vertices handed to them.
 */
using BRARIMEX.Collections;

namespace UnityEngine.UI
{
	public interface IQuickVertexEffect
	{
		void ModifyVertices (DynamicArray<UIVertex> verts);
	}
}
