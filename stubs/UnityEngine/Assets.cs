// Stand-in for Unity's assets: Texture, Texture2D (PNG decode/encode on the CPU), RenderTexture (a CPU pixel buffer), Sprite, Material, Shader, AudioClip, TextAsset, Graphics.Blit.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    internal static class Assets
    {
        internal static void ResetStatics()
        {
            Random.InitState(0);
            RenderTexture.active = null;
            AudioListener.volume = 1;
            AudioListener.pause = false;
        }

        // Blank asset of the asked type for a Resources.Load path that has no prefab.
        internal static Object Placeholder(Type type, string name)
        {
            Object o = null;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (type == typeof(TextAsset)) o = new TextAsset("");
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else if (type == typeof(Shader)) o = Shader.Find(name);
            if (o != null) o.name = name;
            return o;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        internal virtual Color Pixel(int x, int y) => Color.clear;
        internal Color Sample(float u, float v) => width <= 0 || height <= 0 ? Color.clear
            : Pixel(Mathf.Clamp((int)(u * width), 0, width - 1), Mathf.Clamp((int)(v * height), 0, height - 1));
    }

    // Pixels are kept bottom row first, as Unity does.
    public class Texture2D : Texture
    {
        Color32[] px;
        byte[] bytes;
        bool changed;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            px = new Color32[width * height];
        }
        public byte[] loadedBytes => bytes;
        internal override Color Pixel(int x, int y) => px[y * width + x];

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored here; in Unity, true makes the texture unreadable afterwards,
        /// so GetPixel and similar reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            int w, h;
            Color32[] p = Png.Decode(data, out w, out h);
            if (p == null && !Jpeg.Size(data, out w, out h)) return false;
            if (p == null)
            {
                // no JPEG codec here: the size is real, the pixels are opaque white
                p = new Color32[w * h];
                Array.Fill(p, new Color32(255, 255, 255, 255));
            }
            width = w; height = h; px = p; bytes = data; changed = false;
            return true;
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            else { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
            return y * width + x;
        }
        public Color GetPixel(int x, int y) => px[Index(x, y)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) { px[y * width + x] = c; changed = true; } }
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        /// <summary>
        /// An array shorter than the texture fills only its first pixels here and a longer one is
        /// cut, whereas Unity rejects an array smaller than the texture.
        /// </summary>
        public void SetPixels32(Color32[] c) { Array.Copy(c, px, Math.Min(c.Length, px.Length)); changed = true; }
        /// <summary>
        /// Apply does nothing because reads and Blit here see pixel changes at once, while Unity
        /// needs Apply to upload them to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable is ignored too; in Unity, true drops the CPU copy, so pixel reads
        /// fail afterwards.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Copies from RenderTexture.active: source rect (bottom-left origin) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, false);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            // With no active RenderTexture nothing is copied here, while Unity reads from the
            // screen instead.
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height) SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
                }
        }

        public byte[] EncodeToPNG() => Png.Encode(px, width, height);
        // No JPEG codec here: an unchanged loaded image gives back the bytes it was loaded from, else PNG data.
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => bytes != null && !changed ? (byte[])bytes.Clone() : EncodeToPNG();
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public Color[] pixels { get; private set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        bool created;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
            pixels = new Color[width * height];
        }
        internal override Color Pixel(int x, int y) => pixels[y * width + x];
        public bool Create() { created = true; return true; }
        public bool IsCreated() => created;
        public void Release() { created = false; Array.Clear(pixels); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Blit(source, dest, mat);
        // No shader runs: the source is copied (scaled) into the destination; a material only receives it as _MainTex.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (mat != null) mat.mainTexture = source;
            // A null destination draws nothing here, whereas Unity then blits to the screen.
            if (dest == null || source == null) return;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }
        public SpriteMeshType meshType { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        Sprite() { name = ""; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, meshType = meshType, border = border,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        // Every name is found; no shader program runs in this stand-in.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
        T Get<T>(string n, T def) => props.TryGetValue(n, out var v) && v is T t ? t : def;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) => Get(n, 0f);
        // a color no one set reads as white, the usual shader default for a tint
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) => Get(n, Color.white);
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; name = ""; }
        public string text { get; private set; }
        public override string ToString() => text;
    }

    static class Jpeg
    {
        internal static bool Size(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int m = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    // 8-bit non-interlaced PNG (grey, RGB, palette, grey+alpha, RGBA). Other kinds keep their
    // IHDR size with opaque white pixels.
    static class Png
    {
        static readonly byte[] Sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static int Be(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

        internal static Color32[] Decode(byte[] d, out int w, out int h)
        {
            w = h = 0;
            for (int i = 0; i < 8; i++) if (d[i] != Sig[i]) return null;
            w = Be(d, 16); h = Be(d, 20);
            int depth = d[24], type = d[25], interlace = d[28];
            byte[] pal = null, trns = null;
            var idat = new MemoryStream();
            for (int i = 8; i + 8 <= d.Length;)
            {
                int len = Be(d, i);
                string t = Encoding.ASCII.GetString(d, i + 4, 4);
                if (t == "PLTE") pal = d.AsSpan(i + 8, len).ToArray();
                else if (t == "tRNS") trns = d.AsSpan(i + 8, len).ToArray();
                else if (t == "IDAT") idat.Write(d, i + 8, len);
                else if (t == "IEND") break;
                i += 12 + len;
            }
            var px = new Color32[w * h];
            int ch = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (depth != 8 || interlace != 0 || ch == 0)
            {
                Array.Fill(px, new Color32(255, 255, 255, 255));
                return px;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] r = raw.ToArray();
            int stride = w * ch;
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int f = r[y * (stride + 1)];
                Array.Copy(r, y * (stride + 1) + 1, cur, 0, stride);
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= ch ? cur[x - ch] : 0, b = prev[x], c = x >= ch ? prev[x - ch] : 0;
                    int p = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[x] = (byte)(cur[x] + p);
                }
                int row = (h - 1 - y) * w;
                for (int x = 0; x < w; x++)
                {
                    int o = x * ch;
                    Color32 c;
                    if (type == 0) c = new Color32(cur[o], cur[o], cur[o], 255);
                    else if (type == 2) c = new Color32(cur[o], cur[o + 1], cur[o + 2], 255);
                    else if (type == 3)
                    {
                        int k = cur[o];
                        c = pal != null && k * 3 + 2 < pal.Length ? new Color32(pal[k * 3], pal[k * 3 + 1], pal[k * 3 + 2], trns != null && k < trns.Length ? trns[k] : (byte)255) : new Color32(0, 0, 0, 255);
                    }
                    else if (type == 4) c = new Color32(cur[o], cur[o], cur[o], cur[o + 1]);
                    else c = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]);
                    px[row + x] = c;
                }
                (prev, cur) = (cur, prev);
            }
            return px;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        internal static byte[] Encode(Color32[] px, int w, int h)
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { var c = px[y * w + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var o = new MemoryStream();
            o.Write(Sig);
            var ihdr = new byte[13];
            Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream o, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            o.Write(head); o.Write(data); o.Write(tail);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
}
