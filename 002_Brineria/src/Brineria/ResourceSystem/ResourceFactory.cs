/*
 * Keeps a registry of handle factories keyed by request type, and builds ready-made handles that
 * need no loading: constant payloads, error results and a shared empty dynamic resource. The
 * ready-made handles share VoidHandle, which reports finished async state, full progress, no
 * references and no dependencies, and which calls every subscriber at once. Because these handles
 * keep no subscribers, Unsubscribe has nothing to remove and Release and Dispose do nothing.
 * ResourceInfoPromise adapts the subscribe and notify protocol into a future that settles on the
 * first terminal status.
 */
using System;
using System.Collections.Generic;

namespace Brineria.ResourceSystem
{
    public static class ResourceFactory
    {
        /// <summary>
        /// Maps each request type to the factory that creates its handles. Shared static state, so
        /// a registration is visible to every later lookup.
        /// </summary>
        public static readonly Dictionary<Type, IRequestFactory> Factories = new Dictionary<Type, IRequestFactory>(BRARIMEX.ObjectEquality<Type>.Default);

        /// <summary>
        /// A single shared instance that is always in Error status with a null Error value and no
        /// handle.
        /// </summary>
        public static readonly IDynamicResource EmptyDynamic = new ErrorDynamic();
        
        /// <summary>
        /// The factory must not be null, because its request type is read to form the key.
        /// Registering a second factory for the same type replaces the first.
        /// </summary>
        public static void SubmitFactory(IRequestFactory factory)
        {
            Factories[factory.GetRequestType()] = factory;
        }

        /// <summary>
        /// Wraps a delegate so that it can sit in the registry under typeof(T), with the same
        /// replace-on-duplicate rule.
        /// </summary>
        public static void SubmitFactory<T>(Func<IResourceProvider, ResourceOptions, AssetUrl, T> factory)
            where T : IResourceHandle
        {
            Factories[typeof(T)] = new AnonymousFactory<T>(factory);
        }
        
        /// <summary>
        /// Adapts the delegate to IRequestFactory; Create passes its arguments straight to the
        /// delegate.
        /// </summary>
        private sealed class AnonymousFactory<T> : IRequestFactory
            where T : IResourceHandle
        {
            private readonly Func<IResourceProvider, ResourceOptions, AssetUrl, T> _factory;

            public AnonymousFactory(Func<IResourceProvider, ResourceOptions, AssetUrl, T> factory)
            {
                _factory = factory;
            }
            
            public Type GetRequestType()
            {
                return typeof(T);
            }

            public IResourceHandle Create(IResourceProvider provider, ResourceOptions options, AssetUrl url)
            {
                return _factory(provider, options, url);
            }
        }


        /// <summary>
        /// Wraps an already available object as a finished handle. A null object gives a handle in
        /// Error status rather than one that succeeds.
        /// </summary>
        public static IResourceHandle Constant(AssetUri uri, AssetUrl url, object resource)
        {
            return new ConstantHandle(uri, url, resource);
        }
        /// <summary>
        /// Immutable handle whose status, error and type all derive from whether the stored payload
        /// is null.
        /// </summary>
        private sealed class ConstantHandle : VoidHandle, IDisposable, IReferable<IReference<IResourceInfo>>, IReferable<IReference<IResourceHandle>>, IReferable, IResource, IResourceHandle, IResourceInfo, IResourceLocationInfo, IReferable<Action<IResourceInfo>>, IReferable<Action<IResourceHandle>>
        {
            public readonly AssetUri uri;
            public readonly AssetUrl url;
            public readonly object resource;
            
            public ConstantHandle(AssetUri uri, AssetUrl url, object resource)
            {
                this.uri = uri;
                this.url = url;
                this.resource = resource;
            }

            public AssetUri Uri { get { return uri; } }

            public AssetUrl Url { get { return url; } }
            /// <summary>
            /// Error and Status stay consistent: a non-null payload gives Success with no error,
            /// and a null payload gives Error with a message.
            /// </summary>
            public object Error { get { return resource != null ? null : "Constant resource is null!"; } }

            public ResourceStatus Status { get { return resource != null ? ResourceStatus.Success : ResourceStatus.Error; } }

            public object AsObject() { return resource; }
            public Type ResourceType { get { return resource != null ? resource.GetType() : null; } }

            /// <summary>
            /// These explicit interface members route each call to the shared VoidHandle behaviour,
            /// so retry, cancel and release are no-ops and dependency gathering yields 0.
            /// </summary>
            bool IResourceHandle.CanRetry(bool async) { return CanRetry(async); }
            void IResourceHandle.Retry(bool async) { Retry(async); }
            void IResourceHandle.Cancel() { Cancel(); }
            void IResourceHandle.Resolve() { Resolve(); }
            void IResourceHandle.Release() { Release();  }
            int IResourceHandle.GatherDependencies(IList<ResourceDependency> buffer)
            {
                return GatherDependencies(buffer);
            }
            ResourceAsyncState IResourceHandle.AsyncState { get { return AsyncState; } }
            bool IResourceHandle.WaitsDependencies { get { return WaitsDependencies; } }
            float IResourceHandle.Progress { get { return Progress; } }
            void IDisposable.Dispose() { Dispose();   }
            void IReferable<IReference<IResourceInfo>>.Subscribe(IReference<IResourceInfo> reference) { Subscribe(reference); }
            bool IReferable.Unsubscribe(object reference) { return Unsubscribe(reference); }
            int IReferable.Refs { get { return Refs; } }
            void IReferable<Action<IResourceInfo>>.Subscribe(Action<IResourceInfo> reference) { Subscribe(reference); }
            void IReferable<IReference<IResourceHandle>>.Subscribe(IReference<IResourceHandle> reference) { Subscribe(reference); }
            void IReferable<Action<IResourceHandle>>.Subscribe(Action<IResourceHandle> reference) { Subscribe(reference); }
        }
        
        /// <summary>
        /// A null error returns the shared Errors.Null instance, so no new handle is allocated; any
        /// other value gets a fresh ErrorHandle.
        /// </summary>
        public static IResourceHandle Error(object error)
        {
            return error == null ? Errors.Null : new ErrorHandle { Error = error };
        }
        
        /// <summary>
        /// When no error is given, the provider-exhausted message from Errors.EoF is reused, and
        /// the uri is attached for reporting.
        /// </summary>
        public static IResourceHandle EoF(AssetUri uri, object error = null)
        {
            return new ErrorHandle { Uri = uri, Error = error ?? Errors.EoF.Error };
        }

        /// <summary>
        /// Always in Error status with no payload. Its Uri, Url and Error are settable, so the
        /// shared Errors instances could be changed by anyone holding the concrete type.
        /// </summary>
        private sealed class ErrorHandle : VoidHandle, IDisposable, IReferable<IReference<IResourceInfo>>, IReferable<IReference<IResourceHandle>>, IReferable, IResource, IResourceHandle, IResourceInfo, IResourceLocationInfo, IReferable<Action<IResourceInfo>>, IReferable<Action<IResourceHandle>>
        {
            public AssetUri Uri { get; set; }
            public AssetUrl Url { get; set; } 
            public object Error { get; set; }

            public ResourceStatus Status { get { return ResourceStatus.Error; } }

            public object AsObject() { return null; }

            public Type ResourceType { get { return null; } }

            bool IResourceHandle.CanRetry(bool async) { return CanRetry(async); }
            void IResourceHandle.Retry(bool async) { Retry(async); }
            void IResourceHandle.Cancel() { Cancel(); }
            void IResourceHandle.Resolve() { Resolve(); }
            void IResourceHandle.Release() { Release();  }
            int IResourceHandle.GatherDependencies(IList<ResourceDependency> buffer)
            {
                return GatherDependencies(buffer);
            }
            ResourceAsyncState IResourceHandle.AsyncState { get { return AsyncState; } }
            bool IResourceHandle.WaitsDependencies { get { return WaitsDependencies; } }
            float IResourceHandle.Progress { get { return Progress; } }
            void IDisposable.Dispose() { Dispose();   }
            void IReferable<IReference<IResourceInfo>>.Subscribe(IReference<IResourceInfo> reference) { Subscribe(reference); }
            bool IReferable.Unsubscribe(object reference) { return Unsubscribe(reference); }
            int IReferable.Refs { get { return Refs; } }
            void IReferable<Action<IResourceInfo>>.Subscribe(Action<IResourceInfo> reference) { Subscribe(reference); }
            void IReferable<IReference<IResourceHandle>>.Subscribe(IReference<IResourceHandle> reference) { Subscribe(reference); }
            void IReferable<Action<IResourceHandle>>.Subscribe(Action<IResourceHandle> reference) { Subscribe(reference); }
        }

        /// <summary>
        /// Dynamic resource that is permanently in error and has no underlying handle. The info
        /// subscriptions go to the VoidHandle base, while the dynamic ones notify directly with
        /// this instance.
        /// </summary>
        private sealed class ErrorDynamic : VoidHandle, IDisposable, IReferable<IReference<IResourceInfo>>, IReferable<IReference<IDynamicResource>>, IDynamicResource, IProxyResource, IReferable, IResource, IResourceInfo, IReferable<Action<IResourceInfo>>, IReferable<Action<IDynamicResource>>
        {
            public AssetUri Uri { get; set; }
            public object Error { get; set; }

            public ResourceStatus Status { get { return ResourceStatus.Error; } }

            public object AsObject() { return null; }
            public IResourceHandle GetHandle() { return null; }

            void IReferable<IReference<IResourceInfo>>.Subscribe(IReference<IResourceInfo> reference) { base.Subscribe(reference); }
            void IReferable<Action<IResourceInfo>>.Subscribe(Action<IResourceInfo> reference) { base.Subscribe(reference); }
            /// <summary>
            /// Subscribers are notified at once and are not stored, which matches Refs always being
            /// 0.
            /// </summary>
            public void Subscribe(IReference<IDynamicResource> reference) { reference.Notify(this); }
            public void Subscribe(Action<IDynamicResource> reference) { reference(this); }
            /// <summary>
            /// Refuses every handle and ignores forceNotify, so the resource stays in error.
            /// </summary>
            public bool SetHandle(IResourceHandle value, bool forceNotify) { return false; }
            void IDisposable.Dispose() { Dispose();   }
            bool IReferable.Unsubscribe(object reference) { return Unsubscribe(reference); }
            int IReferable.Refs { get { return Refs; } }
        }
        
        /// <summary>
        /// Shared behaviour for handles that are already final, with nothing to load, track or
        /// free.
        /// </summary>
        private abstract class VoidHandle
        {
            protected VoidHandle() {}
            
            public ResourceAsyncState AsyncState { get { return ResourceAsyncState.Done; } }
            public bool WaitsDependencies { get { return false; } }
            public float Progress { get { return 1; } }
            public int Refs { get { return 0; } }
            /// <summary>
            /// Each Subscribe calls back on the spot with this object cast to the requested
            /// interface, so a subscriber sees the final state before Subscribe returns.
            /// </summary>
            public void Subscribe(Action<IResourceInfo> reference) { reference(this as IResourceInfo); }
            public void Subscribe(Action<IResourceHandle> reference) { reference(this as IResourceHandle); }
            public void Subscribe(IReference<IResourceInfo> reference) { reference.Notify(this as IResourceInfo); }
            public void Subscribe(IReference<IResourceHandle> reference) { reference.Notify(this as IResourceHandle); }
            /// <summary>
            /// Always false, because nothing was ever stored.
            /// </summary>
            public bool Unsubscribe(object reference) { return false; }
            public int GatherDependencies(IList<ResourceDependency> buffer) { return 0; }
            public bool CanRetry(bool async) { return false; }
            public void Retry(bool async) {}
            public void Cancel() {}
            public void Resolve() {}
            public void Release() {}
            public void Dispose() {}
            /// <summary>
            /// Maps the current status straight to an already settled future. Success resolves with
            /// this handle, and Void, Error and Dispose reject with a reason; any other value
            /// throws.
            /// </summary>
            public BRARIMEX.IFuture<IResourceHandle> Then()
            {
                var result = (this as IResourceHandle);
                switch (result.Status)
                {
                    case ResourceStatus.Void: return BRARIMEX.Promise.Reject<IResourceHandle>("Void");
                    case ResourceStatus.Success: return BRARIMEX.Promise.Resolve<IResourceHandle>(result);
                    case ResourceStatus.Error: return BRARIMEX.Promise.Reject<IResourceHandle>(result.Error);
                    case ResourceStatus.Dispose: return BRARIMEX.Promise.Reject<IResourceHandle>(ResourceError.ERR_DISPOSE);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// Shared error handles, reused instead of allocating a new one for each failure.
        /// </summary>
        public static class Errors
        {
            /// <summary>
            /// Carries no message, so its Error is null even though its status is Error.
            /// </summary>
            public static readonly IResourceHandle Null = new ErrorHandle();

            public static readonly IResourceHandle NotExist = new ErrorHandle() { Error = "Resource does not exist!" };

            public static readonly IResourceHandle EoF = new ErrorHandle() { Error = "Provider can't find any available resource!" };
        }
    }

    /// <summary>
    /// Future that settles from resource status notifications and then unsubscribes itself from the
    /// source.
    /// </summary>
    public class ResourceInfoPromise<T> : BRARIMEX.Future<T>, IReference<T>
        where T : IResourceInfo
    {
        /// <summary>
        /// Counts Void notifications received while still pending.
        /// </summary>
        protected int notifications;
        
        public ResourceInfoPromise() { }

        public void Notify(T source)
        {
            // Once settled, any further notifications are ignored.
            if (state != BRARIMEX.PromiseState.Pending)
                return;
            var status = source.Status;
            switch (status)
            {
                // The first Void notification is tolerated and the promise stays subscribed; the
                // second rejects. For example, a Void notify sent on subscription raises the count
                // to 1 and returns, and a later Void raises it to 2 and rejects with the unloaded
                // message.
                case ResourceStatus.Void:
                    if (++notifications < 2)
                        return;
                    Reject("Resource unloaded!");
                    break;
                case ResourceStatus.Success:
                    Resolve(source);
                    break;
                case ResourceStatus.Error:
                    Reject(source.Error);
                    break;
                case ResourceStatus.Dispose:
                    Reject("Resource disposed!");
                    break;
                // An unknown status throws before the unsubscribe below, so the promise stays
                // subscribed.
                default: throw new ArgumentOutOfRangeException();
            }
            // Reached only after Resolve or Reject, so the source drops this promise once the
            // outcome is final.
            source.Unsubscribe(this);
        }
    }
}
