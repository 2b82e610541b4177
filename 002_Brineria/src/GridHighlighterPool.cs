/*
 * Hands out GridHighlighter instances from one static stack-backed pool. It builds new ones from
 * the configured asset and colors each on the way out, either by type through the config or by a
 * direct color.
 */
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.UI;
using CityBuilder.Managers;
using Brineria.IO;
using System.IO;

public class GridHighlighterPool
{
    #region GridHighlighterConfig
    private static GridHighlighterConfig _gridHighlighterConfig;
    public static GridHighlighterConfig GridHighlighterConfig { get {
            // The config is loaded on first access and then kept.
            return _gridHighlighterConfig ?? (_gridHighlighterConfig = GridHighlighterConfig.SafeLoad());
        }
    }
    #endregion
    public static Pool<GridHighlighter> creator;
    public static GridHighlighter Get(GridHighlightType highlightType, bool hidden = false)
    {
        if (creator == null)
        {
            // The pool is created on the first Get, and its factory keeps that first call's hidden
            // value for every later creation; each Get then sets visibility from its own hidden
            // argument.
            creator = Pool.Create<GridHighlighter>(new StackRepository<GridHighlighter>(), (pool) => Create(hidden));
        }

        var gridHighlighter = creator.Get();

        gridHighlighter.SetColor(GridHighlighterConfig.ColorByType(highlightType));

        gridHighlighter.GameObject.SetActive(!hidden);

        return gridHighlighter;
    }

    public static GridHighlighter Get(Color color, bool hidden = false)
    {
        if (creator == null)
        {
            creator = Pool.Create<GridHighlighter>(new StackRepository<GridHighlighter>(), (pool) => Create(hidden));
        }
        var gridHighlighter = creator.Get();
        // Restores the same scale that Create applies, before coloring.
        gridHighlighter.GameObject.transform.localScale = new Vector3(GridManager.CellSize / 10f, 1, GridManager.CellSize / 10f);
        gridHighlighter.SetColor(color);

        gridHighlighter.GameObject.SetActive(!hidden);

        return gridHighlighter;
    }

    protected static GridHighlighter Create(bool hidden = false)
    {
        var gameObject = MonoBehaviour.Instantiate(GridHighlighterConfig.Asset);
        gameObject.transform.localScale = new Vector3(GridManager.CellSize / 10f, 1, GridManager.CellSize / 10f);
        var highlighter = new GridHighlighter() { GameObject = gameObject };
        // Backs up the mesh so that OnReturn can restore it when the object goes back to the pool.
        highlighter.BackupMesh();

        gameObject.SetActive(!hidden);
        return highlighter;
    }
}
