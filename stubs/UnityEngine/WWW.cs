// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		byte[] m_Bytes;
		string m_Error;

		/// <summary>
		/// A folder on this machine that stands for the servers the game names: http://host/path reads
		/// ServerFolder/host/path (the query left out). Null refuses every address that is not a local file.
		/// </summary>
		public static string ServerFolder;

		public WWW(string url)
		{
			m_Url = url;
			Read();
		}

		/// <summary>
		/// postData is ignored here and the address is read like a GET from ServerFolder or a local
		/// file, while Unity sends a POST with that body.
		/// </summary>
		public WWW(string url, byte[] postData)
		{
			m_Url = url;
			Read();
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Read();
		}

		void Read()
		{
			string path = LocalPath(m_Url);
			if (path == null)
			{
				m_Error = "Cannot connect to destination host";
				return;
			}
			try
			{
				m_Bytes = File.ReadAllBytes(path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				m_Error = "Couldn't open file " + path;
			}
		}

		internal static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				return Uri.UnescapeDataString(url.Substring("file://".Length));
			}
			if (url.Contains("://"))
			{
				Uri uri;
				if (ServerFolder == null || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
				if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
				return Path.Combine(ServerFolder, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
			}
			return url;
		}

		public override bool keepWaiting { get { return false; } }

		public string url { get { return m_Url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public float uploadProgress { get { return 1f; } }
		public int bytesDownloaded { get { return m_Bytes == null ? 0 : m_Bytes.Length; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
		public string text { get { return m_Bytes == null ? string.Empty : Encoding.UTF8.GetString(m_Bytes); } }
		/// <summary>
		/// This is always null in this stub, while Unity builds an asset bundle from the downloaded
		/// bytes.
		/// </summary>
		public AssetBundle assetBundle { get { return null; } }
		public Texture2D texture { get { return Texture2D.FromImage(m_Bytes); } }
		public Texture2D textureNonReadable { get { return Texture2D.FromImage(m_Bytes); } }
		public ThreadPriority threadPriority { get; set; }
		/// <summary>
		/// This is always empty here, while Unity returns the headers of the response.
		/// </summary>
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public void Dispose()
		{
		}
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
