/*
 * Reports T as its request type and creates T through its parameterless constructor, ignoring the
 * provider, options and url passed to Create.
 */
using System;

namespace Brineria.ResourceSystem
{
	public sealed class ReflectionRequestFactory<T> : IRequestFactory where T : IResourceHandle
	{
		public static ReflectionRequestFactory<T> Default = new ReflectionRequestFactory<T>();

		public Type GetRequestType()
		{
			return typeof( T );
		}

		public IResourceHandle Create( IResourceProvider provider, ResourceOptions options, AssetUrl url )
		{
			return Activator.CreateInstance<T>();
		}
	}
}
