/*
 * Names a class's config asset path, which ConfigFile<T> reads as a lookup location.
 */
using System;

namespace Brineria.IO
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ConfigPathAttribute : Attribute
	{
		protected string path;
		public ConfigPathAttribute(string path)
		{
			this.path = path;
		}

		public string Path { get { return path; } }
	}
}
