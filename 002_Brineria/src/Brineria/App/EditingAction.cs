using System;
using System.Collections.Generic;
using CityBuilder.Grid;

namespace Brineria.App
{
	/// <summary>
	/// One step of zone editing that can be undone: the cells it touched and how to take it back.
	/// </summary>
	public class EditingAction
	{
		public readonly ZoneEditor.Operation operation;
		public readonly List<GridCell> cells;
		public Action<List<GridCell>> UndoAction;
		public GridHighlightTicket currentTicket;

		public EditingAction(ZoneEditor.Operation operation, List<GridCell> cells)
		{
			this.operation = operation;
			this.cells = cells;
		}

		public void Undo()
		{
			if (UndoAction != null)
				UndoAction(cells);
		}
	}
}
