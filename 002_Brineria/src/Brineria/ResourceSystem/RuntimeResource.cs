/*
 * Wraps a primary dynamic resource under its own AssetUri and reports to subscribers only once the
 * primary and every dependency it declares are loaded. Setting Primary subscribes to it and raises
 * promiseNotify, which holds back callbacks to new subscribers. Notify then sends primary changes
 * to OnPrimaryUpdate and any other source to OnDependencyUpdate. On success the primary's
 * dependencies are required from AssetCacheSystem.Dynamics, tracked and retried, and NotifyIfReady
 * prepares every handle and notifies once all are done. A primary error or disposal notifies at
 * once, and a disposed dependency turns the resource into an error.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria;

namespace Brineria.ResourceSystem{
	public class RuntimeResource: Referable, IReference<IDynamicResource>, IDynamicResource{
		public AssetUri Uri{ get{
			return uri;
		}}
		public ResourceStatus Status{ get{
			return status;
		}}
		public object Error{ get{
			return error;
		}}

		public IDynamicResource Primary{
			get{
				return primary;
			}
			set{
				if(primary==value)
					return;
				// Any change of primary restarts from Void with no error, and OnUnsubscribe drops
				// the dependencies of the old primary.
				error = null;
				status = ResourceStatus.Void;
				if(primary!=null) {
					primary.Unsubscribe(this);
					OnUnsubscribe();
					primary = null;
				}
				if(value==null ){
					// With no new primary, subscribers learn at once that the resource is now
					// empty.
					NotifyReferences();
					return;
				}
				primary = value;
				// This is set before subscribing, so an update that arrives during Subscribe
				// already finds notifications pending until NotifyIfReady.
				promiseNotify = true;
				primary.Subscribe(this);
			}
		}
		
		public RuntimeResource(AssetUri uri){
			this.uri = uri;
			this.dependencyTrack = new RuntimeResourceDependencyTrack();
		}
		
		#region IResourceHandle
		public IResourceHandle GetHandle(){
			return primary!=null ? primary.GetHandle() : null;
		}
		public bool SetHandle(IResourceHandle value, bool forceNotify){
			return primary!=null && primary.SetHandle(value, forceNotify);
		}
		#endregion
		
		#region Job Retry
		public virtual JobRetryType RetryType(){
			return JobRetryType.ScheduleAsync;
		}
		
		public void RunPrimary(ResourceOptions options, IResourceProviderSequence providers=null){
			// The primary is required lazily by the options' uri and type, and assigning it
			// through Primary also subscribes to it.
			if(primary==null){
				Primary = AssetCacheSystem.Dynamics.Require(options.uri, options.systemType);
			}
			JobRetryType type = RetryType();
			if(providers==null){
				AssetSystem.RetryDynamic(primary, options, type);
			}else{
				AssetSystem.RetryDynamic(primary, options, providers, type);
			}
		}
		#endregion

		public override object AsObject(){
			return primary!=null ? primary.AsObject() : null;
		}
		
		#region Referable.IReferable
		public void Subscribe(IReference<IResourceInfo> reference){
			// If SubmitReference refuses the subscriber, the call ends there. While a notification
			// is pending, the subscriber waits for NotifyReferences instead of being called now.
			if(!SubmitReference(reference))
				return;
			if(promiseNotify)
				return;
			reference.Notify(this);
		}
		public void Subscribe(Action<IResourceInfo> reference){
			if(!SubmitReference(reference))
				return;
			if(promiseNotify)
				return;
			reference(this);
		}
		public void Subscribe(IReference<IDynamicResource> reference){
			if(!SubmitReference(reference))
				return;
			if(promiseNotify)
				return;
			reference.Notify(this);
		}
		public void Subscribe(Action<IDynamicResource> reference){
			if(!SubmitReference(reference))
				return;
			if(promiseNotify)
				return;
			reference(this);
		}
		protected override bool NotifyReference(object instance){
			// The four subscriber shapes are tried in this order and only the first match is
			// called; false means the object fits none of them.
			IReference<IDynamicResource> a = instance as IReference<IDynamicResource>;
			if(a!=null){
				a.Notify(this);
				return true;
			}
			IReference<IResourceInfo> b = instance as IReference<IResourceInfo>;
			if(b!=null){
				b.Notify(this);
				return true;
			}
			Action<IDynamicResource> x = instance as Action<IDynamicResource>;
			if(x!=null){
				x(this);
				return true;
			}
			Action<IResourceInfo> y = instance as Action<IResourceInfo>;
			if(y!=null){
				y(this);
				return true;
			}
			return false;
		}
		#endregion

		#region Dependency tracking
		protected bool IsReady(IProxyResource instance){
			if(instance==null)
				return false;
			IResourceHandle handle = instance.GetHandle();
			if(handle==null) return false;
			// A missing proxy or handle counts as not ready.
			return handle.AsyncState==ResourceAsyncState.Done;
		}
		protected virtual bool IsReadyToUse(){
			if(!IsReady(primary))
				return false;
			// An empty tracker counts as done, so a primary with no dependencies is ready as soon
			// as its handle is Done.
			if(!dependencyTrack.IsDone())
				return false;
			return true;
		}

		protected void GatherDependencies(){
			IResourceHandle handle = primary.GetHandle();
			if(handle==null)
				return;
			using(DynamicArray<ResourceDependency> array = DynamicArray<ResourceDependency>.Get()){
				int total = handle.GatherDependencies(array);
				if(total < 1)
					return;
				// Notify is silenced while subscribing, because a dependency can report back
				// inside Subscribe before its entry is in the tracker; this class does so when no
				// notification is pending.
				++silence;
				for(int i = array.size-1; i>=0; --i){
					ResourceDependency info = array.array[i];
					IDynamicResource resource = AssetCacheSystem.Dynamics.Require(info.uri, info.systemType);
					resource.Subscribe(this);
					dependencyTrack.Submit(resource, info);
				}
				--silence;
			}
		}
		
		protected void RunDependencies(){
			if(dependencyTrack.Count < 1){
				return;
			}

			var array = dependencyTrack.resources;
			for(int i=0; i<array.size; ++i){
				RuntimeResourceDependencyTrack.Entry entry = array[i];
				ResourceDependency info = entry.info;
				ResourceOptions options = new ResourceOptions(info.uri, info.systemType);
				AssetSystem.RetryDynamic(entry.resource as IDynamicResource, options, RetryType());
			}
		}
		protected void ClearDependencies(){
			dependencyTrack.Clear(this);
		}
		
		protected void NotifyIfReady(){
			// This runs at most once per pending promise, because the flag is cleared before
			// notifying and later calls return here.
			if(!promiseNotify)
				return;
			if(!IsReadyToUse())
				return;
			promiseNotify = false;

			var array = dependencyTrack.resources;
			for(int i=0; i<array.size; ++i){
				RuntimeResourceDependencyTrack.Entry entry = dependencyTrack.resources[i];
				// Each dependency handle, and then the primary's, goes through
				// ResourceUtility.Prepare, which fixes Material shaders, before subscribers hear
				// of it.
				IResourceHandle handle = ResourceUtility.GetHandle(entry.resource);
				ResourceUtility.Prepare(handle);
			}
			if(primary!=null){
				ResourceUtility.Prepare(ResourceUtility.GetHandle(primary));
			}
			NotifyReferences();
		}
		#endregion
		
		#region Event handlers
		protected void OnPrimaryUpdate(){
			error = null;
			status = primary.Status;
			switch(status){
				case ResourceStatus.Void: break;
				// A disposed primary is dropped along with its dependencies, the resource returns
				// to Void, and subscribers are told at once.
				case ResourceStatus.Dispose:
					primary = null;
					promiseNotify = false;
					status = ResourceStatus.Void;
					ClearDependencies();
					NotifyReferences();
					break;
				case ResourceStatus.Success:
					// NotifyIfReady fires here only if the dependencies are absent or already
					// done; otherwise it fires later from OnDependencyReady.
					GatherDependencies();
					RunDependencies();
					NotifyIfReady();
					break;
				// The primary's error is copied and the pending notification is cancelled, so
				// subscribers get the failure at once.
				case ResourceStatus.Error:
					promiseNotify = false;
					error = primary.Error;
					ClearDependencies();
					NotifyReferences();
					break;
			}
		}
		protected void OnUnsubscribe(){
			promiseNotify = false;
			ClearDependencies();
		}
		protected virtual void OnDependencyUpdate(IDynamicResource dependency){
			switch(dependency.Status){
				case ResourceStatus.Dispose:
					// Only the first disposed dependency is reported, because once error is set,
					// later disposals are ignored.
					if(error==null){
						status = ResourceStatus.Error;
						error = ResourceError.ERR_DEPENDENCY_DISPOSE;
						dependencyTrack.Remove(dependency);
						this.UnsubscribeFrom(ref dependency);
						NotifyReferences();
					}
					break;
				default:
					// Other updates count only once the dependency's handle is Done, and
					// OnDependencyReady then rechecks the whole set.
					if(!IsReady(dependency))
						return;
					OnDependencyReady(dependency);
					break;
			}
		}
		protected virtual void OnDependencyReady(IDynamicResource dependency){
			NotifyIfReady();
		}
		#endregion
		
		#region Referable.Referable
		protected override void Dispose(bool dispose){
			error = null;
			// Subscribers see status Dispose in the final notification, after the dependencies and
			// the primary have been unsubscribed.
			status = ResourceStatus.Dispose;
			ClearDependencies();
			if(primary!=null) {
				primary.Unsubscribe(this);
				primary = null;
			}
			NotifyReferences();
			base.Dispose(dispose);
		}
		#endregion

		#region Referable.IReference<IDynamicResource>
		public void Notify(IDynamicResource source){
			// Updates that arrive while GatherDependencies subscribes are ignored, and any source
			// other than primary counts as a dependency.
			if(0<silence)
				return;
			if(source==primary)
				OnPrimaryUpdate();
			else OnDependencyUpdate(source);
		}
		#endregion
		
		protected AssetUri			uri;
		protected object			error;
		/// <summary>
		/// True from setting a primary until NotifyIfReady notifies or an error, disposal or
		/// unsubscribe cancels it.
		/// </summary>
		protected bool				promiseNotify;
		/// <summary>
		/// Nesting counter: Notify ignores everything while it is above zero.
		/// </summary>
		protected int				silence;
		protected ResourceStatus	status;
		protected IDynamicResource	primary;
		
		protected readonly RuntimeResourceDependencyTrack dependencyTrack;
	}
	
	/// <summary>
	/// Records the dependencies a RuntimeResource waits on, each with the ResourceDependency that
	/// asked for it, and answers whether they are done.
	/// </summary>
	public class RuntimeResourceDependencyTrack{
		public struct Entry{
			public readonly object resource;
			public readonly ResourceDependency info;
			public Entry(object resource, ResourceDependency info){
				this.resource = resource;
				this.info = info;
			}
			
			public override string ToString(){
				if(resource!=null)
					return resource.ToString();
				return "(empty)";
			}
		}
		
		public readonly DynamicArray<Entry> resources;
		
		public RuntimeResourceDependencyTrack(){
			this.resources = new DynamicArray<Entry>();
		}
		
		public int Count{ get{
			return resources.size;
		}}
		
		public bool IsDone(){
			for(int i=0; i<resources.size; ++i){
				// An empty list counts as done, and one unfinished entry is enough for false.
				if(!IsDone(resources.array[i].resource))
					return false;
			}
			return true;
		}
		public bool IsDoneOfType(Type systemType){
			for(int i=0; i<resources.size; ++i){
				Entry entry = resources.array[i];
				if(entry.info.systemType != systemType)
					continue;
				if(!IsDone(entry.resource))
					return false;
			}
			return true;
		}
		public bool IsDoneExceptOfTypes(ICollection<Type> systemTypes){
			for(int i=0; i<resources.size; ++i){
				Entry entry = resources.array[i];
				if(systemTypes.Contains(entry.info.systemType))
					continue;
				if(!IsDone(entry.resource))
					return false;
			}
			return true;
		}
		
		public void Submit(IDynamicResource resource, ResourceDependency info){
			resources.Add(new Entry(resource, info));
		}
		/// <summary>
		/// Removes only the first entry holding this exact reference.
		/// </summary>
		public bool Remove(object resource){
			for(int i=0; i<resources.size; ++i){
				object temp = resources.array[i].resource;
				if(resource!=temp)
					continue;
				resources.RemoveAt(i);
				return true;
			}
			return false;
		}
		public void Clear(object subscriber){
			for(int i=0; i<resources.size; ++i){
				// Unsubscribes the given subscriber from every entry that is IReferable, then
				// empties the list.
				IReferable temp = resources.array[i].resource as IReferable;
				if(temp!=null){
					temp.Unsubscribe(subscriber);
				}
			}
			resources.Clear();
		}

		protected bool IsDone(object instance){
			// A direct handle is done when its status is not Void and its async state is Done. A
			// proxy must also be non-Void itself and expose such a handle. Any other object is
			// never done.
			IResourceHandle handle = instance as IResourceHandle;
			if(handle!=null){
				if(handle.Status==ResourceStatus.Void)
					return false;
				if(handle.AsyncState!=ResourceAsyncState.Done)
					return false;
				return true;
			}
			IProxyResource proxy = instance as IProxyResource;
			if(proxy!=null){
				if(proxy.Status==ResourceStatus.Void)
					return false;
				handle = proxy.GetHandle();
				if(handle==null || handle.Status==ResourceStatus.Void)
					return false;
				if(handle.AsyncState!=ResourceAsyncState.Done)
					return false;
				return true;
			}
			return false;
		}
	}
}
