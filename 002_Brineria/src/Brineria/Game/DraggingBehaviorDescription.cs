/*
 * Describes the dragged state with a drag type, an optional route and an optional return position.
 * The drag counts as limited only when a DragRoute is set, and ActionTarget is always null.
 */
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
    public class DraggingBehaviorDescription : BehaviorActionDescription
	{
		public DragRoute DragRoute;
		public Vector3? returnPosition;

		public NpcDragType type;

		public DraggingBehaviorDescription(NpcDragType type)
		{
			this.type = type;
		}

		public bool LimitedDrag
		{
			get { return DragRoute != null; }
		}

        public bool raycastOnlyTerrain;

        public override NpcBehaviorState State { get { return NpcBehaviorState.Dragged; } }

		public override object ActionTarget { get { return null; } }
	}
}
