// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture, Sprite, ImageConversion (PNG in and out, JPEG size only) and ScreenCapture: textures keep their pixels.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    // Pixels are stored bottom row first, as in Unity; the array is made on first use.
    public class Texture2D : Texture
    {
        int w, h;
        Color32[] data;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = Math.Max(1, width); h = Math.Max(1, height); format = textureFormat; }

        public override int width { get => w; set { } }
        public override int height { get => h; set { } }
        public TextureFormat format { get; private set; }

        Color32[] Data => data ??= new Color32[w * h];

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) Data[y * w + x] = color; }
        public Color32[] GetPixels32() => (Color32[])Data.Clone();
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < w * h; i++) Data[i] = colors[i]; }
        /// <summary>
        /// Apply does nothing in this stub because the stored pixels are the texture's only state;
        /// in Unity it uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// makeNoLongerReadable is ignored, so later reads still work; in Unity, passing true makes
        /// further pixel reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        internal void Load(int width, int height, Color32[] pixels) { w = width; h = height; data = pixels; format = TextureFormat.RGBA32; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f, border = border };
    }

    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);
        /// <summary>
        /// Nothing is rendered: the texture is Screen size times superSize, filled with the main
        /// camera's background color made fully opaque, or black without a main camera. Unity
        /// captures the frame as drawn.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int s = Math.Max(1, superSize);
            var tex = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false);
            var cam = Camera.main;
            Color32 bg = cam != null ? new Color(cam.backgroundColor.r, cam.backgroundColor.g, cam.backgroundColor.b, 1f) : Color.black;
            var px = new Color32[tex.width * tex.height];
            Array.Fill(px, bg);
            tex.SetPixels32(px);
            return tex;
        }
    }

    public static class ImageConversion
    {
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var px = tex.GetPixels32();
            var raw = new byte[h * (1 + 4 * w)];
            for (int r = 0, o = 0; r < h; r++)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++) { var c = px[(h - 1 - r) * w + x]; raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a; }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(PngSignature);
            var ihdr = new byte[13];
            PutInt(ihdr, 0, w); PutInt(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        /// <summary>
        /// markNonReadable is ignored and the texture stays readable, unlike Unity, where true
        /// makes it unreadable after loading.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 8) return false;
            try
            {
                if (data.AsSpan(0, 8).SequenceEqual(PngSignature)) return DecodePng(tex, data);
                if (data[0] == 0xFF && data[1] == 0xD8) return JpegSize(tex, data);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is InvalidDataException || e is ArgumentException) { }
            return false;
        }

        static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int GetInt(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            PutInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(body);
            var crc = new byte[4];
            PutInt(crc, 0, (int)Crc32.Of(head, 4, 4, body));
            s.Write(crc);
        }

        static bool DecodePng(Texture2D tex, byte[] d)
        {
            int w = 0, h = 0, depth = 8, type = 6, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= d.Length;)
            {
                int len = GetInt(d, p);
                string kind = Encoding.ASCII.GetString(d, p + 4, 4);
                int body = p + 8;
                if (kind == "IHDR") { w = GetInt(d, body); h = GetInt(d, body + 4); depth = d[body + 8]; type = d[body + 9]; interlace = d[body + 12]; }
                else if (kind == "PLTE") palette = d.AsSpan(body, len).ToArray();
                else if (kind == "tRNS") trns = d.AsSpan(body, len).ToArray();
                else if (kind == "IDAT") idat.Write(d, body, len);
                else if (kind == "IEND") break;
                p = body + len + 4;
            }
            if (w <= 0 || h <= 0) return false;
            var px = new Color32[w * h];
            // An interlaced PNG is not decoded in this stub: the texture takes the size from the
            // header and flat grey pixels, while Unity decodes the image.
            if (interlace != 0) { Array.Fill(px, new Color32(128, 128, 128, 255)); tex.Load(w, h, px); return true; }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (channels == 0) return false;
            int bits = channels * depth, rowLen = (w * bits + 7) / 8, bpp = Math.Max(1, bits / 8);
            idat.Position = 0;
            var raw = new byte[h * (rowLen + 1)];
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) { int got = 0, n; while (got < raw.Length && (n = zs.Read(raw, got, raw.Length - got)) > 0) got += n; }
            var prev = new byte[rowLen];
            var row = new byte[rowLen];
            int max = (1 << Math.Min(depth, 8)) - 1;
            for (int r = 0; r < h; r++)
            {
                int f = raw[r * (rowLen + 1)];
                Array.Copy(raw, r * (rowLen + 1) + 1, row, 0, rowLen);
                for (int i = 0; i < rowLen; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int add = f switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
                    row[i] = (byte)(row[i] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int S(int ch)
                    {
                        int bit = (x * channels + ch) * depth;
                        if (depth == 16) return row[bit / 8];
                        if (depth == 8) return row[bit / 8];
                        return (row[bit / 8] >> (8 - depth - bit % 8)) & max;
                    }
                    Color32 col;
                    if (type == 3)
                    {
                        int i = S(0);
                        col = palette != null && i * 3 + 2 < palette.Length ? new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], trns != null && i < trns.Length ? trns[i] : (byte)255) : new Color32(0, 0, 0, 255);
                    }
                    else
                    {
                        byte V(int ch) => (byte)(depth < 8 ? S(ch) * 255 / max : S(ch));
                        col = type switch
                        {
                            0 => new Color32(V(0), V(0), V(0), 255),
                            2 => new Color32(V(0), V(1), V(2), 255),
                            4 => new Color32(V(0), V(0), V(0), V(1)),
                            _ => new Color32(V(0), V(1), V(2), V(3)),
                        };
                    }
                    px[(h - 1 - r) * w + x] = col;
                }
                (prev, row) = (row, prev);
            }
            tex.Load(w, h, px);
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        // JPEG is not decoded: the size comes from the frame header and the pixels are grey.
        static bool JpegSize(Texture2D tex, byte[] d)
        {
            for (int p = 2; p + 9 < d.Length;)
            {
                if (d[p] != 0xFF) { p++; continue; }
                int m = d[p + 1];
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { p += m == 0xFF ? 1 : 2; continue; }
                int len = (d[p + 2] << 8) | d[p + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    int h = (d[p + 5] << 8) | d[p + 6], w = (d[p + 7] << 8) | d[p + 8];
                    if (w <= 0 || h <= 0) return false;
                    var px = new Color32[w * h];
                    Array.Fill(px, new Color32(128, 128, 128, 255));
                    tex.Load(w, h, px);
                    return true;
                }
                p += 2 + len;
            }
            return false;
        }
    }

    internal static class Crc32
    {
        static readonly uint[] table = Make();
        static uint[] Make()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
            return t;
        }
        internal static uint Of(byte[] a, int offset, int count, byte[] b = null)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) c = table[(c ^ a[i]) & 0xFF] ^ (c >> 8);
            if (b != null) foreach (var x in b) c = table[(c ^ x) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }
}
