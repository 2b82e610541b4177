/*
 * Groups batchables that share one material key and static-batches them into a newly created
 * GameObject. Batch sets the flag, calls each member's Batch, then combines the members'
 * GameObjects with StaticBatchingUtility. Unbatch asks each member to restore itself and clears
 * the flag. Disposing destroys the created GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CombinedBatchInstance : DisposableObject
{
    public Material Key;
    [ViewField]
    public List<IBatchable> materialHolders = new List<IBatchable>();
    public GameObject batchInstanceGameObject;
    public bool batched;

    public CombinedBatchInstance(IBatchable batchable)
    {
        Key = batchable.Key;
        // Reading Key.name means the batchable's key must not be null here.
        batchInstanceGameObject = new GameObject("[BatchInstance - " + Key.name + "]");
    }

    public void Add(IBatchable batchable)
    {
        materialHolders.Add(batchable);
    }

    public void Unbatch()
    {
        foreach (var item in materialHolders)
        {
            item.Unbatch();
        }
        batched = false;
    }

    public void Batch()
    {
        batched = true;
        foreach (var item in this.materialHolders)
        {
            item.Batch();
        }

        StaticBatchingUtility.Combine(materialHolders.Select(item => item.MeshHolderGameObject).ToArray(), batchInstanceGameObject);
    }
    
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
            batchInstanceGameObject.Destroy();
    }
}
