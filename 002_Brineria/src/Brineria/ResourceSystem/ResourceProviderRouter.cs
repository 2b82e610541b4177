/*
 * Holds two provider profiles, one for package-based assets and one for content. It starts both
 * together and hands out providers from the first one only.
 */
using System.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria;

namespace Brineria.ResourceSystem{
	public class ResourceProviderRouter: IResourceProviderSequence{
		///<summary>Profile to load package-based assets.</summary>
		public ResourceProviderProfile resourceProfile=null;
		///<summary>Profile to load content.</summary>
		public ResourceProviderProfile packsProfile=null;
		
		public ResourceProviderRouter(){
		}
		
		public IFuture InitializeProviders(){
			// The pooled array collects a future from each profile that is set, and Promise.All
			// combines them into one.
			using(DynamicArray<IFuture> array = DynamicArray<IFuture>.Get()){
				if(resourceProfile!=null) array.Add(resourceProfile.InitializeProviders());
				if(packsProfile!=null)	  array.Add(packsProfile.InitializeProviders());
				return Promise.All(array);
			}
		}

		public IResourceProvider GetProvider(ResourceOptions options, int index){
			// Only resourceProfile supplies providers; when it is unset the result is null,
			// whatever packsProfile holds.
			if(resourceProfile!=null){
				return resourceProfile.GetProvider(options, index);
			}
			return null;
		}
		
		public void UsePreset(ResourceProviderPreset preset){
			// Both references are copied as they are, so a null in the preset clears that profile.
			resourceProfile = preset.resourceProfile;
			packsProfile = preset.packsProfile;
		}
		public void Clear(){
			resourceProfile = null;
			packsProfile = null;
		}
	}
	
	public class ResourceProviderProfile: ResourceProviderSequence{
		///<summary>A name for this provider profile.</summary>
		public string name;

		public ResourceProviderProfile(){
		}
	}
}
