/*
 * Loads each asset path once and shares the result. ObjectLoader caches one ComplexObject per path
 * string and asks GameResources to fetch it. ComplexObject runs the callbacks registered through
 * Wait once loading ends in success or error.
 */
using System;
using System.Collections.Generic;
using Behave.Runtime;
using CityBuilder.Buildings.Data;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
    public static class ObjectLoader
    {
        /// <summary>
        /// Keyed by the exact path string, so two spellings of the same file load separately.
        /// Nothing in this class removes entries.
        /// </summary>
        public static readonly Dictionary<string, ComplexObject> requests = new Dictionary<string, ComplexObject>();

        public static ComplexObject LoadComplexObject(string path, Type assetType, JobRetryType retryType = default(JobRetryType))
        {
            ComplexObject req;
            // A cached request is returned as is, even when assetType or retryType differ from the
            // first call.
            if (requests.TryGetValue(path, out req))
                return req;
            return CreateRequest(path, assetType, retryType);
        }

        public static ComplexObject LoadComplexObject(string path, Type assetType, Action<Object> action, JobRetryType retryType = default(JobRetryType))
        {
            var req = LoadComplexObject(path, assetType, retryType);
            req.Wait(action);
            return req;
        }


        static ComplexObject CreateRequest(string path, Type assetType, JobRetryType retryType = default(JobRetryType))
        {
            var bytePath = new FilePathInfo(path);

            var uri = new AssetUri(bytePath.directory.AsText(), bytePath.file.AsText());
            var extension = bytePath.extension.AsText();

            // The request is constructed from the extension alone, while the directory and file
            // name go into the AssetUri.
            var req = new ComplexObject(extension);
            requests.Add(path, req);
            GameResources.NextAsset(req, uri, assetType, retryType);
            return req;
        }
    }

    public class ComplexObject : GameObjectReference
    {
        protected EventList<Action<Object>> wait;

        public ComplexObject(string path) : base(path)
        {

        }

        public void Wait(Action<Object> action)
        {
            // A request that has already finished calls back at once; otherwise the action waits
            // for the finishing update.
            switch (status)
            {
                case ResourceStatus.Success:
                case ResourceStatus.Error:
                    action(AsObject() as Object);
                    break;
                default:
                    wait += action;
                    break;
            }
        }

        protected override void OnReferenceUpdate()
        {
            base.OnReferenceUpdate();
            switch (status)
            {
                case ResourceStatus.Success:
                case ResourceStatus.Error:
                    wait.Execute(AsObject() as Object);
                    // Cleared after firing, so each queued action runs only once.
                    wait = null;
                    break;
            }
        }
    }
}
