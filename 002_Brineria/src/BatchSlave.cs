/*
 * Collects the MeshRenderers under this object into Batchable wrappers and hands them to a batch
 * master taken from the service locator. Awake fetches the master. Initialize then walks the child
 * hierarchy and fills materialHolders, provided a master was found. Batch and Unbatch forward each
 * wrapper to the master, and Unbatch also empties the list, so a later Batch passes nothing until
 * Initialize runs again. Batchable keeps the renderer's shared material as its key and the
 * filter's shared mesh from construction time, so its Unbatch can put that mesh back.
 */
using System.Collections.Generic;
using CityBuilder.Managers;
using CityBuilder.Buildings.Data;
using Brineria.Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class communicates with the batchmaster and registers/unregisters nodes
/// 
/// <para>The communication with the batchmaster is handled through an interface. </para>"
/// </summary>
[RequireEditor(typeof(BatchSlave))]
public class BatchSlave : MonoBehaviour
{
	public IPlacingBuilding placingBuilding;
	
    public IBatchMaster batchMaster; //Reference to batch master
    [ViewField]
    public List<IBatchable> materialHolders = new List<IBatchable>();

	/// <summary>
	/// Get a reference to the batchmaster
	/// </summary>
	private void Awake()
	{
		batchMaster = BRARIMEX.ServiceLocation.Services.Get<IBatchMaster>();
    }

	public void Initialize(IPlacingBuilding placingBuilding)
	{
		if (batchMaster == null) return;

		RegisterMaterialHolders();
	}

    [ViewMethod]
    private void RegisterMaterialHolders()
    {
        CheckNextLayer(transform);
    }

    /// <summary>
    /// Depth-first walk over the children only; the root transform itself is never wrapped. A child
    /// carrying an Animation is skipped with its whole subtree, because continue comes before the
    /// recursive call. Any other child is wrapped if it has a MeshRenderer and is always descended
    /// into.
    /// </summary>
    private void CheckNextLayer(Transform transf)
    {
        for (int i = 0; i < transf.childCount; i++)
        {
            Transform nextChild = transf.GetChild(i);

            if (nextChild.GetComponent<Animation>() != null)
                continue;

            var meshRenderer = nextChild.GetComponent<MeshRenderer>();

            if (meshRenderer != null)
            {
                MeshFilter meshFilter = meshRenderer.GetComponent<MeshFilter>();
                var batchable = new Batchable(meshRenderer,meshFilter);
                materialHolders.Add(batchable);
            }
            CheckNextLayer(nextChild);
        }
    }

	[ViewMethod]
    public void Batch()
    {
        if (batchMaster == null) return;

        foreach (var batchable in materialHolders)
        {
            batchMaster.Batch(batchable);
        }
    }

    public void Unbatch()
    {
        if (batchMaster == null) return;

	    foreach (var batchable in materialHolders)
	    {
		    batchMaster.Unbatch(batchable);
	    }

	    materialHolders.Clear();
    }

    [ContextMenu("Save building data")]
    void SaveBuilding()
	{
		placingBuilding.SaveData();
    }
}

public class Batchable : IBatchable
{
	[ViewField]
	private readonly Mesh _backupMesh;
	[ViewField]
	private MeshRenderer _meshRenderer;
	[ViewField]
	private readonly MeshFilter _meshFilter;

	public Batchable(MeshRenderer meshRenderer, MeshFilter meshFilter)
	{
		_meshRenderer = meshRenderer;
		_meshFilter = meshFilter;
		MeshHolderGameObject = meshRenderer.gameObject;
		Key = meshRenderer.sharedMaterial;
		_backupMesh = meshFilter.sharedMesh;
	}

	[ViewField]
	public Material Key { get; private set; }

	[ViewField]
	public GameObject MeshHolderGameObject { get; private set; }

	/// <summary>
	/// Restores the mesh captured at construction. It returns early when the filter is null, which
	/// with Unity's == also covers a destroyed filter.
	/// </summary>
	public void Unbatch()
	{
		if (_meshFilter == null)
			return;
		
		_meshFilter.mesh = _backupMesh;
	}

	public void Batch()
	{
	}
}
