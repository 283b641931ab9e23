// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, TextureFormat, Sprite): textures are
// pixel arrays in memory (row 0 at the bottom, as in Unity); PNG/JPG are decoded and encoded with
// System.Drawing. Nothing is rendered here, so ReadPixels reads a blank (black) screen.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored and only the full-size pixel array exists, unlike
        /// Unity, which allocates mipmap levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (format == TextureFormat.RGB24) color.a = 1f;
            pixels[y * width + x] = color;
        }

        /// <summary>The colour at (u, v) in 0..1, mixed from the four nearest pixels (wrapping round).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color P(int x, int y) => pixels[((y % height + height) % height) * width + ((x % width + width) % width)];
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(P(x0, y0), P(x0 + 1, y0), tx), Mix(P(x0, y0 + 1), P(x0 + 1, y0 + 1), tx), ty);
        }

        /// <summary>Copies the screen area into this texture at (destX, destY); the screen is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>Pixels live in memory only; there is no GPU copy to update.</summary>
        public void Apply() { }

        /// <summary>Replaces size and pixels with the PNG or JPG image in data; false if it is not one.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                using (var image = new Bitmap(stream))
                {
                    bool jpg = image.RawFormat.Equals(ImageFormat.Jpeg);
                    format = jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
                    Resize(image.Width, image.Height);
                    var bgra = new byte[width * height * 4];
                    var bits = image.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    for (int row = 0; row < height; row++)
                        Marshal.Copy(bits.Scan0 + row * bits.Stride, bgra, row * width * 4, width * 4);
                    image.UnlockBits(bits);
                    for (int row = 0; row < height; row++)
                        for (int x = 0; x < width; x++)
                        {
                            int i = (row * width + x) * 4;
                            pixels[(height - 1 - row) * width + x] = new Color(bgra[i + 2] / 255f, bgra[i + 1] / 255f, bgra[i] / 255f, jpg ? 1f : bgra[i + 3] / 255f);
                        }
                }
                return true;
            }
            catch (ArgumentException) { return false; }
            catch (ExternalException) { return false; }
        }

        public byte[] EncodeToPNG() => Encode(ImageFormat.Png, null);

        public byte[] EncodeToJPG(int quality = 75)
        {
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Math.Min(Math.Max(quality, 1), 100));
            return Encode(ImageFormat.Jpeg, parameters);
        }

        byte[] Encode(ImageFormat imageFormat, EncoderParameters parameters)
        {
            byte B(float f) => (byte)Math.Round(Math.Min(Math.Max(f, 0f), 1f) * 255f);
            var bgra = new byte[width * height * 4];
            for (int row = 0; row < height; row++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[(height - 1 - row) * width + x];
                    int i = (row * width + x) * 4;
                    bgra[i] = B(c.b); bgra[i + 1] = B(c.g); bgra[i + 2] = B(c.r); bgra[i + 3] = B(c.a);
                }
            using (var image = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (var stream = new MemoryStream())
            {
                var bits = image.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int row = 0; row < height; row++)
                    Marshal.Copy(bgra, row * width * 4, bits.Scan0 + row * bits.Stride, width * 4);
                image.UnlockBits(bits);
                if (parameters == null) image.Save(stream, imageFormat);
                else image.Save(stream, ImageCodecInfo.GetImageEncoders().First(e => e.FormatID == imageFormat.Guid), parameters);
                return stream.ToArray();
            }
        }
    }

    /// <summary>A picture for UI images: a texture and the area of it that is shown.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped, so this sprite keeps no pivot, unlike Unity, whose
        /// Sprite.Create stores it and exposes it as Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }
}
