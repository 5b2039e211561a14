// Stand-in for the Unity engine (UnityEngine): textures (Texture, Texture2D with a real pixel array and PNG, RenderTexture, Cubemap)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		protected int m_width, m_height;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	/// A texture whose pixels live in memory, row by row from the bottom as in the engine.
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width; m_height = height; this.format = format;
			m_pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_width) + m_width) % m_width; y = ((y % m_height) + m_height) % m_height; }
			else { x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1); }
			return m_pixels[y * m_width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}
		public Color32[] GetPixels32() { var r = new Color32[m_pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_pixels[i]; return r; }
		public void SetPixels32(Color32[] colors) { for (int i = 0; i < m_pixels.Length && i < colors.Length; i++) m_pixels[i] = colors[i]; }
		public void Apply() { }
		/// <summary>
		/// Both overloads do nothing here, and makeNoLongerReadable is ignored, so pixels stay
		/// readable; in Unity that argument frees the CPU copy, and later reads fail.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// Copies a rectangle of the active render texture (the screen when none) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// With no active render texture this writes black, whereas Unity reads the screen; a
			// render texture here only has pixels after Fill gives it a colour.
			RenderTexture rt = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, rt == null ? Color.black : rt.Read((int)source.x + i, (int)source.y + j));
		}

		public byte[] EncodeToPNG() { return Png.Encode(m_width, m_height, m_pixels); }
		/// Replaces size and pixels with those of a PNG image; false when the bytes are not a PNG this can read.
		public bool LoadImage(byte[] data)
		{
			// Only non-interlaced 8-bit RGB or RGBA PNG is read here; Unity also loads JPG and
			// other PNG kinds, such as paletted or 16-bit images.
			int w, h;
			Color[] px = Png.Decode(data, out w, out h);
			if (px == null) return false;
			m_width = w; m_height = h; m_pixels = px;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		Color[] m_pixels;
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool isCubemap { get; set; }
		public bool isPowerOfTwo { get; set; }
		public bool useMipMap { get; set; }
		public bool generateMips { get; set; } = true;
		public bool enableRandomWrite { get; set; }
		bool m_created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width; m_height = height; this.depth = depth; this.format = format;
		}
		public bool Create() { m_created = true; return true; }
		public void Release() { m_created = false; m_pixels = null; }
		public void DiscardContents() { m_pixels = null; }

		static readonly List<RenderTexture> s_pool = new List<RenderTexture>();
		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default); }
		/// <summary>
		/// readWrite is ignored here, both when matching a pooled texture and when making a new
		/// one, unlike Unity, which uses it to choose linear or sRGB.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			for (int i = 0; i < s_pool.Count; i++)
			{
				RenderTexture rt = s_pool[i];
				if (rt.m_width == width && rt.m_height == height && rt.depth == depthBuffer && rt.format == format) { s_pool.RemoveAt(i); return rt; }
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_pool.Contains(temp)) s_pool.Add(temp); }

		/// Fills the whole texture with one colour, as a clear does.
		internal void Fill(Color c)
		{
			if (m_pixels == null || m_pixels.Length != m_width * m_height) m_pixels = new Color[m_width * m_height];
			for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c;
		}
		internal Color Read(int x, int y)
		{
			if (m_pixels == null || x < 0 || y < 0 || x >= m_width || y >= m_height) return Color.clear;
			return m_pixels[y * m_width + x];
		}
	}

	public class Cubemap : Texture
	{
		readonly Color[][] m_faces = new Color[6][];
		public TextureFormat format { get; private set; }
		public Cubemap(int size, TextureFormat format, bool mipmap)
		{
			m_width = m_height = size; this.format = format;
			for (int i = 0; i < 6; i++) m_faces[i] = new Color[size * size];
		}
		public Color[] GetPixels(CubemapFace face) { return (Color[])m_faces[(int)face].Clone(); }
	}

	/// PNG of 8-bit RGB or RGBA pixels, not interlaced: what EncodeToPNG writes and LoadImage reads.
	static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public static byte[] Encode(int w, int h, Color[] px)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var o = new MemoryStream();
			o.Write(Signature, 0, 8);
			var ihdr = new byte[13];
			Put32(ihdr, 0, w); Put32(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		public static Color[] Decode(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 8) return null;
			for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
			int bpp = 0; var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = Get32(data, p); string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (type == "IHDR")
				{
					w = Get32(data, p + 8); h = Get32(data, p + 12);
					int depth = data[p + 16], colour = data[p + 17], interlace = data[p + 20];
					if (depth != 8 || interlace != 0 || (colour != 2 && colour != 6)) return null;
					bpp = colour == 6 ? 4 : 3;
				}
				else if (type == "IDAT") idat.Write(data, p + 8, len);
				p += 12 + len;
			}
			if (bpp == 0) return null;
			var raw = new MemoryStream();
			idat.Position = 0;
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] r = raw.ToArray();
			int stride = w * bpp;
			if (r.Length < (stride + 1) * h) return null;
			var px = new Color[w * h]; var prev = new byte[stride]; var cur = new byte[stride];
			for (int y = 0; y < h; y++)
			{
				int f = r[y * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, v = r[y * (stride + 1) + 1 + i];
					switch (f)
					{
						case 1: v += a; break;
						case 2: v += b; break;
						case 3: v += (a + b) / 2; break;
						case 4: int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c); v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break;
					}
					cur[i] = (byte)v;
				}
				for (int x = 0; x < w; x++)
					px[(h - 1 - y) * w + x] = new Color32(cur[x * bpp], cur[x * bpp + 1], cur[x * bpp + 2], bpp == 4 ? cur[x * bpp + 3] : (byte)255);
				var t = prev; prev = cur; cur = t;
			}
			return px;
		}

		static void Put32(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static int Get32(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }
		static void Chunk(Stream o, string type, byte[] body)
		{
			var b = new byte[body.Length + 12];
			Put32(b, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Array.Copy(body, 0, b, 8, body.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < body.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put32(b, body.Length + 8, (int)~crc);
			o.Write(b, 0, b.Length);
		}
	}
}
