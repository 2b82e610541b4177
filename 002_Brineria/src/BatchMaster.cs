/*
 * Groups batchable objects by their Key into CombinedBatchInstance entries and switches those
 * groups between batched and unbatched states. Awake registers the component as the IBatchMaster
 * service, and callers then pass items to Batch and Unbatch. SetBatchingState sets the switch that
 * Batch consults. The list of groups is the shared state, and a group removes itself from it when
 * it raises Disposing with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

using Object = UnityEngine.Object;

[RequireEditor(typeof(BatchMaster))]
public class BatchMaster : MonoBehaviour, IBatchMaster
{
    [ViewField]
    public List<CombinedBatchInstance> combinedBatchInstances = new List<CombinedBatchInstance>();

    public bool BatchingAllowed { get; private set; }

    private void Awake()
    {
        Services.Bind<IBatchMaster>().ToConstant(this);
    }

    /// <summary>
    /// Without force, only later Batch calls see the new state; with force, every existing group is
    /// batched or unbatched at once.
    /// </summary>
    public void SetBatchingState(bool state, bool force)
    {
        Debug.Log("Setting batching state to " + state + " Force? " + force);
        BatchingAllowed = state;

        if(!force) return;

        if(state) BatchAll();
        else UnbatchAll();
    }

    public void BatchAll()
    {
        combinedBatchInstances.ForEach(item => item.Batch());
    }

    public void UnbatchAll()
    {
        combinedBatchInstances.ForEach(item => item.Unbatch());

        Resources.UnloadUnusedAssets();
    }

    public void Batch(IBatchable batchable)
    {
        if(batchable.Key == null) {
            Debug.Log("Batchable key is null");
            return;
        }

        var combinedInstance = combinedBatchInstances.FirstOrDefault(item => item.Key == batchable.Key);

        if(combinedInstance == null)
        {
            combinedInstance = new CombinedBatchInstance(batchable);
            combinedBatchInstances.Add(combinedInstance);

            combinedInstance.Disposing +=
                (source, disposing) => {
                    if(disposing) {
                        Debug.Log("DISPOSING COMBINED INSTANCE");
                        combinedBatchInstances.Remove(combinedInstance);
                    }
                };
        }
        else if(combinedInstance.batched) combinedInstance.Unbatch();

        // A group that is already batched is unbatched first, so the new member joins an unbatched
        // group; it is batched again only while BatchingAllowed is true.
        combinedInstance.Add(batchable);

        if(BatchingAllowed) combinedInstance.Batch();
    }

    public void Unbatch(IBatchable batchable)
    {
        // Acts on the whole group sharing the key, not just the passed item, and does not remove
        // the item from the group.
        var combinedInstance = combinedBatchInstances.FirstOrDefault(item => item.Key == batchable.Key);

        if(combinedInstance != null) {
            combinedInstance.Unbatch();

            Resources.UnloadUnusedAssets();
        }
    }
}
