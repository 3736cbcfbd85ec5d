// Stand-in for UnityEngine's asset types (TextAsset, AudioClip, AnimationClip, Material, Mesh, Sprite, Texture,
// Texture2D, RenderTexture, WebCamTexture), written for this project; only the members the game's scripts use.
// Nothing is drawn or played: these only store their values.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];

		public TextAsset() { }

		public string text => System.Text.Encoding.UTF8.GetString(data);
		public byte[] bytes => data;
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }
	}

	public class Material : Object
	{
		public Material() { }
		/// <summary>
		/// Copies only the colour, main texture and texture offset, whereas Unity's copy
		/// constructor copies the source's shader and every property.
		/// </summary>
		public Material(Material source) { if (source != null) { color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; } }

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
	}

	public sealed class Mesh : Object
	{
		Color[] colorArray = new Color[0];

		public Mesh() { }

		public Color[] colors
		{
			get => (Color[])colorArray.Clone();
			set => colorArray = value == null ? new Color[0] : (Color[])value.Clone();
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		internal int w, h;

		public virtual int width { get => w; set => w = value; }
		public virtual int height { get => h; set => h = value; }
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height) { w = width; h = height; }
		/// <summary>
		/// The format and mipChain arguments are ignored here, whereas Unity allocates the texture
		/// in that format, with a mipmap chain when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; }

		/// <summary>
		/// SetPixels32, ReadPixels and Apply do nothing in this stub, so no pixel data is ever
		/// kept. In Unity they write pixels into the texture, and Apply uploads them to the GPU.
		/// </summary>
		public void SetPixels32(Color32[] colors) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A valid PNG of the texture's size (all pixels transparent black).
		public byte[] EncodeToPNG() => Png.Encode(Math.Max(w, 1), Math.Max(h, 1));
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			w = width; h = height; this.depth = depth; this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Create always returns true and allocates nothing, whereas Unity creates the GPU resource
		/// here.
		/// </summary>
		public bool Create() => true;
		public void Release() { }
	}

	// No camera on this machine: never plays.
	public sealed class WebCamTexture : Texture
	{
		internal WebCamTexture() { }

		public WebCamTexture(int requestedWidth, int requestedHeight) { this.requestedWidth = requestedWidth; this.requestedHeight = requestedHeight; }

		public int requestedWidth { get; set; }
		public int requestedHeight { get; set; }
		public bool isPlaying => false;
		public int videoRotationAngle => 0;
		public bool videoVerticallyMirrored => false;

		public void Play() { }
		public void Stop() { }
		public Color32[] GetPixels32() => new Color32[Math.Max(w * h, 0)];
	}

	public sealed class Sprite : Object
	{
		Texture2D tex;
		Rect rectValue;
		Vector2 pivotValue;
		float ppu = 100f;

		internal Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { tex = texture, rectValue = rect, pivotValue = pivot, ppu = pixelsPerUnit };

		public Texture2D texture => tex;
		public Rect rect => rectValue;

		// Local bounds in world units: the rect's size divided by pixels per unit, centred by the pivot.
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rectValue.width / ppu, rectValue.height / ppu, 0.2f);
				var center = new Vector3((0.5f - pivotValue.x) * size.x, (0.5f - pivotValue.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}

	internal static class Png
	{
		internal static bool TryReadSize(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		internal static Texture2D Texture(byte[] data)
		{
			var t = new Texture2D();
			if (TryReadSize(data, out int w, out int h)) { t.w = w; t.h = h; }
			else { t.w = 8; t.h = 8; } // Unity's "?" texture for undecodable data
			return t;
		}

		internal static byte[] Encode(int width, int height)
		{
			var ms = new MemoryStream();
			ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			WriteInt(ihdr, 0, width); WriteInt(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6; // 8-bit RGBA
			Chunk(ms, "IHDR", ihdr);
			var raw = new MemoryStream();
			var row = new byte[1 + width * 4];
			for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) { raw.Position = 0; raw.CopyTo(zs); }
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static void WriteInt(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4]; WriteInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Array.Copy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			var crc = new byte[4]; WriteInt(crc, 0, (int)Crc(td));
			s.Write(crc, 0, 4);
		}

		static uint Crc(byte[] buf)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in buf)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}
}
