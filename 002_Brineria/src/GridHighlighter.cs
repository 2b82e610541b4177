/*
 * Wraps a pooled highlight GameObject: it caches the first child renderer, backs up that
 * renderer's mesh, and returns the object to RuntimeObjectLibrary deactivated with the mesh
 * restored.
 */
using Brineria.Game;
using System;
using UnityEngine;

[Serializable]
public class GridHighlighter : RuntimeObject
{
    private Renderer _renderer;
    /// <summary>
    /// Searches the children on first access and caches the renderer once found.
    /// </summary>
    public Renderer Renderer { get {
            if (_renderer == null && GameObject)
            {
                _renderer = GameObject.GetComponentInChildren<Renderer>();
            }
            return _renderer;
        } }

    public Mesh backupMesh;
    public MeshFilter filter;

    public override void OnReturn()
    {
        if (GameObject == null)
            return;
        GameObject.SetActive(false);
        RestoreMesh();
        RuntimeObjectLibrary.Push(GameObject);
    }

    public override void OnAcquire()
    {
        if (GameObject == null)
            return;
        // Detaches the object from any parent and shows it when it is taken from the pool.
        GameObject.transform.parent = null;
        GameObject.SetActive(true);
    }

    public void RestoreMesh()
    {
        if (filter != null)
        {
            filter.sharedMesh = backupMesh;
        }
    }

    /// <summary>
    /// Records the renderer's shared mesh so RestoreMesh can put it back; a renderer without a
    /// MeshFilter throws.
    /// </summary>
    public void BackupMesh()
    {
        if (Renderer != null)
        {
            this.filter = Renderer.gameObject.GetComponent<MeshFilter>();
            if (this.filter == null) throw new Exception("no filter la");
            if (this.filter != null)
            {
                backupMesh = filter.sharedMesh;
            }
        }
    }

    public void SetColor(Color color)
    {
        if (Renderer != null)
        {
            // Renderer.material gives this object its own material instance, so the color does not
            // reach other highlights.
            Renderer.material.SetColor("_Color", color);
        }
    }
}
