// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}

	public class Texture : Object
	{
		protected Color[] m_Pixels = new Color[0];
		protected int m_Width;
		protected int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		protected void Allocate(int w, int h)
		{
			m_Width = w;
			m_Height = h;
			m_Pixels = new Color[Math.Max(0, w) * Math.Max(0, h)];
		}

		internal Color ReadPixel(int x, int y)
		{
			if (m_Width <= 0 || m_Height <= 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		internal void Fill(Color color)
		{
			for (var i = 0; i < m_Pixels.Length; i++)
				m_Pixels[i] = color;
		}

		internal void CopyScaledFrom(Texture source)
		{
			for (var y = 0; y < m_Height; y++)
			{
				for (var x = 0; x < m_Width; x++)
				{
					var sx = m_Width > 0 ? x * source.m_Width / m_Width : 0;
					var sy = m_Height > 0 ? y * source.m_Height / m_Height : 0;
					m_Pixels[y * m_Width + x] = source.ReadPixel(sx, sy);
				}
			}
		}
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipmap argument is ignored and only one level of pixels is stored, while Unity
		/// builds a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Allocate(width, height);
		}

		public TextureFormat format { get; private set; }

		// A texture of the image's size (PNG or JPEG header); other data gives Unity's 8x8 stand-in.
		internal static Texture2D FromImage(byte[] data)
		{
			// Only the width and height are read and the pixels stay at their default, while Unity
			// decodes the image data into the texture.
			int width, height;
			if (!ImageSize(data, out width, out height)) return new Texture2D(8, 8);
			return new Texture2D(width, height);
		}

		private static bool ImageSize(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 4) return false;
			if (data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
			{
				width = ReadBigEndian(data, 16, 4);
				height = ReadBigEndian(data, 20, 4);
				return width > 0 && height > 0;
			}
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (var i = 2; i + 8 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = ReadBigEndian(data, i + 5, 2);
					width = ReadBigEndian(data, i + 7, 2);
					return width > 0 && height > 0;
				}
				i += 2 + ReadBigEndian(data, i + 2, 2);
			}
			return false;
		}

		private static int ReadBigEndian(byte[] data, int offset, int count)
		{
			var value = 0;
			for (var i = 0; i < count; i++)
				value = value << 8 | data[offset + i];
			return value;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			m_Pixels[y * m_Width + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		/// <summary>
		/// This is empty here because SetPixel and SetPixels already change the pixels that reads
		/// see, while Unity needs Apply to upload those changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			var active = RenderTexture.active;
			for (var y = 0; y < (int)source.height; y++)
			{
				for (var x = 0; x < (int)source.width; x++)
				{
					var color = active != null ? active.ReadPixel((int)source.x + x, (int)source.y + y) : Color.black;
					SetPixel(destX + x, destY + y, color);
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (var y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (var x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}

			var compressed = new MemoryStream();
			using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)m_Width);
			WriteBigEndian(header, 4, (uint)m_Height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			var chunk = new byte[8 + data.Length];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			for (var i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			stream.Write(chunk, 0, chunk.Length);

			var crc = 0xFFFFFFFFu;
			for (var i = 4; i < chunk.Length; i++)
			{
				crc ^= chunk[i];
				for (var k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFFu);
			stream.Write(tail, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.depth = depth;
			this.format = format;
			Allocate(width, height);
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }

		public RenderTextureFormat format { get; set; }

		public int antiAliasing { get; set; } = 1;

		/// <summary>
		/// The pool here matches on size, depth, format and antiAliasing but ignores readWrite, so
		/// a pooled texture comes back whatever its color space, unlike Unity.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			for (var i = 0; i < s_Temporary.Count; i++)
			{
				var free = s_Temporary[i];
				if (free.width == width && free.height == height && free.depth == depthBuffer && free.format == format && free.antiAliasing == antiAliasing)
				{
					s_Temporary.RemoveAt(i);
					return free;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !s_Temporary.Contains(temp))
				s_Temporary.Add(temp);
		}
	}

	public sealed class Cubemap : Texture
	{
	}
}
