using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class ResourceList
	{
		public const string ListName = "resourcelist";

		public readonly string[] Files;

		private ResourceList( string[] files )
		{
			Files = files;
		}

		/// <summary>
		/// Unity cannot list a resources folder, so each folder ships a text asset naming its files, one a line.
		/// </summary>
		public static ResourceList GetResourceList( string directory )
		{
			var asset = Resources.Load<TextAsset>( directory + "/" + ListName );
			if( asset == null )
				return new ResourceList( new string[0] );

			return new ResourceList( asset.text.Split( new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries ) );
		}
	}
}
