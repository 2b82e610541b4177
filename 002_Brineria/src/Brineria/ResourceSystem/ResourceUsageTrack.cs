namespace Brineria.ResourceSystem
{
	using System;
	using System.Collections.Generic;
	using BRARIMEX;
	using BRARIMEX.IO;

	/// <summary>
	/// Records the distinct resources in use, by <see cref="AssetUri"/> and by <see cref="AssetUrl"/>.
	/// </summary>
	public class ResourceUsageTrack : IDisposable
	{
		/// <summary>Distinct resources by uri path.</summary>
		protected readonly HashSet<AssetUri> byUri;
		/// <summary>Distinct resources by location url.</summary>
		protected readonly HashSet<AssetUrl> byUrl;

		/// <summary>Initializes a new instance of the <see cref="ResourceUsageTrack" /> class.</summary>
		public ResourceUsageTrack()
		{
			// Two sets are kept because one handle has both a uri and a url, and each is counted
			// under its own equality rule.
			this.byUri = new HashSet<AssetUri>(AssetUriAsPathEquality.Default);
			this.byUrl = new HashSet<AssetUrl>(AssetUrlEquality.Default);
		}

		/// <summary>Records the uri and url of the given resource.</summary>
		public void TrackUse(IResourceHandle resource)
		{
			// A null handle throws; calls with the same uri or url add nothing.
			this.byUri.Add(resource.Uri);
			this.byUrl.Add(resource.Url);
		}

		/// <summary>Writes every recorded uri and url, one per line.</summary>
		public void GetSummary(ITextWriter writer)
		{
			writer.WriteLine("BY URI:");
			// Set order is not defined, so the summary lines come out unordered.
			foreach (var uri in this.byUri)
			{
				uri.WriteTo(writer, true, true, true);
				writer.WriteLine();
			}
			writer.WriteLine();
			writer.WriteLine("BY URL: ");
			foreach (var url in this.byUrl)
			{
				url.WriteTo(writer, true, true, true, true, true, true);
				writer.WriteLine();
			}
		}

		/// <summary>Gets the summary as a string.</summary>
		public string GetSummary()
		{
			using (var text = MemoryWriter.Get())
			{
				this.GetSummary(text);
				return text.ToString();
			}
		}

		/// <summary>Forgets all recorded resources.</summary>
		public void Clear()
		{
			this.byUri.Clear();
			this.byUrl.Clear();
		}

		/// <summary>Same as <see cref="Clear"/>.</summary>
		public void Dispose()
		{
			// Disposing only forgets the recorded entries, and the tracker stays usable
			// afterwards.
			this.Clear();
		}
	}
}
