// Stand-in for Unity's art and rendering types (textures, sprites, materials, renderers, particles): they hold values; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	// Keeps its pixels (row 0 at the bottom, as in Unity); PNG bytes are real 8-bit RGB(A) PNG.
	public class Texture2D : Texture
	{
		Color[] pixels;
		internal Texture2D() : this(2, 2, TextureFormat.RGBA32, false, false) { }
		/// <summary>
		/// The format, mipmap and linear arguments are ignored: pixels are always kept as Color
		/// values and EncodeToPNG always writes RGBA. Unity keeps the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { Resize(width, height); }

		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != width * height) throw new ArgumentException("SetPixels: wrong number of pixels");
			pixels = (Color[])colors.Clone();
		}
		public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; return true; }
		/// <summary>
		/// Does nothing here, because pixels are read straight from the array; in Unity, Apply
		/// uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, width); WriteBigEndian(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads 8-bit RGB/RGBA/grey PNGs (any filter, not interlaced); the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted; Unity's LoadImage also reads JPG.
			if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			int w = 0, h = 0, type = 0, pos = 8;
			var idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = ReadBigEndian(data, pos);
				string name = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (name == "IHDR") { w = ReadBigEndian(data, pos + 8); h = ReadBigEndian(data, pos + 12); type = data[pos + 17]; if (data[pos + 16] != 8 || data[pos + 20] != 0) return false; }
				else if (name == "IDAT") idat.Write(data, pos + 8, len);
				pos += 12 + len;
			}
			int bpp = type == 6 ? 4 : type == 2 ? 3 : type == 0 ? 1 : type == 4 ? 2 : 0;
			if (bpp == 0 || w <= 0 || h <= 0) return false;
			var raw = new MemoryStream();
			idat.Position = 0;
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = w * bpp;
			if (b.Length < h * (stride + 1)) return false;
			var prev = new byte[stride]; var cur = new byte[stride];
			var px = new Color[w * h];
			for (int row = 0; row < h; row++)
			{
				int f = b[row * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int v = b[row * (stride + 1) + 1 + i], a = i >= bpp ? cur[i - bpp] : 0, u = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int p = a + u - c, pa = Math.Abs(p - a), pb = Math.Abs(p - u), pc = Math.Abs(p - c);
					int pred = f switch { 1 => a, 2 => u, 3 => (a + u) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? u : c, _ => 0 };
					cur[i] = (byte)(v + pred);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * bpp;
					float g = cur[o] / 255f;
					px[(h - 1 - row) * w + x] = bpp >= 3 ? new Color(g, cur[o + 1] / 255f, cur[o + 2] / 255f, bpp == 4 ? cur[o + 3] / 255f : 1f)
						: new Color(g, g, g, bpp == 2 ? cur[o + 1] / 255f : 1f);
				}
				(prev, cur) = (cur, prev);
			}
			width = w; height = h; pixels = px;
			return true;
		}

		static void WriteBigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static int ReadBigEndian(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
		static void Chunk(Stream s, string name, byte[] data)
		{
			var head = new byte[8]; WriteBigEndian(head, 0, data.Length);
			var body = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(name, 0, 4, body, 0); data.CopyTo(body, 4);
			var crc = new byte[4]; WriteBigEndian(crc, 0, (int)Crc(body));
			s.Write(head, 0, 4); s.Write(body); s.Write(crc);
		}
		static uint Crc(byte[] d)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte x in d) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
			return ~c;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		internal Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		/// <summary>
		/// The pivot and pixelsPerUnit arguments are ignored here, unlike Unity, which keeps them
		/// on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
	}

	public class Material : Object
	{
		public int renderQueue = 2000;
		public Color color = Color.white;
		internal Material() { }
		public Material(Material source) { name = source.name; renderQueue = source.renderQueue; color = source.color; }
	}

	public class Renderer : Component
	{
		[NonSerialized] Material material_;
		public bool enabled = true;
		public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
		public Material[] sharedMaterials = { new Material { name = "Default-Material" } };
		// Like Unity: reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (material_ == null) { material_ = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = "Default-Material" }; sharedMaterial = material_; }
				return material_;
			}
			set { material_ = value; sharedMaterial = value; }
		}
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
	}

	// Alive for `duration` seconds of game time after it starts (first Play or first query); never once stopped unless loop.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		[NonSerialized] float started = -1f;
		[NonSerialized] bool stopped;
		public bool isPlaying => IsAlive(true);
		// As in Unity, a particle system always has its renderer.
		public new Renderer renderer => GetComponent<Renderer>() ?? gameObject.AddComponent<ParticleSystemRenderer>();
		public void Play() { started = Time.time; stopped = false; }
		/// <summary>
		/// Here IsAlive turns false at once; Unity's Stop ends emission and lets the particles
		/// already emitted live out.
		/// </summary>
		public void Stop() { stopped = true; }
		/// <summary>
		/// The withChildren argument is ignored here; Unity also counts child particle systems.
		/// </summary>
		public bool IsAlive(bool withChildren)
		{
			if (stopped) return false;
			if (started < 0f) started = Time.time;
			return loop || Time.time < started + duration;
		}
	}
}
