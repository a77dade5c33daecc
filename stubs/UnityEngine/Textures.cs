/*
 * Stand-in for Unity's textures (not the Unity engine; see README): Texture, Texture2D with its
 * pixels kept in memory, (0,0) at the bottom left, RenderTexture, Graphics.Blit and Sprite. PNG and
 * JPEG decoding and JPEG encoding hand on to System.Drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture's pixels as a Color array in memory, and Bilinear blends the four nearest
    /// pixels through the edge-clamping Pixel. Graphics.Blit samples a source that way at each
    /// destination pixel centre. ReadPixels reads from whatever RenderTexture.active holds, so a
    /// caller sets it between Blit and ReadPixels. The mipChain argument is ignored, unlike Unity,
    /// which builds mipmaps when it is true. Sprite.Create drops the pivot, which Unity keeps on
    /// the sprite.
    /// </summary>
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderTextureReadWrite { Linear = 1 }

    public class Texture : Object
    {
        internal Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public int anisoLevel { get; set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        // Coordinates outside the texture are clamped to its edge.
        internal Color Pixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(width - 1, x));
            y = Math.Max(0, Math.Min(height - 1, y));
            return pixels[y * width + x];
        }

        internal Color Bilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Pixel(x0, y0), b = Pixel(x0 + 1, y0), c = Pixel(x0, y0 + 1), d = Pixel(x0 + 1, y0 + 1);
            Func<float, float, float, float, float> mix = (p, q, r, s) => (p * (1 - fx) + q * fx) * (1 - fy) + (r * (1 - fx) + s * fx) * fy;
            return new Color(mix(a.r, b.r, c.r, d.r), mix(a.g, b.g, c.g, d.g), mix(a.b, b.b, c.b, d.b), mix(a.a, b.a, c.a, d.a));
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public Color GetPixel(int x, int y) { return Pixel(x, y); }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v) { return Bilinear(u, v); }

        /// <summary>Copies the rectangle of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, from.Pixel((int)source.x + x, (int)source.y + y));
        }

        /// <summary>
        /// Does nothing, unlike Unity, which uploads the pixels to the GPU; here SetPixel already
        /// changes what GetPixel and EncodeToJPG read.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes PNG or JPEG bytes and takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(new MemoryStream(data));
            }
            catch (ArgumentException)
            {
                return false;
            }
            using (bitmap)
            {
                int w = bitmap.Width, h = bitmap.Height;
                Resize(w, h);
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var raw = new byte[bits.Stride * h];
                Marshal.Copy(bits.Scan0, raw, 0, raw.Length);
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int i = y * bits.Stride + x * 4;
                        pixels[(h - 1 - y) * w + x] = new Color(raw[i + 2] / 255f, raw[i + 1] / 255f, raw[i] / 255f, raw[i + 3] / 255f);
                    }
                }
                bitmap.UnlockBits(bits);
            }
            return true;
        }

        public byte[] EncodeToJPG()
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                var raw = new byte[bits.Stride * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[(height - 1 - y) * width + x];
                        int i = y * bits.Stride + x * 3;
                        raw[i] = ToByte(c.b);
                        raw[i + 1] = ToByte(c.g);
                        raw[i + 2] = ToByte(c.r);
                    }
                }
                Marshal.Copy(raw, 0, bits.Scan0, raw.Length);
                bitmap.UnlockBits(bits);
                var output = new MemoryStream();
                bitmap.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
        }

        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            var texture = new RenderTexture();
            texture.Resize(width, height);
            return texture;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which hands the texture back to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the texture into the render texture, scaled to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.Bilinear((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
