/*
 * Pairs an asset uri with the system type it is to be loaded as.
 */
using Brineria.ResourceSystem;
using System;

namespace Brineria.ResourceSystem
{
	public struct ResourceDependency
	{
		public AssetUri uri;

		public Type systemType;

		public ResourceDependency(AssetUri uri, Type systemType)
		{
			this.uri = uri;
			this.systemType = systemType;
		}
	}
}
