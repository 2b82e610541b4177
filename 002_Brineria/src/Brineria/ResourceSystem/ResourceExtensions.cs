/*
 * Extension helpers read a resource's loaded payload as a specific Unity or plain .NET type and
 * answer state questions about handles, proxies and references. The typed accessors all go through
 * AsObject and return null instead of throwing when the payload is missing or of another type. The
 * state helpers combine Status with AsyncState, and for proxies they first resolve the underlying
 * handle. The provider-sequence helpers walk providers by increasing index until GetProvider
 * returns null, and a caller-held retry cursor lets a later call resume after the last provider
 * that was used. Then turns any IResourceInfo into a future.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public static class ResourceExtensions
    {
        /// <summary>
        /// Each typed accessor returns null when the resource is null or when AsObject yields
        /// another type, so callers test the result rather than catch cast errors.
        /// </summary>
        public static UnityEngine.Object AsUnityObject(this IResource resource)
        {
            return resource != null ? resource.AsObject() as UnityEngine.Object : null;
        }

        public static Sprite AsSprite(this IResource resource)
        {
            return resource != null ? resource.AsObject() as Sprite : null;
        }

        /// <summary>
        /// Accepts either a Texture payload or a Sprite, and for a Sprite returns the texture it
        /// draws from.
        /// </summary>
        public static Texture AsTexture(this IResource resource)
        {
            if (resource == null) return null;
            object asset = resource.AsObject();
            if (asset == null) return null;
            // The null test on this Unity-typed local uses Unity's overloaded equality, so a
            // destroyed texture is treated as absent and the code moves on to the Sprite check.
            var texture = asset as Texture;
            if (texture != null) return texture;
            var sprite = asset as Sprite;
            if (sprite != null) return sprite.texture;
            return null;
        }

        /// <summary>
        /// Works the same way as AsTexture, except that only a Texture2D payload is returned
        /// directly; other Texture kinds give null.
        /// </summary>
        public static Texture2D AsTexture2D(this IResource resource)
        {
            if (resource == null) return null;
            object asset = resource.AsObject();
            if (asset == null) return null;
            var texture = asset as Texture2D;
            if (texture != null) return texture;
            var sprite = asset as Sprite;
            if (sprite != null) return sprite.texture;
            return null;
        }

        public static GameObject AsGameObject(this IResource resource)
        {
            return resource != null ? resource.AsObject() as GameObject : null;
        }

        public static AssetBundle AsAssetBundle(this IResource resource)
        {
            return resource != null ? resource.AsObject() as AssetBundle : null;
        }

        /// <summary>
        /// Maps a GameObject to its transform, returns a Transform as is, and maps any other
        /// Component to the transform it is attached to.
        /// </summary>
        public static Transform AsTransform(this IResource resource)
        {
            if (resource == null) return null;
            object asset = resource.AsObject();
            if (asset == null) return null;
            if (asset is GameObject) return (asset as GameObject).transform;
            if (asset is Transform) return asset as Transform;
            if (asset is Component) return (asset as Component).transform;
            return null;
        }

        /// <summary>
        /// Only an actual byte[] payload is returned; a text or asset payload is not converted.
        /// </summary>
        public static byte[] AsByteArray(this IResource resource)
        {
            if (resource == null) return null;
            object asset = resource.AsObject();
            return asset as byte[];
        }

        /// <summary>
        /// Only a string payload counts as text; other payloads, such as byte arrays, give null.
        /// </summary>
        public static string AsText(this IResource resource)
        {
            if (resource == null) return null;
            object asset = resource.AsObject();
            if (asset == null) return null;
            var text = asset as string;
            if (text != null) return text;
            return null;
        }

        /// <summary>
        /// Pending means the status is still Void and the async work has not reached Done; any
        /// other status, including Success and Error, reports false.
        /// </summary>
        public static bool IsPending(this IResourceHandle instance)
        {
            if (instance == null) return false;
            switch (instance.Status)
            {
                case ResourceStatus.Void: return instance.AsyncState != ResourceAsyncState.Done;
                case ResourceStatus.Dispose: return false;
                default: return false;
            }
        }
        
        /// <summary>
        /// Reports true only for a Void status whose async state is Done, or for a disposed handle;
        /// Success and Error reach the default branch and give false.
        /// </summary>
        public static bool IsDone(this IResourceHandle instance)
        {
            if (instance == null) return false;
            switch (instance.Status)
            {
                case ResourceStatus.Void: return instance.AsyncState == ResourceAsyncState.Done;
                case ResourceStatus.Dispose: return true;
                default: return false;
            }
        }

        /// <summary>
        /// A request counts as outstanding only while AsyncState is Active.
        /// </summary>
        public static bool HasRequest(this IResourceHandle instance)
        {
            if (instance == null) return false;
            return instance.AsyncState == ResourceAsyncState.Active;
        }

        /// <summary>
        /// Looks for a handle first on the instance itself, then through a proxy's GetHandle, and
        /// asks the job service only when neither gives a handle.
        /// </summary>
        public static bool HasRequest(this IResourceInfo instance)
        {
            if (instance == null) return false;
            IResourceHandle loadHandle = instance as IResourceHandle;
            if (loadHandle != null)
                return loadHandle.AsyncState == ResourceAsyncState.Active;
            IProxyResource proxyLoad = instance as IProxyResource;
            if (proxyLoad != null)
                loadHandle = proxyLoad.GetHandle();
            if (loadHandle != null)
                return loadHandle.AsyncState == ResourceAsyncState.Active;
            // Reached both for plain infos and for proxies whose GetHandle returned null.
            return AssetSystem.JobService.HasRequest(instance);
        }

        /// <summary>
        /// Releases only when nothing holds a reference, so a handle with Refs of one or more is
        /// left alone.
        /// </summary>
        public static void ReleaseUnused(this IResourceHandle handle)
        {
            if (handle == null) return;
            if (handle.Refs > 0) return;
            handle.Release();
        }

        /// <summary>
        /// Follows the Error chain while each Error is itself an IResourceInfo and returns the last
        /// info in it. For example, with A.Error = B and B.Error = "timeout", the result is B. The
        /// instance must not be null, because the loop reads Error before any check.
        /// </summary>
        public static IResourceInfo GetSourceOfError(this IResourceInfo instance)
        {
            IResourceInfo wrappedInstance;
            do
            {
                wrappedInstance = instance;
                instance = instance.Error as IResourceInfo;
            } while (instance != null);
            return wrappedInstance;
        }

        /// <summary>
        /// Returns the root error value rather than a wrapping info; in the A to B example it gives
        /// "timeout".
        /// </summary>
        public static object GetError(this IResourceInfo instance)
        {
            return instance == null ? null : instance.GetSourceOfError().Error;
        }

        /// <summary>
        /// A null instance, or one that is not an IResourceLocationInfo, gives a default AssetUrl.
        /// </summary>
        public static AssetUrl GetUrl(this IResourceInfo instance)
        {
            IResourceLocationInfo locationInfo = instance as IResourceLocationInfo;
            return locationInfo == null ? default(AssetUrl) : locationInfo.Url;
        }

        /// <summary>
        /// Any status other than Void counts as finished. A Void proxy is done only when its handle
        /// has finished async work or has been disposed, and a proxy with no handle is not done.
        /// </summary>
        public static bool IsDone(this IProxyResource instance)
        {
            if (instance == null) return false;
            if (instance.Status != ResourceStatus.Void) return true;
            var handle = instance.GetHandle();
            if (handle == null) return false;
            if (handle.AsyncState == ResourceAsyncState.Done) return true;
            if (handle.Status == ResourceStatus.Dispose) return true;
            return false;
        }

        /// <summary>
        /// Done means the reference has left the Void status, whatever the outcome.
        /// </summary>
        public static bool IsDone(this Reference instance)
        {
            if (instance == null) return false;
            return instance.Status != ResourceStatus.Void;
        }

        /// <summary>
        /// Asks providers in index order starting at 0 and stops at the first definite Yes. Any
        /// other answer moves on, and the loop ends when GetProvider returns null.
        /// </summary>
        public static bool Exists(this IResourceProviderSequence sequence, ResourceOptions options)
        {
            if (sequence == null) return false;
            var i = -1;
            var provider = sequence.GetProvider(options, ++i);
            while (provider != null)
            {
                var existence = provider.Exists(options);
                if (existence == ResourceExistence.Yes)
                    return true;
                provider = sequence.GetProvider(options, ++i);
            }
            return false;
        }

        /// <summary>
        /// The retry value is a cursor that is pre-incremented, so a caller starts with -1 to reach
        /// provider 0. Any answer except No is tried, and a provider whose Get returns null is
        /// skipped. For example, starting at -1 with provider 0 saying No and provider 1 giving a
        /// handle, the method returns true with retry at 1, and the next call begins at provider 2.
        /// </summary>
        public static bool GetNextUncertain(this IResourceProviderSequence sequence, ResourceOptions options, ref int retry, out IResourceHandle resource)
        {
            if (sequence != null)
            {
                var provider = sequence.GetProvider(options, ++retry);
                while (provider != null)
                {
                    var existence = provider.Exists(options);
                    if (existence != ResourceExistence.No)
                    {
                        resource = provider.Get(options);
                        if (resource != null)
                            return true;
                    }
                    provider = sequence.GetProvider(options, ++retry);
                }
            }
            resource = null;
            return false;
        }

        /// <summary>
        /// Same cursor rules as GetNextUncertain, but only providers that answer Yes are asked for
        /// a handle.
        /// </summary>
        public static bool GetNextCertain(this IResourceProviderSequence sequence, ResourceOptions options, ref int retry, out IResourceHandle resource)
        {
            if (sequence != null)
            {
                var provider = sequence.GetProvider(options, ++retry);
                while (provider != null)
                {
                    var existence = provider.Exists(options);
                    if (existence == ResourceExistence.Yes)
                    {
                        resource = provider.Get(options);
                        if (resource != null)
                            return true;
                    }
                    provider = sequence.GetProvider(options, ++retry);
                }
            }
            resource = null;
            return false;
        }

        /// <summary>
        /// Scans only the first queue.size slots of the backing array and ignores entries that are
        /// not ProxyProvider. The first name match wins, and by default the comparison is ordinal
        /// and ignores case.
        /// </summary>
        public static ProxyProvider GetProxyByName(this ResourceProviderSequence sequence, string name, StringComparison compareType = StringComparison.OrdinalIgnoreCase)
        {
            if (sequence == null) return null;
            var queue = sequence.queue;
            if (queue == null) return null;
            for (var i = 0; i < queue.size; ++i)
            {
                var item = queue.array[i] as ProxyProvider;
                if (item == null) continue;
                if (!string.Equals(name, item.name, compareType)) continue;
                return item;
            }
            return null;
        }
        
        /// <summary>
        /// A null instance gives an already rejected future. Otherwise a ResourceInfoPromise
        /// subscribes to the instance and settles from its status notifications, and the callbacks
        /// are chained onto that promise.
        /// </summary>
        public static BRARIMEX.IFuture<IResourceInfo> Then(this IResourceInfo instance, System.Action<IResourceInfo> onResolved = null, System.Action<object> onRejected = null)
        {
            if (instance == null)
                return BRARIMEX.Promise.Reject<IResourceInfo>("Resource is null!");
            var future = new ResourceInfoPromise<IResourceInfo>();
            instance.Subscribe(future);
            return BRARIMEX.Promise.Then(future, onResolved, onRejected);
        }
    }
}
