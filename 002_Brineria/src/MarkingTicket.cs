/*
 * Tracks one marking from a fixed start cell to a moving end cell. It keeps a GridHighlightTicket
 * in step with the cells between them, changing only the cells that enter or leave the area.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Grid;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class MarkingTicket : AsyncTicket
{
	private static GridOperations _gridOperations;

	public Func<GridCell, GridHighlightType> highlightColor;

	public GridCell startCell;

	public GridHighlightTicket mTicket;

	protected GridCell mLastEndCell;

	public MarkingTicket(GridCell startCell)
	{
		this.startCell = startCell;
	}

	/// <summary>
	/// Resolved once on first use and cached in a static field shared by every MarkingTicket.
	/// </summary>
	public static GridOperations gridOperations
	{
		get
		{
			if (_gridOperations == null)
			{
				_gridOperations = Services.Get<GridOperations>();
			}

			return _gridOperations;
		}
	}

	public void SetEndCell(GridCell endCell)
	{
		// Repeated calls with an unchanged end cell skip rebuilding the area.
		if (mLastEndCell == endCell)
		{
			return;
		}

		var area = new CellAreaForMarking(startCell, endCell);

		if (mTicket == null)
		{
			mTicket = new GridHighlightTicket();
			mTicket.AddCells(area.GridCells, highlightColor ?? (cell => GridOperations.TestCell(cell) ? GridHighlightType.CanSet : GridHighlightType.CantSet));
		}
		else
		{
			// Diffs the old area against the new one: with {A,B,C} highlighted and a new area of
			// {B,C,D}, A is removed and only D is added, so B and C keep their highlight.
			var toDelete = new List<GridCell>();
			foreach (var highlighter in mTicket.highlighters)
			{
				if (!area.GridCells.Contains(highlighter.Key))
				{
					toDelete.Add(highlighter.Key);
				}
			}

			mTicket.RemoveCells(toDelete);
			area.GridCells.ExceptWith(mTicket.highlighters.Keys);
			mTicket.AddCells(area.GridCells, highlightColor ?? (cell => GridOperations.TestCell(cell) ? GridHighlightType.CanSet : GridHighlightType.CantSet));
		}

		mLastEndCell = endCell;
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		// The highlight ticket is disposed only on explicit disposal, and only after the base
		// ticket.
		if (disposing && mTicket != null)
		{
			mTicket.Dispose();
		}
	}
}
