/*
 * A disposable ticket whose Finish marks it finished, runs the Finishing callback and disposes it;
 * DoDispose clears that callback.
 */
using System;
using UnityEngine;

namespace CityBuilder.Buildings.Wrappers
{
    public class TransformMovementTicket : BRARIMEX.DisposableObject
    {
        public Action Finishing;

        public bool Finished { get; private set; }

        public void Finish()
        {
            // Set before the callback, so Finishing handlers already see Finished as true.
            Finished = true;
            if (Finishing != null)
                Finishing();
            Dispose();
        }

        public void DoDispose()
        {
            Finishing = null;
        }
    }
}
