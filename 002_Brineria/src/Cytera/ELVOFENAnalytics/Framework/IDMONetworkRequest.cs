using System.Collections.Generic;
using UnityEngine;

namespace Cytera.ELVOFENAnalytics.Framework
{
    public interface IDMONetworkRequest
    {
        /// <summary>
        /// Setter for the main thread
        /// </summary>
        MonoBehaviour GameObj
        {
            // Set-only: the request is handed a MonoBehaviour and cannot read it back.
            // StartCoroutine below is this interface's own method taking event data.
            set;
        }

        /// <summary>
        /// Calls the remote service to submit the event
        /// </summary>
        /// <param name='GameData'>
        /// A dictionary of key/value pairs for the event
        /// </param>
        void StartCoroutine(Dictionary<string, object> GameData);

        /// <summary>
        /// Calls the remote service to submit the request queue
        /// </summary>
        void FlushQueue();
    }
}
