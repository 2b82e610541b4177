/*
 * Ordered list of resource providers: InitializeProviders joins their initialization futures,
 * GetProvider hands them out by index, and NotifyError records the uri hashes of resources
 * reported as failing.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class ResourceProviderSequence : IResourceProviderSequence
	{
		protected IFuture initializeRequest;

		protected HashSet<int> errorCache;

		public readonly DynamicArray<IResourceProvider> queue;

		public ResourceProviderSequence()
		{
			queue = new DynamicArray<IResourceProvider>();
		}

		public IFuture InitializeProviders()
		{
			using (DynamicArray<IFuture> dynamicArray = DynamicArray<IFuture>.Get())
			{
				Action<object> action = delegate
				{
				};
				for (int i = 0; i < queue.size; i++)
				{
					dynamicArray.Add(queue[i].Initialize().Catch(action));
				}
				return Promise.All(dynamicArray);
			}
		}

		/// <summary>
		/// options is not used. An index outside the queue gives null, which callers stepping
		/// through the providers can take as the end.
		/// </summary>
		public IResourceProvider GetProvider(ResourceOptions options, int index)
		{
			if (index < 0 || index >= queue.size)
			{
				return null;
			}
			return queue.array[index];
		}

		public void NotifyError(IDynamicResource receiver)
		{
			if (receiver == null)
			{
				return;
			}
			if (errorCache == null)
			{
				errorCache = new HashSet<int>(Int32Comparer.Default);
			}
			// Errors are keyed by the uri's hash, so a later uri with the same hash counts as
			// already reported and returns early.
			int hashCode = receiver.Uri.GetHashCode();
			if (!errorCache.Add(hashCode))
			{
				return;
			}
		}
	}
}
