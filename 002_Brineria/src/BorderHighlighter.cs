/*
 * Finds the grid edges where two neighbouring cells differ, using a caller-supplied test, and
 * draws a border piece on each such edge inside a requested area. Fill records which cells have a
 * differing right or top neighbour. DrawBorder then destroys the previous pieces and instantiates
 * new ones under a shared root object, only for recorded cells inside the area. TweenShow and
 * TweenHide scale all current pieces together through one motion attached to the first piece, and
 * Dispose destroys the pieces and the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Grid;
using Brineria.Motion;
using Promises;
using UnityEngine;
using BRARIMEX;

public class BorderHighlighter : DisposableObject
{
    public GameObject root;

    /// <summary>
    /// Cells for which AreDifferent returned true against the neighbour at X + 1, so a border runs
    /// along their right edge.
    /// </summary>
    protected HashSet<GridCell> rightCells = new HashSet<GridCell> ();
    /// <summary>
    /// Cells for which AreDifferent returned true against the neighbour at Y + 1, so a border runs
    /// along their top edge.
    /// </summary>
    protected HashSet<GridCell> topCells = new HashSet<GridCell> ();

    public List<GameObject> borders = new List<GameObject> ();
    /// <summary>
    /// Called with a cell and its right or top neighbour; true means a border is drawn on the edge
    /// between them.
    /// </summary>
    public Func<GridCell, GridCell, bool> AreDifferent;

    public BorderHighlighter(IEnumerable<GridCell> cells, Func<GridCell, GridCell, bool> areDifferent)
    {
        this.AreDifferent = areDifferent;
        Fill(cells);
    }

    /// <summary>
    /// One easing instance shared by the tweens of every highlighter.
    /// </summary>
    protected static readonly SineEase SineEase = new SineEase();

    /// <summary>
    /// Scans the cells' bounding box grown by one on every side and tests each cell against its
    /// right and top neighbour. The loops stop one short of the grown maximum because the neighbour
    /// already reaches it: for X values 3 to 5, i runs from 2 to 5 and compares 2|3 up to 5|6, so
    /// both outer edges are found. Results are added to the existing sets, which this method never
    /// clears.
    /// </summary>
    public void Fill(IEnumerable<GridCell> allCells)
    {
        var minX = allCells.GetMin(x => x.X) - 1;
        var minY = allCells.GetMin(x => x.Y) - 1;

        var maxX = allCells.GetMax(x => x.X) + 1;
        var maxY = allCells.GetMax(x => x.Y) + 1;

        for (int i = minX; i < maxX; i++)
        {
            for (int j = minY; j < maxY; j++)
            {
                var cell = GridCell.Get(i, j);
                var rightNeighbour = GridCell.Get(i + 1, j);
                var topNeighbour = GridCell.Get(i, j + 1);

                if (AreDifferent(cell, rightNeighbour))
                {
                    rightCells.Add(cell);
                }

                if (AreDifferent(cell, topNeighbour))
                {
                    topCells.Add(cell);
                }
            }
        }
    }

    /// <summary>
    /// Returns a new set, so callers may change it without touching the recorded edges.
    /// </summary>
    public HashSet<GridCell> GetBorderCells()
    {
        var set = new HashSet<GridCell>(this.rightCells);
        set.UnionWith(this.topCells);
        return set;
    }

    /// <summary>
    /// Builds a square area with corners (X - radius, Y - radius) and (X + radius, Y + radius);
    /// radius 2 around (10, 10) gives corners (8, 8) and (12, 12).
    /// </summary>
    public void DrawBorder(GridCell startCell, int radius)
    {
        var area = new CellArea(GridCell.Get(startCell.X - radius, startCell.Y - radius), GridCell.Get(startCell.X + radius, startCell.Y + radius));
        DrawBorder(area);
    }

    public void DrawBorder(CellArea cells)
    {
        DrawBorder(cells.GridCells);
    }

    public void DrawBorder(HashSet<GridCell> gridCells)
    {
        // Previous pieces are destroyed first, so each call shows only the newest area.
        ClearBorders();

        if (root == null)
        {
            root = new GameObject("BorderHighlighter");
        }

        // Only recorded edges whose cell lies in the requested area are drawn, so Fill must
        // already have covered these cells.
        var cellRight = new HashSet<GridCell>(this.rightCells);
        cellRight.IntersectWith(gridCells);
        foreach (var item in cellRight)
        {
            DrawRight(item);
        }

        var cellTop = new HashSet<GridCell>(this.topCells);
        cellTop.IntersectWith(gridCells);
        foreach (var item in cellTop)
        {
            DrawTop(item);
        }

        // Lowers every piece by the lowest height and raises root by the same amount; children
        // move with root, so their world heights end where they started. Pieces at heights 2 and 5
        // become 0 and 3, then root rises by 2.
        var minY = borders.GetMin(it => it.transform.position.y);

        for (int i = 0; i < borders.Count; i++)
        {
            var border = borders[i];
            var borderPosition = border.transform.position;
            borderPosition.y -= minY;
            border.transform.position = borderPosition;
        }

        var position = root.transform.position;
        position.y += minY;
        root.transform.position = position;
    }


    // Object Methods

    private void ClearBorders()
    {
        for (int i = 0; i < borders.Count; i++)
        {
            ReturnBorder(borders[i]);
        }

        borders.Clear();
    }

    private void DrawRight(GridCell cell)
    {
        var border = this.GetBroder();
        // Offset from the pivot by a full cell in x and half a cell in z, with the height taken
        // from the terrain at that point.
        var position = new Vector3(cell.Pivot.x + CityBuilder.Managers.GridManager.CellSize, 0f, cell.Pivot.z + CityBuilder.Managers.GridManager.CellSize * 0.5f);
        position.y = TerrainManager.StaticHeight(position);
        var rotation = Vector3.zero;

        border.transform.position = position;
        border.transform.eulerAngles = rotation;

        borders.Add(border);
        border.transform.parent = root.transform;
    }

    private void DrawTop(GridCell cell)
    {
        var border = this.GetBroder();
        var position = new Vector3(cell.Pivot.x + 0.5f * CityBuilder.Managers.GridManager.CellSize, 0f, cell.Pivot.z + CityBuilder.Managers.GridManager.CellSize);
        position.y = TerrainManager.StaticHeight(position);
        // Turned 270 degrees about the vertical axis so the piece lies along the top edge instead
        // of along z like the right-edge pieces.
        var rotation = new Vector3(0, 270, 0);

        border.transform.position = position;
        border.transform.eulerAngles = rotation;

        borders.Add(border);
        border.transform.parent = root.transform;
    }

    /// <summary>
    /// Loads the Border prefab on every call and records its scale in defaultScale, which the
    /// tweens treat as full size.
    /// </summary>
    private GameObject GetBroder()
    {
        var resource = Resources.Load<GameObject>("Border");
        defaultScale = resource.transform.localScale;
        return GameObject.Instantiate(resource);
    }

    /// <summary>
    /// Pieces are destroyed, not kept for reuse.
    /// </summary>
    private void ReturnBorder(GameObject gameObject)
    {
        gameObject.Destroy();
    }

    private Vector3 defaultScale;


    // Animations

    public IPromise TweenShow()
    {
        // Grows the pieces from one hundredth of the prefab height to full height and back,
        // ping-pong, for five cycles of 0.3 seconds. Tween has already reset every piece to
        // defaultScale, so the scale read here is the prefab scale: a prefab scale of (1, 1, 1)
        // starts at (1, 0.01, 1).
        return Tween(init: (motion, motionValue) =>
        {
            var transform = motion.gameObject.transform;
            var defaultScale = transform.localScale;
            defaultScale.y *= 0.01f;

            motionValue.from.UseConstant(defaultScale);
            motionValue.to.UseConstant(this.defaultScale);

            motion.Playback.Options.Duration(0.3f);
            motion.Playback.Options.style = PlayStyle.PingPong;
            motion.Playback.Options.cycles = 5;
        });
    }

    public IPromise TweenHide(bool autoDispose = true)
    {

        // Shrinks the pieces once over 0.3 seconds, from their current scale (which Tween set to
        // defaultScale) down to one hundredth of their height.
        var tweenTask = Tween(init: (motion, motionValue) =>
        {
            var transform = motion.gameObject.transform;
            var scale = transform.localScale;
            motionValue.from.UseConstant(scale);
            scale.y *= 0.01f;
            motionValue.to.UseConstant(scale);

            motion.Playback.Options.Duration(0.3f).style = PlayStyle.Once;
        });

        if (autoDispose) 
        {
            // Disposes this highlighter once the tween promise finishes, which destroys the pieces
            // and the root.
            tweenTask.Always(this.Dispose);
        }
        
        return tweenTask;
    }

    private IPromise Tween(Action<AnonymousMotion, MotionValue<Vector3>> init)
    {
        // With no pieces there is nothing to animate, so an already resolved promise is returned.
        var anyBorder = this.borders.FirstOrDefault();

        if (anyBorder == null)
        {
            return Defer.Resolve();
        }

        // Only the first piece carries the motion component; the driver reads that piece's scale
        // and writes each new value to all pieces, which keeps them in step.
        var newMotion = anyBorder.AddComponent<AnonymousMotion>();
        // Resets all pieces to the prefab scale before init reads it.
        ScaleBorder(this.defaultScale);

        var motionValue = new MotionValue<Vector3>();
        motionValue.easing = SineEase;
        newMotion.Driver = new AnonymousMotionDriver<Vector3>(motionValue, () => anyBorder.transform.localScale, (scale) => ScaleBorder(scale));

        if (init != null)
        {
            init(newMotion, motionValue);
        }

        // Applies the motion at time zero before playback starts.
        newMotion.Driver.Simulate(0f);
        newMotion.PlayMotion();

        return newMotion.WaitMotionComplete();
    }

    private void ScaleBorder(Vector3 localScale)
    {
        for (int i = 0; i < this.borders.Count; i++)
        {
            this.borders[i].transform.localScale = localScale;
        }
    }

    // Object Disposal

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // Pieces and root are destroyed only on an explicit dispose, not when disposing is false.
        if (!disposing)
        {
            return;
        }
        
        this.ClearBorders();

        if (this.root != null)
        {
            this.root.Destroy();
        }
    }
}
