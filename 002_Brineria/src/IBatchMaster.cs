/*
 * Contract for a manager that batches and unbatches batchable objects, one at a time or all at
 * once, behind a batching switch.
 */
using UnityEngine;

public interface IBatchMaster
{
    bool BatchingAllowed { get; }
    void SetBatchingState(bool state, bool force);

    void BatchAll();
    void UnbatchAll();

    void Batch(IBatchable batchable);
    void Unbatch(IBatchable batchable);
}
